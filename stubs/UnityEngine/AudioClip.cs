// Stand-in for the Unity engine's AudioClip: a named sound of a given length (no samples).
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public AudioClip() : this(string.Empty) { }

        public AudioClip(string name, float length = 0f)
        {
            this.name = name;
            this.length = length;
        }

        public float length { get; private set; }
    }
}
