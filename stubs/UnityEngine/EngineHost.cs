// Stand-in for Unity's player: the entry a host program uses to run frames, call the scripts' magic
// methods, run coroutines and load the JSON views that stand in for prefabs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class EngineHost
    {
        private const BindingFlags InstanceMembers = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static readonly List<GameObject> s_Objects = new List<GameObject>();
        private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        private static readonly Dictionary<string, MethodInfo> s_MagicMethods = new Dictionary<string, MethodInfo>();

        public static bool QuitRequested { get; internal set; }

        public static IEnumerable<GameObject> AllObjects
        {
            get { return s_Objects.ToArray(); }
        }

        /// <summary>
        /// Runs the static methods marked with RuntimeInitializeOnLoadMethod for the given moment.
        /// </summary>
        public static void RunRuntimeInitializeMethods(RuntimeInitializeLoadType loadType, params Assembly[] assemblies)
        {
            foreach (MethodInfo method in assemblies.SelectMany(a => a.GetTypes()).SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)))
            {
                RuntimeInitializeOnLoadMethodAttribute attribute = method.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                if (attribute != null && attribute.loadType == loadType)
                {
                    Invoke(method, null);
                }
            }
        }

        /// <summary>
        /// Runs one frame: Start on behaviours not started yet, Update on every active and enabled
        /// behaviour, then one step of each coroutine.
        /// </summary>
        public static void RunFrame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.unscaledDeltaTime = deltaTime;
            MonoBehaviour[] behaviours = s_Objects.ToArray().SelectMany(go => go.m_Components.ToArray()).OfType<MonoBehaviour>().ToArray();
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (!behaviour.m_Started && behaviour && behaviour.isActiveAndEnabled)
                {
                    behaviour.m_Started = true;
                    CallMagic(behaviour, "Start");
                }
            }

            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (behaviour.m_Started && behaviour && behaviour.isActiveAndEnabled)
                {
                    CallMagic(behaviour, "Update");
                }
            }

            foreach (Coroutine coroutine in s_Coroutines.ToArray())
            {
                if (!coroutine.m_Owner || !coroutine.m_Owner.gameObject.activeInHierarchy)
                {
                    s_Coroutines.Remove(coroutine);
                }
                else if (!Step(coroutine))
                {
                    s_Coroutines.Remove(coroutine);
                }
            }
        }

        /// <summary>
        /// Runs frames at Application.targetFrameRate (60 when unset) until Application.Quit().
        /// </summary>
        public static void Run(Action beforeEachFrame = null)
        {
            Stopwatch watch = Stopwatch.StartNew();
            double last = 0;
            while (!QuitRequested)
            {
                beforeEachFrame?.Invoke();
                double now = watch.Elapsed.TotalSeconds;
                RunFrame((float)(now - last));
                last = now;
                int frameRate = Application.targetFrameRate > 0 ? Application.targetFrameRate : 60;
                int wait = (int)((last + 1.0 / frameRate - watch.Elapsed.TotalSeconds) * 1000);
                if (wait > 0)
                {
                    Thread.Sleep(wait);
                }
            }
        }

        /// <summary>
        /// Destroys every object and forgets the quit request, so that a new run starts afresh.
        /// </summary>
        public static void Unload()
        {
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (go.transform.parent == null)
                {
                    DestroyObject(go);
                }
            }
            s_Objects.Clear();
            s_Coroutines.Clear();
            QuitRequested = false;
            Application.targetFrameRate = -1;
        }

        /// <summary>
        /// Adds a component whose serialized fields are filled before Awake, as the inspector does.
        /// </summary>
        public static T AddComponent<T>(GameObject gameObject, IDictionary<string, object> serialized) where T : Component
        {
            T component = (T)AddComponentCore(gameObject, typeof(T), false);
            Fill(component, new Dictionary<string, object>(serialized));
            AwakeTree(gameObject);
            return component;
        }

        /// <summary>
        /// Builds the view stored at the asset path, relative to the program's folder; null when the
        /// file is missing.
        /// </summary>
        public static GameObject LoadView(string assetPath)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, assetPath);
            if (!File.Exists(path))
            {
                return null;
            }

            List<KeyValuePair<Component, Dictionary<string, object>>> filled = new List<KeyValuePair<Component, Dictionary<string, object>>>();
            GameObject root = Build(JObject.Parse(File.ReadAllText(path)), null, filled);
            foreach (KeyValuePair<Component, Dictionary<string, object>> pair in filled)
            {
                Fill(pair.Key, pair.Value);
            }
            AwakeTree(root);
            return root;
        }

        private static GameObject Build(JObject node, Transform parent, List<KeyValuePair<Component, Dictionary<string, object>>> filled)
        {
            GameObject gameObject = new GameObject((string)node["name"] ?? "GameObject");
            gameObject.transform.SetParent(parent);
            gameObject.SetActive((bool?)node["active"] ?? true);
            if (node["components"] is JObject components)
            {
                foreach (JProperty property in components.Properties())
                {
                    Type type = FindType(property.Name) ?? throw new InvalidOperationException("Unknown component type " + property.Name);
                    Component component = AddComponentCore(gameObject, type, false);
                    filled.Add(new KeyValuePair<Component, Dictionary<string, object>>(component, ((JObject)property.Value).Properties().ToDictionary(p => p.Name, p => (object)p.Value)));
                }
            }
            if (node["children"] is JArray children)
            {
                foreach (JObject child in children)
                {
                    Build(child, gameObject.transform, filled);
                }
            }
            return gameObject;
        }

        private static Type FindType(string fullName)
        {
            return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(fullName)).FirstOrDefault(t => t != null);
        }

        /// <summary>
        /// Sets the serialized fields: a value given is converted to the member's type; an object,
        /// transform or component left out binds to the first object of the subtree named like the
        /// field; arrays, lists and strings left out are empty.
        /// </summary>
        private static void Fill(Component component, Dictionary<string, object> values)
        {
            for (Type type = component.GetType(); type != null && type != typeof(Component); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(InstanceMembers))
                {
                    if (field.IsInitOnly || !(field.IsPublic || field.IsDefined(typeof(SerializeField))))
                    {
                        continue;
                    }

                    Type fieldType = field.FieldType;
                    if (values.TryGetValue(field.Name, out object value))
                    {
                        values.Remove(field.Name);
                        field.SetValue(component, Convert(value, fieldType));
                    }
                    else if (typeof(GameObject).IsAssignableFrom(fieldType) || typeof(Component).IsAssignableFrom(fieldType))
                    {
                        GameObject named = Subtree(component.gameObject).FirstOrDefault(go => go.name == field.Name);
                        if (named != null)
                        {
                            field.SetValue(component, fieldType == typeof(GameObject) ? (object)named : named.GetComponent(fieldType));
                        }
                    }
                    else if (field.GetValue(component) == null)
                    {
                        if (fieldType == typeof(string))
                        {
                            field.SetValue(component, string.Empty);
                        }
                        else if (fieldType.IsArray)
                        {
                            field.SetValue(component, Array.CreateInstance(fieldType.GetElementType(), 0));
                        }
                        else if (fieldType.IsGenericType && fieldType.GetGenericTypeDefinition() == typeof(List<>))
                        {
                            field.SetValue(component, Activator.CreateInstance(fieldType));
                        }
                    }
                }
            }

            // What is left names properties, such as the text of a label.
            foreach (KeyValuePair<string, object> pair in values)
            {
                PropertyInfo property = component.GetType().GetProperty(pair.Key) ?? throw new InvalidOperationException(component.GetType() + " has no member " + pair.Key);
                property.SetValue(component, Convert(pair.Value, property.PropertyType));
            }
        }

        /// <summary>
        /// A view's JSON value is converted to the member's type; a host's value is taken as it is.
        /// </summary>
        private static object Convert(object value, Type type)
        {
            return value is JToken token ? token.ToObject(type) : value;
        }

        internal static IEnumerable<GameObject> Subtree(GameObject root)
        {
            yield return root;
            foreach (Transform child in root.transform.m_Children.ToArray())
            {
                foreach (GameObject go in Subtree(child.gameObject))
                {
                    yield return go;
                }
            }
        }

        internal static void Register(GameObject gameObject)
        {
            s_Objects.Add(gameObject);
        }

        internal static Component AddComponentCore(GameObject gameObject, Type type, bool awake)
        {
            // DisallowMultipleComponent is not checked, so a second copy is always added, where
            // Unity refuses it.
            Component component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = gameObject;
            component.name = gameObject.name;
            gameObject.m_Components.Add(component);
            if (awake && gameObject.activeInHierarchy)
            {
                component.m_Awoken = true;
                CallMagic(component, "Awake");
            }
            return component;
        }

        /// <summary>
        /// Calls Awake on the components of an active subtree that have not woken yet.
        /// </summary>
        internal static void AwakeTree(GameObject root)
        {
            foreach (GameObject go in Subtree(root).Where(go => go.activeInHierarchy))
            {
                foreach (Component component in go.m_Components.ToArray())
                {
                    if (!component.m_Awoken)
                    {
                        component.m_Awoken = true;
                        CallMagic(component, "Awake");
                    }
                }
            }
        }

        internal static void DestroyObject(Object obj)
        {
            if (!obj)
            {
                return;
            }

            if (obj is GameObject gameObject)
            {
                foreach (GameObject go in Subtree(gameObject).Reverse().ToArray())
                {
                    foreach (Component component in go.m_Components.ToArray())
                    {
                        DestroyObject(component);
                    }
                    go.m_Destroyed = true;
                    s_Objects.Remove(go);
                }
                gameObject.transform.parent?.m_Children.Remove(gameObject.transform);
            }
            else if (obj is Component component)
            {
                if (component.m_Awoken)
                {
                    CallMagic(component, "OnDestroy");
                }
                component.m_Destroyed = true;
                component.gameObject.m_Components.Remove(component);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine(owner, routine);
            // As in Unity, the coroutine runs at once up to its first yield.
            if (Step(coroutine))
            {
                s_Coroutines.Add(coroutine);
            }
            return coroutine;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            s_Coroutines.RemoveAll(coroutine => coroutine.m_Owner == owner);
        }

        /// <summary>
        /// Steps a coroutine to its next yield; false when it has ended or thrown.
        /// </summary>
        private static bool Step(Coroutine coroutine)
        {
            try
            {
                // The yielded value is never read: null, WaitForEndOfFrame or any other value
                // resumes on the next frame. In Unity, by contrast, WaitForSeconds waits its time.
                return coroutine.m_Routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return false;
            }
        }

        /// <summary>
        /// Only Awake, Start, Update and OnDestroy are ever called by name here. OnEnable,
        /// OnDisable, LateUpdate and FixedUpdate never run, unlike in Unity.
        /// </summary>
        private static void CallMagic(Component component, string methodName)
        {
            Type componentType = component.GetType();
            string key = componentType.AssemblyQualifiedName + ":" + methodName;
            if (!s_MagicMethods.TryGetValue(key, out MethodInfo method))
            {
                for (Type type = componentType; type != null && method == null; type = type.BaseType)
                {
                    method = type.GetMethod(methodName, InstanceMembers, null, Type.EmptyTypes, null);
                }
                s_MagicMethods[key] = method;
            }
            if (method != null)
            {
                Invoke(method, component);
            }
        }

        private static void Invoke(MethodInfo method, object target)
        {
            try
            {
                method.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }
    }
}
