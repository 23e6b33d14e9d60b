/*
 * Event args with no payload, signalling that game data is ready; Create takes an instance from
 * the reference pool.
 */
using GameFramework.Event;

namespace MILELOR
{
    /// <summary>
    /// 游戏资料已准备好的事件
    /// </summary>
    public sealed class GameReadyEvent : GameEventArgs
    {
        public static readonly int EventId = typeof(GameReadyEvent).GetHashCode();

        public GameReadyEvent()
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

        public static GameReadyEvent Create()
        {
            return GameFramework.ReferencePool.Acquire<GameReadyEvent>();
        }

        /// <summary>
        /// 清理事件。
        /// </summary>
        public override void Clear()
        {
        }
    }
}
