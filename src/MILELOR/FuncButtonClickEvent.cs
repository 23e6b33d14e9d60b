/*
 * Event args for a function-button click that carry no data; Create reuses a pooled instance when
 * one is free, and Clear has nothing to reset.
 */
using GameFramework.Event;

namespace MILELOR
{
    /// <summary>
    /// 功能按钮点击事件
    /// </summary>
    public sealed class FuncButtonClickEvent : GameEventArgs
    {
        public static readonly int EventId = typeof(FuncButtonClickEvent).GetHashCode();

        public FuncButtonClickEvent()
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
        public static FuncButtonClickEvent Create()
        {
            return GameFramework.ReferencePool.Acquire<FuncButtonClickEvent>();
        }

        /// <summary>
        /// 清理事件。
        /// </summary>
        public override void Clear()
        {
        }
    }
}
