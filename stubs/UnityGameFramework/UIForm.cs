// Stand-in for the framework's UI form pieces: the form component, the logic base that the launcher's forms derive from, and the group helper base.
using GameFramework.UI;
using UnityEngine;

namespace UnityGameFramework.Runtime
{
    /// <summary>
    /// Added by the UI component to the root of each opened view.
    /// </summary>
    public sealed class UIForm : MonoBehaviour, IUIForm
    {
        public int SerialId { get; private set; }

        public string UIFormAssetName { get; private set; }

        public UIFormLogic Logic { get; private set; }

        internal void Init(int serialId, string uiFormAssetName, UIFormLogic logic)
        {
            SerialId = serialId;
            UIFormAssetName = uiFormAssetName;
            Logic = logic;
        }
    }

    /// <summary>
    /// The script of a form, on the root of its view. The UI component calls OnInit then OnOpen
    /// when the form opens, OnUpdate each frame and OnClose before the view is destroyed.
    /// </summary>
    public abstract class UIFormLogic : MonoBehaviour
    {
        public UIForm UIForm
        {
            get
            {
                return GetComponent<UIForm>();
            }
        }

        protected internal virtual void OnInit(object userData)
        {
        }

        protected internal virtual void OnOpen(object userData)
        {
        }

        protected internal virtual void OnClose(bool isShutdown, object userData)
        {
        }

        protected internal virtual void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
        }
    }

    /// <summary>
    /// The component on each UI group object, named by the UI component's m_UIGroupHelperTypeName.
    /// </summary>
    public abstract class UIGroupHelperBase : MonoBehaviour
    {
        public abstract void SetDepth(int depth);
    }
}
