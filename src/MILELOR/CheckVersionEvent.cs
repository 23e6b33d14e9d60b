/*
 * Event args reporting the outcome of a version check as Init, Success or Failure, taken from the
 * reference pool and identified by a per-type EventId.
 */
using GameFramework.Event;

namespace MILELOR
{
    /// <summary>
    /// 校验版本状态事件
    /// </summary>
    public sealed class CheckVersionEvent : GameEventArgs
    {
        public static readonly int EventId = typeof(CheckVersionEvent).GetHashCode();

        /// <summary>
        /// Init is only the starting value of a new instance; Create overwrites State on new and
        /// pooled instances alike.
        /// </summary>
        public CheckVersionEvent()
        {
            State = EnCheckVersionState.Init;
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
        public EnCheckVersionState State
        {
            get;
            private set;
        }

        public enum EnCheckVersionState
        {
            Init,
            Success,
            Failure
        }

        public static CheckVersionEvent Create(EnCheckVersionState state)
        {
            CheckVersionEvent evt = GameFramework.ReferencePool.Acquire<CheckVersionEvent>();
            evt.State = state;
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
