/*
 * Pooled event args carrying a serial id; Create takes an instance from ReferencePool, and Clear
 * sets the id back to zero when it is returned there.
 */
using GameFramework;
using GameFramework.Event;

namespace MILELOR
{
    /// <summary>
    /// 继续下载事件
    /// </summary>
    public sealed class ResumeDownloadEvent : GameEventArgs
    {
        /// <summary>
        /// The id is the type's hash code, so it stays fixed for this type within one run.
        /// </summary>
        public static readonly int EventId = typeof(ResumeDownloadEvent).GetHashCode();

        public ResumeDownloadEvent()
        {
            SerialId = 0;
        }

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

        public static ResumeDownloadEvent Create(int serialId)
        {
            ResumeDownloadEvent e = ReferencePool.Acquire<ResumeDownloadEvent>();
            e.SerialId = serialId;
            return e;
        }

        public override void Clear()
        {
            SerialId = 0;
        }
    }
}
