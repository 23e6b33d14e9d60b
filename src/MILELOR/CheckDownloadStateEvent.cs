/*
 * Event args that carry an EnDownloadState to subscribers; instances are taken from the reference
 * pool by Create and matched to handlers by EventId.
 */
using GameFramework.Event;

namespace MILELOR
{
    /// <summary>
    /// 校验下载状态事件
    /// </summary>
    public sealed class CheckDownloadStateEvent : GameEventArgs
    {
        public static readonly int EventId = typeof(CheckDownloadStateEvent).GetHashCode();

        public CheckDownloadStateEvent()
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
        public EnDownloadState DownloadState
        {
            get;
            private set;
        }

        /// <summary>
        /// Pooled instances are reused and Clear resets nothing, so Create overwrites DownloadState
        /// each time.
        /// </summary>
        public static CheckDownloadStateEvent Create(EnDownloadState downloadState)
        {
            CheckDownloadStateEvent evt = GameFramework.ReferencePool.Acquire<CheckDownloadStateEvent>();
            evt.DownloadState = downloadState;
            return evt;
        }
        /// <summary>
        /// 清理事件。
        /// </summary>
        public override void Clear()
        {
        }
    }
}
