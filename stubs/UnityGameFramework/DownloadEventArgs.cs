// Stand-in for the framework's download events: progressed, finished or failed; CurrentLength is the bytes of the file so far.
using GameFramework;
using GameFramework.Event;

namespace UnityGameFramework.Runtime
{
    /// <summary>
    /// What every download event carries.
    /// </summary>
    public abstract class DownloadEventArgs : GameEventArgs
    {
        public int SerialId { get; private set; }

        public string DownloadPath { get; private set; }

        public string DownloadUri { get; private set; }

        public object UserData { get; private set; }

        protected static T Create<T>(int serialId, string downloadPath, string downloadUri, object userData) where T : DownloadEventArgs, new()
        {
            T e = ReferencePool.Acquire<T>();
            e.SerialId = serialId;
            e.DownloadPath = downloadPath;
            e.DownloadUri = downloadUri;
            e.UserData = userData;
            return e;
        }

        /// <summary>
        /// CurrentLength and ErrorMessage of the derived events are not reset here, while the
        /// framework's own download events reset those fields too.
        /// </summary>
        public override void Clear()
        {
            SerialId = 0;
            DownloadPath = null;
            DownloadUri = null;
            UserData = null;
        }
    }

    public sealed class DownloadUpdateEventArgs : DownloadEventArgs
    {
        public static readonly int EventId = typeof(DownloadUpdateEventArgs).GetHashCode();

        public override int Id => EventId;

        public long CurrentLength { get; private set; }

        public static DownloadUpdateEventArgs Create(int serialId, string downloadPath, string downloadUri, long currentLength, object userData)
        {
            DownloadUpdateEventArgs e = Create<DownloadUpdateEventArgs>(serialId, downloadPath, downloadUri, userData);
            e.CurrentLength = currentLength;
            return e;
        }
    }

    public sealed class DownloadSuccessEventArgs : DownloadEventArgs
    {
        public static readonly int EventId = typeof(DownloadSuccessEventArgs).GetHashCode();

        public override int Id => EventId;

        public long CurrentLength { get; private set; }

        public static DownloadSuccessEventArgs Create(int serialId, string downloadPath, string downloadUri, long currentLength, object userData)
        {
            DownloadSuccessEventArgs e = Create<DownloadSuccessEventArgs>(serialId, downloadPath, downloadUri, userData);
            e.CurrentLength = currentLength;
            return e;
        }
    }

    public sealed class DownloadFailureEventArgs : DownloadEventArgs
    {
        public static readonly int EventId = typeof(DownloadFailureEventArgs).GetHashCode();

        public override int Id => EventId;

        public string ErrorMessage { get; private set; }

        public static DownloadFailureEventArgs Create(int serialId, string downloadPath, string downloadUri, string errorMessage, object userData)
        {
            DownloadFailureEventArgs e = Create<DownloadFailureEventArgs>(serialId, downloadPath, downloadUri, userData);
            e.ErrorMessage = errorMessage;
            return e;
        }
    }
}
