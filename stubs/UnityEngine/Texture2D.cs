// Stand-in for the Unity engine's Texture2D: an RGBA pixel buffer (row 0 at the bottom, as in Unity) with PNG/JPEG decode and encode.
using System;
using System.IO;

namespace UnityEngine
{
    public class Texture2D : Texture
    {
        private Color32[] m_Pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }

        /// <summary>
        /// The mipmap argument is ignored and no mip levels are kept, while Unity allocates a mip
        /// chain when it is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            m_Width = Math.Max(0, width);
            m_Height = Math.Max(0, height);
            this.format = format;
            m_Pixels = new Color32[m_Width * m_Height];
        }

        public TextureFormat format { get; private set; }

        private Color32 Pixel(int x, int y)
        {
            if (m_Width == 0 || m_Height == 0) return new Color32(0, 0, 0, 0);
            x = Mathf.Clamp(x, 0, m_Width - 1);
            y = Mathf.Clamp(y, 0, m_Height - 1);
            return m_Pixels[y * m_Width + x];
        }

        /// <summary>
        /// Out-of-range coordinates are always clamped here, while Unity clamps or repeats them
        /// according to wrapMode.
        /// </summary>
        public Color GetPixel(int x, int y) { return Pixel(x, y); }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= m_Width || y >= m_Height) return;
            m_Pixels[y * m_Width + x] = color;
        }

        public Color32[] GetPixels32() { return (Color32[])m_Pixels.Clone(); }

        public void SetPixels32(Color32[] colors)
        {
            if (colors == null || colors.Length != m_Pixels.Length)
                throw new ArgumentException("Array size must be at least width*height");
            Array.Copy(colors, m_Pixels, m_Pixels.Length);
        }

        // Writes a block of pixels (rows bottom first); the block must lie inside the texture.
        public void SetPixels32(int x, int y, int blockWidth, int blockHeight, Color32[] colors)
        {
            if (colors == null || colors.Length < blockWidth * blockHeight || x < 0 || y < 0 || x + blockWidth > m_Width || y + blockHeight > m_Height)
                throw new ArgumentException("Block out of the texture or array too small");
            for (int row = 0; row < blockHeight; row++)
                Array.Copy(colors, row * blockWidth, m_Pixels, (y + row) * m_Width + x, blockWidth);
        }

        /// <summary>
        /// The body is empty because the pixel array is used directly, while Unity uploads the
        /// changed pixels to the GPU.
        /// </summary>
        public void Apply() { }

        // Nothing is rendered, so the pixels read from the active render target are opaque black.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            int w = (int)source.width, h = (int)source.height;
            for (int y = destY; y < destY + h && y < m_Height; y++)
                for (int x = destX; x < destX + w && x < m_Width; x++)
                    if (x >= 0 && y >= 0) m_Pixels[y * m_Width + x] = new Color32(0, 0, 0, 255);
        }

        // Decodes PNG or JPEG; PNG gives ARGB32, JPEG RGB24 (as Unity 4). False, texture unchanged, on bad data.
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length == 0) return false;
            StbImageSharp.ImageResult img;
            try
            {
                img = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            }
            catch (Exception)
            {
                return false;
            }
            if (img == null || img.Data == null) return false;
            bool png = data.Length > 4 && data[0] == 0x89 && data[1] == (byte)'P' && data[2] == (byte)'N' && data[3] == (byte)'G';
            m_Width = img.Width;
            m_Height = img.Height;
            format = png ? TextureFormat.ARGB32 : TextureFormat.RGB24;
            m_Pixels = new Color32[m_Width * m_Height];
            for (int y = 0; y < m_Height; y++)
            {
                int src = (m_Height - 1 - y) * m_Width * 4;
                for (int x = 0; x < m_Width; x++, src += 4)
                    m_Pixels[y * m_Width + x] = new Color32(img.Data[src], img.Data[src + 1], img.Data[src + 2], img.Data[src + 3]);
            }
            return true;
        }

        public byte[] EncodeToPNG()
        {
            using (var ms = new MemoryStream())
            {
                bool rgb = format == TextureFormat.RGB24;
                new StbImageWriteSharp.ImageWriter().WritePng(TopDown(rgb), m_Width, m_Height,
                    rgb ? StbImageWriteSharp.ColorComponents.RedGreenBlue : StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
                return ms.ToArray();
            }
        }

        public byte[] EncodeToJPG(int quality)
        {
            using (var ms = new MemoryStream())
            {
                new StbImageWriteSharp.ImageWriter().WriteJpg(TopDown(true), m_Width, m_Height,
                    StbImageWriteSharp.ColorComponents.RedGreenBlue, ms, Mathf.Clamp(quality, 1, 100));
                return ms.ToArray();
            }
        }

        // Rows top first, as image files store them.
        private byte[] TopDown(bool _Rgb)
        {
            int n = _Rgb ? 3 : 4;
            var result = new byte[m_Width * m_Height * n];
            int i = 0;
            for (int y = m_Height - 1; y >= 0; y--)
                for (int x = 0; x < m_Width; x++)
                {
                    Color32 c = m_Pixels[y * m_Width + x];
                    result[i++] = c.r; result[i++] = c.g; result[i++] = c.b;
                    if (!_Rgb) result[i++] = c.a;
                }
            return result;
        }
    }
}
