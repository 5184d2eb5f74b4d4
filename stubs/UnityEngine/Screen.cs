// Stand-in for the Unity engine's Screen: a virtual screen whose size the host sets with SetResolution.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;

        // Not settable in Unity; a plain setter for the host.
        public static float dpi { get; set; } = 160f;

        public static int sleepTimeout { get; set; } = -2;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }
}
