// Stand-in for Game Framework's event arguments: an event id and a Clear for the reference pool.
using System;

namespace GameFramework.Event
{
    /// <summary>
    /// Base of every event fired through the event component. Each event type returns its own id
    /// and is pooled, so Clear must reset all of its values.
    /// </summary>
    public abstract class GameEventArgs : EventArgs, IReference
    {
        public abstract int Id
        {
            get;
        }

        public abstract void Clear();
    }
}
