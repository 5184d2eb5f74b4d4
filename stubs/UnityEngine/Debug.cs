// Stand-in for the Unity engine's Debug: logging to the console and to the Application log callbacks.
using System;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Each message goes to the console, prefixed with its type unless it is a plain Log, and then
    /// to Application.RaiseLog with a stack trace. An exception is first unwrapped from any
    /// TargetInvocationException layers.
    /// </summary>
    public static class Debug
    {
        public static void Log(object message) { Write(LogType.Log, message); }
        public static void Log(object message, Object context) { Write(LogType.Log, message); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogError(object message, Object context) { Write(LogType.Error, message); }
        public static void LogException(Exception exception) { LogException(exception, null); }

        public static void LogException(Exception exception, Object context)
        {
            while (exception is TargetInvocationException && exception.InnerException != null) exception = exception.InnerException;
            Emit(LogType.Exception, exception.GetType().FullName + ": " + exception.Message, exception.StackTrace ?? string.Empty);
        }

        /// <summary>
        /// This does nothing here. Unity draws the line in the Scene view for the given duration.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }

        static void Write(LogType type, object message)
        {
            Emit(type, message == null ? "Null" : message.ToString(), new System.Diagnostics.StackTrace(2, false).ToString());
        }

        static void Emit(LogType type, string message, string stackTrace)
        {
            Console.WriteLine(type == LogType.Log ? message : type + ": " + message);
            if (type == LogType.Exception) Console.WriteLine(stackTrace);
            Application.RaiseLog(message, stackTrace, type);
        }
    }
}
