// Stand-in for the Unity engine's GUIText: an on-screen text holder (nothing is drawn).
namespace UnityEngine
{
    public class GUIText : Behaviour
    {
        public GUIText() { }

        public string text { get; set; } = string.Empty;
    }
}
