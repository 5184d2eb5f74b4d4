// Stand-in for the Unity engine's CharacterInfo (Unity 4 fields): glyph metrics returned by Font.GetCharacterInfo.
namespace UnityEngine
{
    public struct CharacterInfo
    {
        public int index;
        public Rect uv;
        public Rect vert;
        public float width;
        public int size;
        public FontStyle style;
        public bool flipped;
    }
}
