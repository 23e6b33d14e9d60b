// Stand-in for Unity's core types that the scripts use: application, log, time, maths, assets and
// attributes. Nothing is rendered.
using System;
using System.Collections;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;

        /// <summary>
        /// Like Unity's player: the Assets folder beside the program, unless the host sets another.
        /// </summary>
        public static string dataPath { get; set; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assets").Replace('\\', '/');

        public static string persistentDataPath { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "unity3d", (Assembly.GetEntryAssembly()?.GetName().Name ?? "Player")).Replace('\\', '/');

        /// <summary>
        /// Unlike Unity's player, which ends the application, this only sets the flag that
        /// EngineHost.Run checks before each frame.
        /// </summary>
        public static void Quit()
        {
            Debug.Log("Application.Quit");
            EngineHost.QuitRequested = true;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("[Warning] " + message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("[Error] " + message);
        }

        public static void LogException(Exception exception)
        {
            Console.WriteLine("[Exception] " + exception);
        }
    }

    public static class Time
    {
        /// <summary>
        /// There is no timeScale here: the host gives deltaTime and unscaledDeltaTime the same
        /// value, whereas Unity scales deltaTime by Time.timeScale.
        /// </summary>
        public static float deltaTime { get; internal set; }

        public static float unscaledDeltaTime { get; internal set; }
    }

    public static class Mathf
    {
        public static float Clamp(float value, float min, float max)
        {
            return value < min ? min : value > max ? max : value;
        }

        public static float Lerp(float a, float b, float t)
        {
            return a + (b - a) * Clamp(t, 0f, 1f);
        }
    }

    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero
        {
            get { return new Vector2(0f, 0f); }
        }

        public static Vector2 one
        {
            get { return new Vector2(1f, 1f); }
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 one
        {
            get { return new Vector3(1f, 1f, 1f); }
        }

        public override string ToString()
        {
            return $"({x:F1}, {y:F1}, {z:F1})";
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a = 1f)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public override string ToString()
        {
            return $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})";
        }
    }

    /// <summary>
    /// A blank image: the stand-in has no art.
    /// </summary>
    public class Sprite : Object
    {
    }

    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; }
    }

    public class Canvas : Behaviour
    {
        public bool overrideSorting { get; set; }

        public int sortingOrder { get; set; }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }

    public struct RenderTextureDescriptor
    {
        public int width;
        public int height;
    }

    public sealed class Coroutine
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly IEnumerator m_Routine;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Routine = routine;
        }
    }

    /// <summary>
    /// Resumes the coroutine on the next frame.
    /// </summary>
    public sealed class WaitForEndOfFrame
    {
    }

    public enum RuntimeInitializeLoadType
    {
        AfterSceneLoad,
        BeforeSceneLoad
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType)
        {
            this.loadType = loadType;
        }

        public RuntimeInitializeLoadType loadType { get; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DisallowMultipleComponent : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName)
        {
        }
    }
}

namespace UnityEngine.XR
{
    /// <summary>
    /// XR is off: not enabled and no device.
    /// </summary>
    public static class XRSettings
    {
        public static bool enabled
        {
            get { return false; }
        }

        public static RenderTextureDescriptor eyeTextureDesc
        {
            get { return default(RenderTextureDescriptor); }
        }

        public static string loadedDeviceName
        {
            get { return string.Empty; }
        }

        public static string[] supportedDevices
        {
            get { return new string[0]; }
        }
    }
}
