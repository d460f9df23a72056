/*
 * Thin static wrappers over UnityEngine.Debug for info, warning and error messages. The context
 * overloads pass an object that the Unity editor highlights when the log entry is selected.
 */
using Object=UnityEngine.Object;
namespace Tool
{
    public class LogTool
    {
        public static void Log(object message)
        {
            UnityEngine.Debug.Log(message);
        }
        public static void Log(object message, Object contexts)
        {
            UnityEngine.Debug.Log(message, contexts);
        }

        /// <summary>
        /// Writes at the same info level as Log.
        /// </summary>
        public static void LogDebug(object message)
        {
            UnityEngine.Debug.Log(message);
        }

        public static void Warn(object message)
        {
            UnityEngine.Debug.LogWarning(message);
        }

        public static void Warn(object message, Object contexts)
        {
            UnityEngine.Debug.LogWarning(message, contexts);
        }

        public static void Error(object message)
        {
            UnityEngine.Debug.LogError(message);
        }

        public static void Error(object message, Object contexts)
        {
            UnityEngine.Debug.LogError(message, contexts);
        }

    }
}
