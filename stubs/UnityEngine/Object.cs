// Stand-in for Unity's object model: objects, components, behaviours and transforms, without a renderer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool m_Destroyed;

        public string name { get; set; }

        public static void Destroy(Object obj)
        {
            EngineHost.DestroyObject(obj);
        }

        public static implicit operator bool(Object obj)
        {
            return !ReferenceEquals(obj, null) && !obj.m_Destroyed;
        }

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool aAlive = a;
            bool bAlive = b;
            // Two distinct destroyed objects compare equal here, while Unity compares their
            // instance ids and gives false.
            return aAlive || bAlive ? ReferenceEquals(a, b) : true;
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            // This is plain reference equality, so a destroyed object's Equals(null) is false
            // here, while in Unity it follows the same rule as ==.
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            // This gives the bare name, while Unity adds the type in parentheses.
            return name;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        private bool m_ActiveSelf = true;

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            // Every object gets a RectTransform, as UI objects do in Unity.
            transform = (Transform)EngineHost.AddComponentCore(this, typeof(RectTransform), false);
            EngineHost.Register(this);
        }

        public Transform transform { get; }

        public bool activeSelf
        {
            get { return m_ActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get { return !m_Destroyed && m_ActiveSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            m_ActiveSelf = value;
            if (activeInHierarchy)
            {
                EngineHost.AwakeTree(this);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            return EngineHost.AddComponentCore(this, componentType, true);
        }

        public T GetComponent<T>()
        {
            return m_Components.OfType<T>().FirstOrDefault();
        }

        public Component GetComponent(Type componentType)
        {
            return m_Components.FirstOrDefault(componentType.IsInstanceOfType);
        }

        public T[] GetComponents<T>()
        {
            return m_Components.OfType<T>().ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return EngineHost.Subtree(this).Where(go => includeInactive || go.activeInHierarchy).SelectMany(go => go.m_Components.OfType<T>()).ToArray();
        }
    }

    public class Component : Object
    {
        internal bool m_Awoken;

        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public Component GetComponent(Type componentType)
        {
            return gameObject.GetComponent(componentType);
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return gameObject.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return gameObject.GetComponentsInChildren<T>(includeInactive);
        }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;

        public bool isActiveAndEnabled
        {
            get { return enabled && gameObject != null && gameObject.activeInHierarchy; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_Started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return EngineHost.StartCoroutine(this, routine);
        }

        public void StopAllCoroutines()
        {
            EngineHost.StopCoroutines(this);
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> m_Children = new List<Transform>();
        private Transform m_Parent;

        public Vector3 localScale { get; set; } = Vector3.one;

        public Vector3 localPosition { get; set; }

        public Transform parent
        {
            get { return m_Parent; }
            set { SetParent(value); }
        }

        public int childCount
        {
            get { return m_Children.Count; }
        }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        /// <summary>
        /// worldPositionStays is ignored and the local values stay as set, while in Unity true
        /// changes them to keep the world placement.
        /// </summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            m_Parent?.m_Children.Remove(this);
            m_Parent = parent;
            parent?.m_Children.Add(this);
            if (gameObject.activeInHierarchy)
            {
                EngineHost.AwakeTree(gameObject);
            }
        }

        public Transform GetChild(int index)
        {
            return m_Children[index];
        }

        /// <summary>
        /// Finds a direct child by name.
        /// </summary>
        public Transform Find(string name)
        {
            // This does no path handling: a name with slashes matches only a child named exactly
            // so, while Unity walks the path one level per segment.
            return m_Children.FirstOrDefault(child => child.gameObject.name == name);
        }
    }

    public class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal,
            Vertical
        }

        public Vector2 anchorMin { get; set; }

        public Vector2 anchorMax { get; set; }

        public Vector2 anchoredPosition { get; set; }

        public Vector2 sizeDelta { get; set; }

        /// <summary>
        /// The size goes straight into sizeDelta, while Unity first subtracts the parent's size
        /// times the anchor spread, so the two agree only when anchorMin equals anchorMax.
        /// </summary>
        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            Vector2 delta = sizeDelta;
            if (axis == Axis.Horizontal)
            {
                delta.x = size;
            }
            else
            {
                delta.y = size;
            }
            sizeDelta = delta;
        }
    }
}
