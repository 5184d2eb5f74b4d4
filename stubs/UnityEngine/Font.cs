// Stand-in for the Unity engine's Font: a dynamic font with fixed, deterministic glyph metrics (nothing is rasterised).
using System;

namespace UnityEngine
{
    public class Font : Object
    {
        private Material m_Material;

        public Font() : this(string.Empty) { }

        public Font(string name)
        {
            this.name = name;
        }

        public int fontSize { get; set; } = 16;

        // The (blank) glyph texture material.
        public Material material
        {
            get
            {
                if (m_Material == null)
                {
                    m_Material = new Material(Shader.Find("UI/Default Font")) { name = "Font Material" };
                    m_Material.mainTexture = new Texture2D(256, 256, TextureFormat.RGBA32, false) { name = "Font Texture" };
                }
                return m_Material;
            }
            set { m_Material = value; }
        }

        public void RequestCharactersInTexture(string characters, int size, FontStyle style) { }

        // Advance round(size*0.55), space round(size*0.3); the glyph box spans the advance and one size down from the
        // pen's line top (vert.height negative, as in Unity 4); uv is the char's cell in a 16x16 grid. Control chars: false.
        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size, FontStyle style)
        {
            if (size <= 0) size = fontSize;
            info = new CharacterInfo { index = ch, size = size, style = style };
            if (ch < ' ') return false;
            float advance = (float)Math.Round(size * (ch == ' ' ? 0.3 : 0.55), MidpointRounding.AwayFromZero);
            int cell = ch % 256;
            info.width = advance;
            info.vert = new Rect(0f, 0f, advance, -size);
            info.uv = new Rect((cell % 16) / 16f, (cell / 16) / 16f, 1f / 16f, 1f / 16f);
            info.flipped = false;
            return true;
        }
    }
}
