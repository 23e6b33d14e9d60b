/*
 * Event args without data, identified by a per-type EventId and taken from the reference pool by
 * Create; Clear has nothing to reset.
 */
using GameFramework.Event;

namespace MILELOR
{
    /// <summary>
    /// 校验失败的事件
    /// </summary>
    public sealed class FileLengthEvent : GameEventArgs
    {
        public static readonly int EventId = typeof(FileLengthEvent).GetHashCode();

        public FileLengthEvent()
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

        public static FileLengthEvent Create()
        {
            return GameFramework.ReferencePool.Acquire<FileLengthEvent>();
        }

        /// <summary>
        /// 清理事件。
        /// </summary>
        public override void Clear()
        {
        }
    }
}
