// Stand-in for the framework's web request events: a request that answered, or one that failed.
using GameFramework;
using GameFramework.Event;

namespace UnityGameFramework.Runtime
{
    /// <summary>
    /// Neither event here carries the SerialId that the framework's classes expose, so a listener
    /// cannot match an event to AddWebRequest's return value.
    /// </summary>
    public sealed class WebRequestSuccessEventArgs : GameEventArgs
    {
        public static readonly int EventId = typeof(WebRequestSuccessEventArgs).GetHashCode();

        private byte[] m_WebResponseBytes = null;

        public override int Id => EventId;

        public string WebRequestUri { get; private set; }

        public object UserData { get; private set; }

        public byte[] GetWebResponseBytes()
        {
            return m_WebResponseBytes;
        }

        public static WebRequestSuccessEventArgs Create(string webRequestUri, byte[] webResponseBytes, object userData)
        {
            WebRequestSuccessEventArgs e = ReferencePool.Acquire<WebRequestSuccessEventArgs>();
            e.WebRequestUri = webRequestUri;
            e.m_WebResponseBytes = webResponseBytes;
            e.UserData = userData;
            return e;
        }

        public override void Clear()
        {
            WebRequestUri = null;
            m_WebResponseBytes = null;
            UserData = null;
        }
    }

    public sealed class WebRequestFailureEventArgs : GameEventArgs
    {
        public static readonly int EventId = typeof(WebRequestFailureEventArgs).GetHashCode();

        public override int Id => EventId;

        public string WebRequestUri { get; private set; }

        public string ErrorMessage { get; private set; }

        public object UserData { get; private set; }

        public static WebRequestFailureEventArgs Create(string webRequestUri, string errorMessage, object userData)
        {
            WebRequestFailureEventArgs e = ReferencePool.Acquire<WebRequestFailureEventArgs>();
            e.WebRequestUri = webRequestUri;
            e.ErrorMessage = errorMessage;
            e.UserData = userData;
            return e;
        }

        public override void Clear()
        {
            WebRequestUri = null;
            ErrorMessage = null;
            UserData = null;
        }
    }
}
