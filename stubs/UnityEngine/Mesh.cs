// Stand-in for the Unity engine's Mesh: vertex arrays, sub-mesh triangle lists and bounds, kept and returned (copies, as in Unity).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Mesh : Object
    {
        private Vector3[] m_Vertices = new Vector3[0];
        private Vector3[] m_Normals = new Vector3[0];
        private Vector2[] m_Uv = new Vector2[0];
        private Vector2[] m_Uv2 = new Vector2[0];
        private Color[] m_Colors = new Color[0];
        private List<int[]> m_Triangles = new List<int[]> { new int[0] };

        // The MeshFilter whose `mesh` created or was given this mesh.
        [NonSerialized] internal MeshFilter m_Owner;

        public Mesh() { name = string.Empty; }

        internal Mesh Copy()
        {
            var copy = (Mesh)MemberwiseClone();
            copy.m_Triangles = new List<int[]>(m_Triangles);
            copy.name = name + " Instance";
            return copy;
        }

        private static T[] Copy<T>(T[] _Array) { return _Array == null ? new T[0] : (T[])_Array.Clone(); }

        public Vector3[] vertices { get { return Copy(m_Vertices); } set { m_Vertices = Copy(value); } }
        public Vector3[] normals { get { return Copy(m_Normals); } set { m_Normals = Copy(value); } }
        public Vector2[] uv { get { return Copy(m_Uv); } set { m_Uv = Copy(value); } }
        public Vector2[] uv2 { get { return Copy(m_Uv2); } set { m_Uv2 = Copy(value); } }
        public Color[] colors { get { return Copy(m_Colors); } set { m_Colors = Copy(value); } }

        public Color32[] colors32
        {
            get { return Array.ConvertAll(m_Colors, c => (Color32)c); }
            set { m_Colors = value == null ? new Color[0] : Array.ConvertAll(value, c => (Color)c); }
        }

        public int vertexCount { get { return m_Vertices.Length; } }
        public Bounds bounds { get; set; }

        // All sub-meshes' triangles together.
        public int[] triangles
        {
            get
            {
                var all = new List<int>();
                foreach (int[] t in m_Triangles) all.AddRange(t);
                return all.ToArray();
            }
            // Unlike Unity, this setter only stores a copy and checks nothing. Unity rejects an
            // index count that is not a multiple of three, or indices past the vertex array, and
            // recalculates bounds after assigning triangles. Here bounds change only through
            // RecalculateBounds or the bounds setter.
            set { m_Triangles = new List<int[]> { Copy(value) }; }
        }

        public int subMeshCount
        {
            get { return m_Triangles.Count; }
            set
            {
                while (m_Triangles.Count < value) m_Triangles.Add(new int[0]);
                if (value >= 1 && m_Triangles.Count > value) m_Triangles.RemoveRange(value, m_Triangles.Count - value);
            }
        }

        public void SetTriangles(int[] triangles, int submesh)
        {
            if (submesh < 0 || submesh >= m_Triangles.Count) throw new IndexOutOfRangeException("Failed setting triangles. Submesh index is out of bounds.");
            m_Triangles[submesh] = Copy(triangles);
        }

        public int[] GetTriangles(int submesh) { return Copy(m_Triangles[submesh]); }

        public void Clear()
        {
            m_Vertices = new Vector3[0]; m_Normals = new Vector3[0]; m_Uv = new Vector2[0]; m_Uv2 = new Vector2[0];
            m_Colors = new Color[0];
            for (int i = 0; i < m_Triangles.Count; i++) m_Triangles[i] = new int[0];
            bounds = new Bounds();
        }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { bounds = new Bounds(); return; }
            Vector3 min = m_Vertices[0], max = m_Vertices[0];
            foreach (Vector3 v in m_Vertices) { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
            bounds = new Bounds((min + max) * 0.5f, max - min);
        }
    }
}
