// Stand-in for the Unity engine's Handheld: a desktop cannot vibrate.
namespace UnityEngine
{
    public static class Handheld
    {
        public static void Vibrate() { }
    }
}
