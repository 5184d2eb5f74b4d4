// Stand-in for the Unity engine's Application: paths under PlayerLoop.DataFolder, platform, quit, URLs, log callbacks, level loads.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        static LogCallback s_LogCallback, s_LogCallbackThreaded;
        [ThreadStatic] static bool t_InCallback;

        public static string persistentDataPath { get { return Folder("persistent"); } }
        public static string temporaryCachePath { get { return Folder("cache"); } }
        public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar); } }
        /// <summary>
        /// These are fixed here whatever the host runs on: the platform is always Android and
        /// isEditor always false. Unity reports the platform it actually runs on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static bool isLoadingLevel { get { return PlayerLoop.IsLoadingLevel; } }
        public static int targetFrameRate { get; set; } = -1;

        static string Folder(string name)
        {
            string path = Path.Combine(PlayerLoop.DataFolder, name);
            Directory.CreateDirectory(path);
            return path;
        }

        public static void OpenURL(string url)
        {
            PlayerLoop.LastOpenedUrl = url;
            Debug.Log("Application.OpenURL: " + url);
        }

        public static void Quit() { PlayerLoop.RequestQuit(); }

        public static void RegisterLogCallback(LogCallback handler) { s_LogCallback = handler; }
        public static void RegisterLogCallbackThreaded(LogCallback handler) { s_LogCallbackThreaded = handler; }

        // Runs the scene builder registered under this name at the start of the next frame.
        public static AsyncOperation LoadLevelAdditiveAsync(string levelName) { return PlayerLoop.QueueLevel(levelName); }

        // The plain callback hears the main thread only; the threaded one hears every thread.
        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            if (t_InCallback) return;
            t_InCallback = true;
            try
            {
                LogCallback main = s_LogCallback, threaded = s_LogCallbackThreaded;
                if (main != null && PlayerLoop.IsMainThread) main(condition, stackTrace, type);
                if (threaded != null) threaded(condition, stackTrace, type);
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception in a log callback: " + e);
            }
            finally
            {
                t_InCallback = false;
            }
        }

        internal static void ResetState()
        {
            s_LogCallback = s_LogCallbackThreaded = null;
            targetFrameRate = -1;
        }
    }
}
