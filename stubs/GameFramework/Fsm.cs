// Stand-in for Game Framework's finite state machine: states keyed by type, one current state, ChangeState from inside a state.
using System;
using System.Collections.Generic;

namespace GameFramework.Fsm
{
    /// <summary>
    /// The machine as its states see it: they only hand it back to ChangeState.
    /// </summary>
    public interface IFsm<T> where T : class
    {
    }

    /// <summary>
    /// A state of a machine owned by T. The machine calls OnEnter and OnLeave around each stay,
    /// and OnUpdate each frame while the state is current.
    /// </summary>
    public abstract class FsmState<T> where T : class
    {
        protected internal virtual void OnEnter(IFsm<T> fsm)
        {
        }

        protected internal virtual void OnUpdate(IFsm<T> fsm, float elapseSeconds, float realElapseSeconds)
        {
        }

        protected internal virtual void OnLeave(IFsm<T> fsm, bool isShutdown)
        {
        }

        /// <summary>
        /// Leaves this state and enters TState at once, so code after the call runs with the new
        /// state already current.
        /// </summary>
        protected void ChangeState<TState>(IFsm<T> fsm) where TState : FsmState<T>
        {
            ((Fsm<T>)fsm).ChangeState(typeof(TState));
        }
    }

    internal sealed class Fsm<T> : IFsm<T> where T : class
    {
        private readonly Dictionary<Type, FsmState<T>> m_States = new Dictionary<Type, FsmState<T>>();

        public Fsm(FsmState<T>[] states)
        {
            foreach (FsmState<T> state in states)
            {
                m_States.Add(state.GetType(), state);
            }
        }

        public FsmState<T> CurrentState { get; private set; }

        public void Start(Type stateType)
        {
            FsmState<T> state = GetState(stateType);
            CurrentState = state;
            state.OnEnter(this);
        }

        public void Update(float elapseSeconds, float realElapseSeconds)
        {
            if (CurrentState != null)
            {
                CurrentState.OnUpdate(this, elapseSeconds, realElapseSeconds);
            }
        }

        public void ChangeState(Type stateType)
        {
            FsmState<T> state = GetState(stateType);
            CurrentState.OnLeave(this, false);
            // The new state is current before its OnEnter, so a ChangeState made inside OnEnter
            // leaves it properly.
            CurrentState = state;
            state.OnEnter(this);
        }

        private FsmState<T> GetState(Type stateType)
        {
            if (!m_States.TryGetValue(stateType, out FsmState<T> state))
            {
                throw new GameFrameworkException(Utility.Text.Format("FSM can not change state to '{0}' which is not exist.", stateType.FullName));
            }

            return state;
        }
    }
}
