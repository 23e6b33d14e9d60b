// Stand-in for Game Framework's procedures: the launcher's steps, run as the states of one state machine.
using System;
using GameFramework.Fsm;

namespace GameFramework.Procedure
{
    /// <summary>
    /// The owner of the procedure state machine.
    /// </summary>
    public interface IProcedureManager
    {
        ProcedureBase CurrentProcedure
        {
            get;
        }
    }

    /// <summary>
    /// Base of every procedure; a procedure needs a public constructor without parameters.
    /// </summary>
    public abstract class ProcedureBase : FsmState<IProcedureManager>
    {
    }

    /// <summary>
    /// Builds the machine from the procedure instances and runs it for the procedure component.
    /// </summary>
    internal sealed class ProcedureManager : IProcedureManager
    {
        private readonly Fsm<IProcedureManager> m_Fsm;

        public ProcedureManager(ProcedureBase[] procedures)
        {
            m_Fsm = new Fsm<IProcedureManager>(procedures);
        }

        public ProcedureBase CurrentProcedure
        {
            get
            {
                return (ProcedureBase)m_Fsm.CurrentState;
            }
        }

        public void StartProcedure(Type procedureType)
        {
            m_Fsm.Start(procedureType);
        }

        public void Update(float elapseSeconds, float realElapseSeconds)
        {
            m_Fsm.Update(elapseSeconds, realElapseSeconds);
        }
    }
}
