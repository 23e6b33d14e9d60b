/*
 * A payload-free event for a click on the path button. Instances come from the reference pool
 * through Create, and Clear has nothing to reset.
 */
using GameFramework.Event;

namespace MILELOR
{
    /// <summary>
    /// 路径按钮点击事件
    /// </summary>
    public sealed class PathButtonEvent : GameEventArgs
    {
        /// <summary>
        /// Every instance reports this Id, which subscribers use to receive the event.
        /// </summary>
        public static readonly int EventId = typeof(PathButtonEvent).GetHashCode();

        public PathButtonEvent()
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
        public static PathButtonEvent Create()
        {
            return GameFramework.ReferencePool.Acquire<PathButtonEvent>();
        }

        /// <summary>
        /// 清理事件。
        /// </summary>
        public override void Clear()
        {
        }
    }
}
