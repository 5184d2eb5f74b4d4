// Stand-in for the Unity engine's Material: a shader and a bag of named properties, kept and returned.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Properties live in one dictionary keyed by name, so a getter returns its default when the
    /// name is missing or holds another type. The copy constructor copies that dictionary, so later
    /// sets on either material stay separate.
    /// </summary>
    public class Material : Object
    {
        private readonly Dictionary<string, object> m_Props;
        private int m_RenderQueue = -1;
        // The renderer whose `material` created this copy.
        [NonSerialized] internal Renderer m_Owner;

        public Material(Shader shader)
        {
            this.shader = shader;
            m_Props = new Dictionary<string, object>();
            name = string.Empty;
        }

        public Material(Material source)
        {
            shader = source.shader;
            m_Props = new Dictionary<string, object>(source.m_Props);
            m_RenderQueue = source.m_RenderQueue;
            name = source.name;
        }

        public Shader shader { get; set; }

        // -1 means the shader's queue (Geometry, 2000).
        public int renderQueue { get { return m_RenderQueue < 0 ? 2000 : m_RenderQueue; } set { m_RenderQueue = value; } }

        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

        /// <summary>
        /// This is true only for names set on this material, whereas Unity answers from the
        /// properties declared by the shader.
        /// </summary>
        public bool HasProperty(string propertyName) { return m_Props.ContainsKey(propertyName); }

        private T Get<T>(string _Name, T _Default)
        {
            object value;
            return m_Props.TryGetValue(_Name, out value) && value is T ? (T)value : _Default;
        }

        public void SetColor(string propertyName, Color color) { m_Props[propertyName] = color; }
        public Color GetColor(string propertyName) { return Get(propertyName, new Color(0f, 0f, 0f, 0f)); }
        public void SetFloat(string propertyName, float value) { m_Props[propertyName] = value; }
        public float GetFloat(string propertyName) { return Get(propertyName, 0f); }
        // Ints are kept as floats, as in Unity.
        public void SetInt(string propertyName, int value) { m_Props[propertyName] = (float)value; }
        public int GetInt(string propertyName) { return (int)GetFloat(propertyName); }
        public void SetMatrix(string propertyName, Matrix4x4 matrix) { m_Props[propertyName] = matrix; }
        public Matrix4x4 GetMatrix(string propertyName) { return Get(propertyName, Matrix4x4.identity); }
        public void SetTexture(string propertyName, Texture texture) { m_Props[propertyName] = texture; }
        public Texture GetTexture(string propertyName) { return Get<Texture>(propertyName, null); }
        public void SetVector(string propertyName, Vector4 vector) { m_Props[propertyName] = vector; }
        public Vector4 GetVector(string propertyName) { return Get(propertyName, Vector4.zero); }
    }
}
