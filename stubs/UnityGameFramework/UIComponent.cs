// Stand-in for the framework's UI component: UI groups, and forms opened from their views at once, updated each frame and destroyed on close.
using System;
using System.Collections.Generic;
using GameFramework;
using GameFramework.UI;
using UnityEngine;

namespace UnityGameFramework.Runtime
{
    /// <summary>
    /// A view loads at once here, so OpenUIForm has finished (and its event is queued) when it
    /// returns, and no form is ever loading. Priority and pauseCoveredUIForm change nothing.
    /// </summary>
    public sealed class UIComponent : GameFrameworkComponent
    {
        /// <summary>
        /// Full type name of the UIGroupHelperBase put on each group, e.g. "MILELOR.UGuiGroupHelper".
        /// </summary>
        [SerializeField]
        private string m_UIGroupHelperTypeName = null;

        private readonly List<UIGroup> m_UIGroups = new List<UIGroup>();
        private int m_Serial = 0;

        /// <summary>
        /// Builds the group object under this component's object with the helper component, and
        /// sets its depth. False when the name is taken.
        /// </summary>
        public bool AddUIGroup(string uiGroupName, int depth)
        {
            if (FindUIGroup(uiGroupName) != null)
            {
                return false;
            }

            Type helperType = Utility.Assembly.GetType(m_UIGroupHelperTypeName);
            if (helperType == null)
            {
                throw new GameFrameworkException(Utility.Text.Format("Can not find UI group helper type '{0}'.", m_UIGroupHelperTypeName));
            }

            GameObject groupObject = new GameObject(Utility.Text.Format("UI Group - {0}", uiGroupName));
            groupObject.transform.SetParent(transform, false);
            UIGroupHelperBase helper = (UIGroupHelperBase)groupObject.AddComponent(helperType);
            helper.SetDepth(depth);
            m_UIGroups.Add(new UIGroup(uiGroupName, helper));
            return true;
        }

        public IUIGroup GetUIGroup(string uiGroupName)
        {
            return FindUIGroup(uiGroupName);
        }

        /// <summary>
        /// Returns the serial id. On success the form has had OnInit and OnOpen and
        /// OpenUIFormSuccessEventArgs is fired; a missing group, view or form logic fires
        /// OpenUIFormFailureEventArgs instead.
        /// </summary>
        public int OpenUIForm(string uiFormAssetName, string uiGroupName, int priority, bool pauseCoveredUIForm, object userData)
        {
            int serialId = ++m_Serial;
            UIGroup uiGroup = FindUIGroup(uiGroupName);
            if (uiGroup == null)
            {
                OpenFailure(uiFormAssetName, uiGroupName, Utility.Text.Format("UI group '{0}' is not exist.", uiGroupName), userData);
                return serialId;
            }

            GameObject view = EngineHost.LoadView(uiFormAssetName);
            if (view == null)
            {
                OpenFailure(uiFormAssetName, uiGroupName, Utility.Text.Format("Can not load UI form '{0}'.", uiFormAssetName), userData);
                return serialId;
            }

            UIFormLogic logic = view.GetComponent<UIFormLogic>();
            if (logic == null)
            {
                Destroy(view);
                OpenFailure(uiFormAssetName, uiGroupName, Utility.Text.Format("UI form logic of '{0}' is invalid.", uiFormAssetName), userData);
                return serialId;
            }

            view.transform.SetParent(uiGroup.Helper.transform, false);
            UIForm uiForm = view.GetOrAddComponent<UIForm>();
            uiForm.Init(serialId, uiFormAssetName, logic);
            uiGroup.Forms.Add(uiForm);
            logic.OnInit(userData);
            logic.OnOpen(userData);
            GameEntry.GetComponent<EventComponent>().Fire(this, OpenUIFormSuccessEventArgs.Create(uiForm, userData));
            return serialId;
        }

        /// <summary>
        /// Always false: views load at once.
        /// </summary>
        public bool IsLoadingUIForm(string uiFormAssetName)
        {
            return false;
        }

        public bool HasUIForm(string uiFormAssetName)
        {
            return GetUIForm(uiFormAssetName) != null;
        }

        /// <summary>
        /// The first open form loaded from the asset, in any group; null when none is open.
        /// </summary>
        public UIForm GetUIForm(string uiFormAssetName)
        {
            foreach (UIGroup uiGroup in m_UIGroups)
            {
                UIForm uiForm = (UIForm)uiGroup.GetUIForm(uiFormAssetName);
                if (uiForm != null)
                {
                    return uiForm;
                }
            }

            return null;
        }

        /// <summary>
        /// The open forms, group by group in the order the groups were added, each group's in the
        /// order they opened.
        /// </summary>
        public UIForm[] GetAllLoadedUIForms()
        {
            List<UIForm> uiForms = new List<UIForm>();
            foreach (UIGroup uiGroup in m_UIGroups)
            {
                uiForms.AddRange(uiGroup.Forms);
            }

            return uiForms.ToArray();
        }

        /// <summary>
        /// Calls the logic's OnClose, then destroys the form's object.
        /// </summary>
        public void CloseUIForm(UIForm uiForm)
        {
            if (uiForm == null)
            {
                throw new GameFrameworkException("UI form is invalid.");
            }

            UIGroup uiGroup = m_UIGroups.Find(group => group.Forms.Contains(uiForm));
            if (uiGroup == null)
            {
                throw new GameFrameworkException(Utility.Text.Format("Can not find UI form '{0}'.", uiForm.SerialId));
            }

            uiGroup.Forms.Remove(uiForm);
            uiForm.Logic.OnClose(false, null);
            Destroy(uiForm.gameObject);
        }

        private void Update()
        {
            foreach (UIForm uiForm in GetAllLoadedUIForms())
            {
                // A form closed by an earlier form's update is skipped.
                if (uiForm != null)
                {
                    uiForm.Logic.OnUpdate(Time.deltaTime, Time.unscaledDeltaTime);
                }
            }
        }

        private UIGroup FindUIGroup(string uiGroupName)
        {
            return m_UIGroups.Find(group => group.Name == uiGroupName);
        }

        private void OpenFailure(string uiFormAssetName, string uiGroupName, string errorMessage, object userData)
        {
            Log.Warning("Open UI form failure, asset name '{0}', UI group name '{1}', error message '{2}'.", uiFormAssetName, uiGroupName, errorMessage);
            GameEntry.GetComponent<EventComponent>().Fire(this, OpenUIFormFailureEventArgs.Create(uiFormAssetName, uiGroupName, errorMessage, userData));
        }

        private sealed class UIGroup : IUIGroup
        {
            public UIGroup(string name, UIGroupHelperBase helper)
            {
                Name = name;
                Helper = helper;
            }

            public string Name
            {
                get;
            }

            public UIGroupHelperBase Helper
            {
                get;
            }

            public List<UIForm> Forms
            {
                get;
            } = new List<UIForm>();

            public IUIForm GetUIForm(string uiFormAssetName)
            {
                return Forms.Find(uiForm => uiForm.UIFormAssetName == uiFormAssetName);
            }
        }
    }
}
