// Stand-in for the framework's procedure component: builds the procedures named by the host and runs the current one each frame.
using System;
using GameFramework;
using GameFramework.Procedure;
using UnityEngine;

namespace UnityGameFramework.Runtime
{
    /// <summary>
    /// Procedures are named by full type name (e.g. "MILELOR.ProcedureLaunch") and looked up in
    /// every loaded assembly.
    /// </summary>
    public sealed class ProcedureComponent : GameFrameworkComponent
    {
        [SerializeField]
        private string[] m_AvailableProcedureTypeNames = null;

        [SerializeField]
        private string m_EntranceProcedureTypeName = null;

        private ProcedureManager m_ProcedureManager = null;
        private Type m_EntranceProcedureType = null;
        private bool m_EntranceStarted = false;

        /// <summary>
        /// Null until the entrance has started.
        /// </summary>
        public ProcedureBase CurrentProcedure
        {
            get
            {
                return m_ProcedureManager != null ? m_ProcedureManager.CurrentProcedure : null;
            }
        }

        private void Start()
        {
            ProcedureBase[] procedures = new ProcedureBase[m_AvailableProcedureTypeNames.Length];
            for (int i = 0; i < m_AvailableProcedureTypeNames.Length; i++)
            {
                Type procedureType = Utility.Assembly.GetType(m_AvailableProcedureTypeNames[i]);
                if (procedureType == null)
                {
                    Log.Error("Can not find procedure type '{0}'.", m_AvailableProcedureTypeNames[i]);
                    return;
                }

                procedures[i] = (ProcedureBase)Activator.CreateInstance(procedureType);
            }

            m_EntranceProcedureType = Utility.Assembly.GetType(m_EntranceProcedureTypeName);
            if (m_EntranceProcedureType == null)
            {
                Log.Error("Entrance procedure '{0}' is invalid.", m_EntranceProcedureTypeName);
                return;
            }

            m_ProcedureManager = new ProcedureManager(procedures);
        }

        /// <summary>
        /// Each frame: the queued events first, then the current procedure. The entrance is
        /// entered on the first frame, after every Start of that frame, and first updated on the
        /// next one.
        /// </summary>
        private void Update()
        {
            EventComponent eventComponent = GameEntry.GetComponent<EventComponent>();
            if (eventComponent != null)
            {
                eventComponent.DispatchEvents();
            }

            if (m_ProcedureManager == null)
            {
                return;
            }

            if (!m_EntranceStarted)
            {
                // Set first, so an entrance that throws is not entered again each frame.
                m_EntranceStarted = true;
                m_ProcedureManager.StartProcedure(m_EntranceProcedureType);
                return;
            }

            m_ProcedureManager.Update(Time.deltaTime, Time.unscaledDeltaTime);
        }
    }
}
