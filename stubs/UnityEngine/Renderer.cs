// Stand-in for the Unity engine's Renderer: keeps enabled and its materials; `material` makes a private copy on first read, as Unity does (per renderer, so a clone makes its own).
namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material[] m_Materials = new Material[0];

        public Renderer() { }

        public bool enabled { get; set; } = true;

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set
            {
                if (m_Materials.Length == 0) sharedMaterials = new[] { value };
                else m_Materials[0] = value;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        public Material material
        {
            get
            {
                if (m_Materials.Length == 0) sharedMaterials = new Material[1];
                return Instance(0);
            }
            set { sharedMaterial = value; }
        }

        public Material[] materials
        {
            get
            {
                var result = new Material[m_Materials.Length];
                for (int i = 0; i < result.Length; i++) result[i] = Instance(i);
                return result;
            }
            set { sharedMaterials = value; }
        }

        private Material Instance(int _Index)
        {
            if (m_Materials[_Index] == null || m_Materials[_Index].m_Owner != this)
            {
                Material source = m_Materials[_Index];
                Material copy = source != null ? new Material(source) : new Material(Shader.Find("Diffuse"));
                copy.name = (source != null ? source.name : "Default-Diffuse") + " (Instance)";
                copy.m_Owner = this;
                m_Materials[_Index] = copy;
            }
            return m_Materials[_Index];
        }
    }
}
