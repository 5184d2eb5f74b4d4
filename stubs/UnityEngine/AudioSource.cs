// Stand-in for the Unity engine's AudioSource: keeps its settings; "plays" for the clip's length on the game clock (no sound).
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        private bool m_Playing;
        private float m_StartTime;

        public AudioSource() { }

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool ignoreListenerVolume { get; set; }

        // True from Play until Stop, or until the clip's length has passed (never ends while looping).
        public bool isPlaying
        {
            get
            {
                if (!m_Playing || clip == null) return false;
                if (!loop && Time.time - m_StartTime > clip.length) m_Playing = false;
                return m_Playing;
            }
        }

        public void Play()
        {
            m_Playing = clip != null;
            m_StartTime = Time.time;
        }

        public void Stop() { m_Playing = false; }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
    }
}
