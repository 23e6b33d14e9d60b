// Stand-in for the framework's log: info, warning and error lines written through UnityEngine.Debug.
using GameFramework;
using UnityEngine;

namespace UnityGameFramework.Runtime
{
    /// <summary>
    /// A message without arguments prints as it is, braces included, so text built beforehand
    /// (interpolated strings, paths) never goes through string.Format.
    /// </summary>
    public static class Log
    {
        public static void Info(object message)
        {
            UnityEngine.Debug.Log(message);
        }

        public static void Info(string format, params object[] args)
        {
            UnityEngine.Debug.Log(Format(format, args));
        }

        public static void Warning(object message)
        {
            UnityEngine.Debug.LogWarning(message);
        }

        public static void Warning(string format, params object[] args)
        {
            UnityEngine.Debug.LogWarning(Format(format, args));
        }

        public static void Error(object message)
        {
            UnityEngine.Debug.LogError(message);
        }

        public static void Error(string format, params object[] args)
        {
            UnityEngine.Debug.LogError(Format(format, args));
        }

        private static string Format(string format, object[] args)
        {
            if (args == null || args.Length == 0)
            {
                return format;
            }

            return Utility.Text.Format(format, args);
        }
    }
}
