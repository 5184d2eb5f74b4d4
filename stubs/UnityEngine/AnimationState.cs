// Stand-in for the Unity engine's AnimationState: the play position of one clip in an Animation component.
namespace UnityEngine
{
    public class AnimationState
    {
        internal AnimationState(string _Name, AnimationClip _Clip)
        {
            name = _Name;
            clip = _Clip;
        }

        public string name { get; set; }
        public AnimationClip clip { get; private set; }
        public float time { get; set; }
        public float speed { get; set; } = 1f;
        public bool enabled { get; set; }
        public float length { get { return clip == null ? 0f : clip.length; } }
    }
}
