// Stand-in for the Unity engine's Touch: one finger's state; settable so the host or a test can feed Input.SetTouches.
namespace UnityEngine
{
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }
}
