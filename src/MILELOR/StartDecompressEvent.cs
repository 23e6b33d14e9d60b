/*
 * Pooled event args with no data, fired by ProcedureDecompress when unpacking starts; Create takes
 * an instance from ReferencePool.
 */
using GameFramework;
using GameFramework.Event;

namespace MILELOR
{
    /// <summary>
    /// 开始解压事件
    /// </summary>
    public sealed class StartDecompressEvent : GameEventArgs
    {
        /// <summary>
        /// Keyed by the type's hash code and shared by every instance.
        /// </summary>
        public static readonly int EventId = typeof(StartDecompressEvent).GetHashCode();

        public StartDecompressEvent()
        {
        }

        public override int Id
        {
            get
            {
                return EventId;
            }
        }

        public static StartDecompressEvent Create()
        {
            return ReferencePool.Acquire<StartDecompressEvent>();
        }

        public override void Clear()
        {
        }
    }
}
