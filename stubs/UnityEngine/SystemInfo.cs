// Stand-in for the Unity engine's SystemInfo: values taken from this machine, constants where a desktop has none.
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class SystemInfo
    {
        private static string s_Id;

        // Stable per machine and user: MD5 of both names, 32 lower-case hex digits (like Unity on Android).
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (s_Id == null)
                {
                    byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
                    s_Id = Convert.ToHexString(hash).ToLowerInvariant();
                }
                return s_Id;
            }
        }

        public static string deviceModel { get { return "Desktop " + RuntimeInformation.OSArchitecture; } }
        public static string deviceName { get { return Environment.MachineName; } }
        public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
        public static int processorCount { get { return Environment.ProcessorCount; } }
        public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
        public static string graphicsDeviceName { get { return "Software Renderer"; } }
        public static int graphicsShaderLevel { get { return 30; } }
        // Unity reports -1 when the fill rate is unknown.
        public static int graphicsPixelFillrate { get { return -1; } }
        // An int in Unity 4 (1 = supported).
        public static int supportsStencil { get { return 1; } }
        public static bool supportsVibration { get { return false; } }
    }
}
