// Stand-in for the framework's Unity extension methods: GetOrAddComponent.
using UnityEngine;

namespace UnityGameFramework.Runtime
{
    public static class UnityExtension
    {
        /// <summary>
        /// The component of type T on the object, added first when there is none.
        /// </summary>
        public static T GetOrAddComponent<T>(this GameObject gameObject) where T : Component
        {
            T component = gameObject.GetComponent<T>();
            if (component == null)
            {
                component = gameObject.AddComponent<T>();
            }

            return component;
        }
    }
}
