// Stand-in for the Unity engine's MeshFilter: holds the mesh; `mesh` gives this filter's own copy (an empty mesh when there is none), as Unity does.
namespace UnityEngine
{
    public class MeshFilter : Component
    {
        public MeshFilter() { }

        public Mesh sharedMesh { get; set; }

        public Mesh mesh
        {
            get
            {
                Mesh m = sharedMesh;
                if (m == null || m.m_Owner != this)
                {
                    m = m == null ? new Mesh() : m.Copy();
                    m.m_Owner = this;
                    sharedMesh = m;
                }
                return m;
            }
            set
            {
                if (value != null) value.m_Owner = this;
                sharedMesh = value;
            }
        }
    }
}
