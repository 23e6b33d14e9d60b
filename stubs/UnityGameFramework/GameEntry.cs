// Stand-in for the framework's Unity entry: each component registers itself on Awake and is looked up by its exact type.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityGameFramework.Runtime
{
    public static class GameEntry
    {
        private static readonly Dictionary<Type, GameFrameworkComponent> s_Components = new Dictionary<Type, GameFrameworkComponent>();

        /// <summary>
        /// The component of exactly this type (a subclass does not count), or null when none has
        /// woken.
        /// </summary>
        public static T GetComponent<T>() where T : GameFrameworkComponent
        {
            s_Components.TryGetValue(typeof(T), out GameFrameworkComponent component);
            return (T)component;
        }

        internal static void RegisterComponent(GameFrameworkComponent component)
        {
            Type type = component.GetType();
            if (s_Components.ContainsKey(type))
            {
                // The first one of a type stays registered.
                Log.Error("Game Framework component type '{0}' is already exist.", type.FullName);
                return;
            }

            s_Components.Add(type, component);
        }

        internal static void UnregisterComponent(GameFrameworkComponent component)
        {
            Type type = component.GetType();
            if (s_Components.TryGetValue(type, out GameFrameworkComponent registered) && ReferenceEquals(registered, component))
            {
                s_Components.Remove(type);
            }
        }
    }

    /// <summary>
    /// Base of every framework component. A subclass that has its own Awake or OnDestroy must
    /// override these and call the base.
    /// </summary>
    public abstract class GameFrameworkComponent : MonoBehaviour
    {
        protected virtual void Awake()
        {
            GameEntry.RegisterComponent(this);
        }

        protected virtual void OnDestroy()
        {
            // An unloaded scene leaves nothing registered, so the next run starts afresh.
            GameEntry.UnregisterComponent(this);
        }
    }
}
