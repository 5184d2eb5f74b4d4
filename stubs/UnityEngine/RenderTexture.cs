// Stand-in for the Unity engine's RenderTexture: a render target that keeps its size and settings (nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
    public class RenderTexture : Texture
    {
        private static readonly List<RenderTexture> s_Pool = new List<RenderTexture>();

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.ARGB32) { }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            m_Width = width;
            m_Height = height;
            this.depth = depth;
            this.format = format;
        }

        /// <summary>
        /// In this stub active is only a stored property and nothing is ever drawn into it, whereas
        /// in Unity setting it changes the current render target.
        /// </summary>
        public static RenderTexture active { get; set; }

        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public bool useMipMap { get; set; }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format)
        {
            lock (s_Pool)
            {
                int i = s_Pool.FindIndex(t => t != null && t.m_Width == width && t.m_Height == height && t.depth == depthBuffer && t.format == format);
                if (i >= 0)
                {
                    var pooled = s_Pool[i];
                    s_Pool.RemoveAt(i);
                    return pooled;
                }
            }
            return new RenderTexture(width, height, depthBuffer, format);
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
            if (temp == null) return;
            lock (s_Pool)
            {
                if (!s_Pool.Contains(temp)) s_Pool.Add(temp);
            }
        }
    }
}
