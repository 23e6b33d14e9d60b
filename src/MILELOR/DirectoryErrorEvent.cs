/*
 * Event args with no payload, fired by BuiltinDataComponent when deleting or creating the download
 * or installation folder throws; Create takes an instance from the reference pool.
 */
using GameFramework.Event;

namespace MILELOR
{
    /// <summary>
    /// 目录访问问题事件 包括下载目录与解压目录
    /// </summary>
    public sealed class DirectoryErrorEvent : GameEventArgs
    {
        public static readonly int EventId = typeof(DirectoryErrorEvent).GetHashCode();

        public DirectoryErrorEvent()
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

        public static DirectoryErrorEvent Create()
        {
            return GameFramework.ReferencePool.Acquire<DirectoryErrorEvent>();
        }

        /// <summary>
        /// 清理事件。
        /// </summary>
        public override void Clear()
        {
        }
    }
}
