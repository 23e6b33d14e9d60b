// Stand-in for the framework's UI events: a form opened, or a form that could not be opened.
using GameFramework;
using GameFramework.Event;

namespace UnityGameFramework.Runtime
{
    public sealed class OpenUIFormSuccessEventArgs : GameEventArgs
    {
        public static readonly int EventId = typeof(OpenUIFormSuccessEventArgs).GetHashCode();

        public override int Id => EventId;

        public UIForm UIForm { get; private set; }

        public object UserData { get; private set; }

        public static OpenUIFormSuccessEventArgs Create(UIForm uiForm, object userData)
        {
            OpenUIFormSuccessEventArgs e = ReferencePool.Acquire<OpenUIFormSuccessEventArgs>();
            e.UIForm = uiForm;
            e.UserData = userData;
            return e;
        }

        public override void Clear()
        {
            UIForm = null;
            UserData = null;
        }
    }

    /// <summary>
    /// Unlike the framework's class, this stub has no SerialId or PauseCoveredUIForm, and Create
    /// takes the values directly.
    /// </summary>
    public sealed class OpenUIFormFailureEventArgs : GameEventArgs
    {
        public static readonly int EventId = typeof(OpenUIFormFailureEventArgs).GetHashCode();

        public override int Id => EventId;

        public string UIFormAssetName { get; private set; }

        public string UIGroupName { get; private set; }

        public string ErrorMessage { get; private set; }

        public object UserData { get; private set; }

        public static OpenUIFormFailureEventArgs Create(string uiFormAssetName, string uiGroupName, string errorMessage, object userData)
        {
            OpenUIFormFailureEventArgs e = ReferencePool.Acquire<OpenUIFormFailureEventArgs>();
            e.UIFormAssetName = uiFormAssetName;
            e.UIGroupName = uiGroupName;
            e.ErrorMessage = errorMessage;
            e.UserData = userData;
            return e;
        }

        public override void Clear()
        {
            UIFormAssetName = null;
            UIGroupName = null;
            ErrorMessage = null;
            UserData = null;
        }
    }
}
