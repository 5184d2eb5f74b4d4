// Stand-in for the Unity engine's AudioListener: keeps the global volume.
namespace UnityEngine
{
    public class AudioListener : Behaviour
    {
        public AudioListener() { }

        public static float volume { get; set; } = 1f;
    }
}
