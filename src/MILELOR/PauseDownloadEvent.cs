/*
 * Event args naming the download to pause by SerialId. Create sets the id on a pooled instance.
 */
using GameFramework;
using GameFramework.Event;

namespace MILELOR
{
    /// <summary>
    /// 暂停下载事件
    /// </summary>
    public sealed class PauseDownloadEvent : GameEventArgs
    {
        public static readonly int EventId = typeof(PauseDownloadEvent).GetHashCode();

        public PauseDownloadEvent()
        {
            SerialId = 0;
        }
        /// <summary>
        /// 获取事件编号。
        /// </summary>
        public override int Id
        {
            get
            {
                return EventId;
            }
        }
        public int SerialId
        {
            get;
            private set;
        }

        public static PauseDownloadEvent Create(int serialId)
        {
            PauseDownloadEvent evt = ReferencePool.Acquire<PauseDownloadEvent>();
            evt.SerialId = serialId;
            return evt;
        }

            /// <summary>
            /// 清理事件。
            /// </summary>
            public override void Clear()
        {
            // Resets to the same 0 the constructor uses, so an instance returned to the pool holds
            // no serial id until Create sets one.
            SerialId = 0;
        }
    }
}
