// Stand-in for the Unity engine's TextMesh: 3D text settings, kept and returned (nothing is drawn).
namespace UnityEngine
{
    public class TextMesh : Component
    {
        public TextMesh() { }

        public string text { get; set; } = string.Empty;
        public Font font { get; set; }
        public int fontSize { get; set; }
        public TextAnchor anchor { get; set; } = TextAnchor.UpperLeft;
        public TextAlignment alignment { get; set; } = TextAlignment.Left;
        public Color color { get; set; } = Color.white;
    }
}
