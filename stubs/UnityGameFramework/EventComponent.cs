// Stand-in for the framework's event component: events are queued from any thread and handed to their handlers once a frame.
using System;
using System.Collections.Generic;
using GameFramework;
using GameFramework.Event;

namespace UnityGameFramework.Runtime
{
    public sealed class EventComponent : GameFrameworkComponent
    {
        private readonly Dictionary<int, List<EventHandler<GameEventArgs>>> m_Handlers = new Dictionary<int, List<EventHandler<GameEventArgs>>>();
        private readonly Queue<KeyValuePair<object, GameEventArgs>> m_Events = new Queue<KeyValuePair<object, GameEventArgs>>();

        /// <summary>
        /// Main thread only, as are the handlers.
        /// </summary>
        public void Subscribe(int id, EventHandler<GameEventArgs> handler)
        {
            if (!m_Handlers.TryGetValue(id, out List<EventHandler<GameEventArgs>> handlers))
            {
                handlers = new List<EventHandler<GameEventArgs>>();
                m_Handlers.Add(id, handlers);
            }

            handlers.Add(handler);
        }

        public void Unsubscribe(int id, EventHandler<GameEventArgs> handler)
        {
            if (m_Handlers.TryGetValue(id, out List<EventHandler<GameEventArgs>> handlers))
            {
                handlers.Remove(handler);
            }
        }

        /// <summary>
        /// Safe from any thread. The event waits for the next dispatch and then goes back to the
        /// reference pool, so handlers must not keep it.
        /// </summary>
        public void Fire(object sender, GameEventArgs e)
        {
            lock (m_Events)
            {
                m_Events.Enqueue(new KeyValuePair<object, GameEventArgs>(sender, e));
            }
        }

        /// <summary>
        /// Hands every queued event to its handlers, events fired meanwhile included. The procedure
        /// component calls it each frame, right before the procedure's update.
        /// </summary>
        internal void DispatchEvents()
        {
            while (true)
            {
                KeyValuePair<object, GameEventArgs> item;
                lock (m_Events)
                {
                    if (m_Events.Count == 0)
                    {
                        return;
                    }

                    item = m_Events.Dequeue();
                }

                if (m_Handlers.TryGetValue(item.Value.Id, out List<EventHandler<GameEventArgs>> handlers))
                {
                    foreach (EventHandler<GameEventArgs> handler in handlers.ToArray())
                    {
                        // A handler unsubscribed by an earlier one (a procedure left, a form closed)
                        // is not called any more.
                        if (!handlers.Contains(handler))
                        {
                            continue;
                        }

                        try
                        {
                            handler(item.Key, item.Value);
                        }
                        catch (Exception exception)
                        {
                            Log.Error("Handler of event '{0}' failed: {1}", item.Value.GetType().FullName, exception);
                        }
                    }
                }

                ReferencePool.Release(item.Value);
            }
        }
    }
}
