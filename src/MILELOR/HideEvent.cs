/*
 * Event args with no payload, asking for a UI to be hidden; Create takes a pooled instance, and
 * Clear has nothing to reset.
 */
using GameFramework.Event;

namespace MILELOR
{
    /// <summary>
    /// 隐藏界面事件
    /// </summary>
    public sealed class HideEvent : GameEventArgs
    {
        public static readonly int EventId = typeof(HideEvent).GetHashCode();

        public HideEvent()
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
        public static HideEvent Create()
        {
            return GameFramework.ReferencePool.Acquire<HideEvent>();
        }
        /// <summary>
        /// 清理事件。
        /// </summary>
        public override void Clear()
        {
        }
    }
}
