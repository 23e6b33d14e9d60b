// Stand-in for Game Framework's reference pool: objects are kept per type, cleared on release and handed out again.
using System;
using System.Collections.Generic;

namespace GameFramework
{
    /// <summary>
    /// An object that the reference pool can hand out again; Clear resets it for its next use.
    /// </summary>
    public interface IReference
    {
        void Clear();
    }

    /// <summary>
    /// One pool per type. Events are acquired on worker threads and released on the main thread,
    /// so every access takes the lock.
    /// </summary>
    public static class ReferencePool
    {
        private static readonly Dictionary<Type, Queue<IReference>> s_Pools = new Dictionary<Type, Queue<IReference>>();

        public static T Acquire<T>() where T : class, IReference, new()
        {
            lock (s_Pools)
            {
                if (s_Pools.TryGetValue(typeof(T), out Queue<IReference> pool) && pool.Count > 0)
                {
                    return (T)pool.Dequeue();
                }
            }

            return new T();
        }

        public static void Release(IReference reference)
        {
            // Cleared before it goes back, so nothing from this use reaches the next one.
            reference.Clear();
            lock (s_Pools)
            {
                if (!s_Pools.TryGetValue(reference.GetType(), out Queue<IReference> pool))
                {
                    pool = new Queue<IReference>();
                    s_Pools.Add(reference.GetType(), pool);
                }

                pool.Enqueue(reference);
            }
        }
    }
}
