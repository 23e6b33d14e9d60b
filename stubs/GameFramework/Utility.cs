// Stand-in for Game Framework's utilities: regular paths, JSON through Newtonsoft.Json, text format and type lookup.
using System;
using Newtonsoft.Json;

namespace GameFramework
{
    public static class Utility
    {
        public static class Path
        {
            /// <summary>
            /// Turns every '\' into '/', so "C:\Games\a.zip" gives "C:/Games/a.zip".
            /// </summary>
            public static string GetRegularPath(string path)
            {
                if (path == null)
                {
                    return null;
                }

                return path.Replace('\\', '/');
            }
        }

        public static class Json
        {
            /// <summary>
            /// Any parse error comes out as a GameFrameworkException; empty text gives null.
            /// </summary>
            public static T ToObject<T>(string json)
            {
                try
                {
                    return JsonConvert.DeserializeObject<T>(json);
                }
                catch (Exception exception)
                {
                    throw new GameFrameworkException(Text.Format("Can not convert to object with exception '{0}'.", exception.Message), exception);
                }
            }
        }

        public static class Text
        {
            public static string Format(string format, params object[] args)
            {
                return string.Format(format, args);
            }
        }

        public static class Assembly
        {
            /// <summary>
            /// Finds a type by its full name in every loaded assembly; null when none has it.
            /// </summary>
            public static Type GetType(string typeName)
            {
                foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type type = assembly.GetType(typeName);
                    if (type != null)
                    {
                        return type;
                    }
                }

                return null;
            }
        }
    }
}
