/*
 * Event args with no payload that signal a failed download; Create takes an instance from the
 * reference pool.
 */
using GameFramework.Event;

namespace MILELOR
{
    /// <summary>
    /// 下载失败事件
    /// </summary>
    public sealed class DownloadFailureEvent : GameEventArgs
    {
        public static readonly int EventId = typeof(DownloadFailureEvent).GetHashCode();

        /// <summary>
        /// The public parameterless constructor lets the reference pool build a new instance when
        /// none is free.
        /// </summary>
        public DownloadFailureEvent()
        {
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

        public static DownloadFailureEvent Create()
        {
            return GameFramework.ReferencePool.Acquire<DownloadFailureEvent>();
        }   

        /// <summary>
        /// 清理事件。
        /// </summary>
        public override void Clear()
        {
        }
    }
}
