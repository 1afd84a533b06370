// Stand-in for UnityEngine's Mesh, CombineInstance and MeshFilter (the real engine is not available here): vertex data kept in arrays, real bounds, normals, strips and combining.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct CombineInstance
    {
        public Mesh mesh;
        public int subMeshIndex;
        public Matrix4x4 transform;
    }

    public class Mesh : Object
    {
        internal Vector3[] m_vertices = new Vector3[0];
        internal int[][] m_submeshes = { new int[0] };
        Vector3[] m_normals = new Vector3[0];
        Vector4[] m_tangents = new Vector4[0];
        Vector2[] m_uv = new Vector2[0], m_uv2 = new Vector2[0];
        Color[] m_colors = new Color[0];
        Bounds m_bounds;

        static T[] Copy<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }

        public Vector3[] vertices { get { return Copy(m_vertices); } set { m_vertices = Copy(value); RecalculateBounds(); } }
        public Vector3[] normals { get { return Copy(m_normals); } set { m_normals = Copy(value); } }
        public Vector4[] tangents { get { return Copy(m_tangents); } set { m_tangents = Copy(value); } }
        public Vector2[] uv { get { return Copy(m_uv); } set { m_uv = Copy(value); } }
        public Vector2[] uv2 { get { return Copy(m_uv2); } set { m_uv2 = Copy(value); } }
        public Vector2[] uv1 { get { return uv2; } set { uv2 = value; } }
        public Color[] colors { get { return Copy(m_colors); } set { m_colors = Copy(value); } }

        public int vertexCount { get { return m_vertices.Length; } }
        public Bounds bounds { get { return m_bounds; } set { m_bounds = value; } }

        public int subMeshCount
        {
            get { return m_submeshes.Length; }
            set
            {
                int[][] s = new int[Mathf.Max(1, value)][];
                for (int i = 0; i < s.Length; i++) s[i] = i < m_submeshes.Length ? m_submeshes[i] : new int[0];
                m_submeshes = s;
            }
        }

        public int[] triangles
        {
            get { List<int> all = new List<int>(); foreach (int[] s in m_submeshes) all.AddRange(s); return all.ToArray(); }
            set { m_submeshes = new[] { Copy(value) }; RecalculateBounds(); }
        }

        public int[] GetTriangles(int submesh) { return Copy(m_submeshes[submesh]); }

        public void SetTriangles(int[] triangles, int submesh)
        {
            // Here an index past the end grows the submesh list to fit; Unity refuses an
            // out-of-range submesh index and logs an error.
            if (submesh >= m_submeshes.Length) subMeshCount = submesh + 1;
            // Indices are stored without checking them against vertexCount, whereas Unity rejects
            // triangles that refer to vertices past the end of the vertex array.
            m_submeshes[submesh] = Copy(triangles);
            RecalculateBounds();
        }

        // A strip built from the triangle list, joined by degenerate triangles.
        public int[] GetTriangleStrip(int submesh)
        {
            int[] t = m_submeshes[submesh];
            List<int> strip = new List<int>();
            for (int i = 0; i + 2 < t.Length; i += 3)
            {
                if (strip.Count > 0)
                {
                    strip.Add(strip[strip.Count - 1]);
                    strip.Add(t[i]);
                    if ((strip.Count & 1) != 0) strip.Add(t[i]);
                }
                strip.Add(t[i]); strip.Add(t[i + 1]); strip.Add(t[i + 2]);
            }
            return strip.ToArray();
        }

        public void SetTriangleStrip(int[] strip, int submesh)
        {
            List<int> t = new List<int>();
            for (int i = 0; i + 2 < strip.Length; i++)
            {
                int a = strip[i], b = strip[i + 1], c = strip[i + 2];
                if (a == b || b == c || a == c) continue;
                if ((i & 1) == 0) { t.Add(a); t.Add(b); } else { t.Add(b); t.Add(a); }
                t.Add(c);
            }
            SetTriangles(t.ToArray(), submesh);
        }

        public void Clear()
        {
            m_vertices = new Vector3[0]; m_normals = new Vector3[0]; m_tangents = new Vector4[0];
            m_uv = new Vector2[0]; m_uv2 = new Vector2[0]; m_colors = new Color[0];
            m_submeshes = new[] { new int[0] };
            m_bounds = new Bounds();
        }

        public void RecalculateBounds()
        {
            if (m_vertices.Length == 0) { m_bounds = new Bounds(); return; }
            Bounds b = new Bounds(m_vertices[0], Vector3.zero);
            foreach (Vector3 v in m_vertices) b.Encapsulate(v);
            m_bounds = b;
        }

        public void RecalculateNormals()
        {
            Vector3[] n = new Vector3[m_vertices.Length];
            foreach (int[] t in m_submeshes)
                for (int i = 0; i + 2 < t.Length; i += 3)
                {
                    Vector3 f = Vector3.Cross(m_vertices[t[i + 1]] - m_vertices[t[i]], m_vertices[t[i + 2]] - m_vertices[t[i]]);
                    n[t[i]] += f; n[t[i + 1]] += f; n[t[i + 2]] += f;
                }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            m_normals = n;
        }

        /// <summary>
        /// Empty in this stub, so vertex and index order never change; Unity's Optimize reorders
        /// the mesh data for rendering.
        /// </summary>
        public void Optimize() { }

        internal Mesh Clone()
        {
            return new Mesh { name = name, m_vertices = m_vertices, m_normals = m_normals, m_tangents = m_tangents, m_uv = m_uv, m_uv2 = m_uv2,
                m_colors = m_colors, m_bounds = m_bounds, m_submeshes = (int[][])m_submeshes.Clone() };
        }

        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes = true, bool useMatrices = true)
        {
            List<Vector3> v = new List<Vector3>(), n = new List<Vector3>();
            List<Vector4> tg = new List<Vector4>();
            List<Vector2> uv = new List<Vector2>(), uv2 = new List<Vector2>();
            List<Color> col = new List<Color>();
            List<int[]> subs = new List<int[]>();
            List<int> merged = new List<int>();
            bool hasN = false, hasT = false, hasUv = false, hasUv2 = false, hasC = false;
            foreach (CombineInstance ci in combine)
                if (ci.mesh != null)
                {
                    hasN |= ci.mesh.m_normals.Length > 0; hasT |= ci.mesh.m_tangents.Length > 0; hasUv |= ci.mesh.m_uv.Length > 0;
                    hasUv2 |= ci.mesh.m_uv2.Length > 0; hasC |= ci.mesh.m_colors.Length > 0;
                }
            foreach (CombineInstance ci in combine)
            {
                Mesh m = ci.mesh;
                if (m == null) continue;
                int baseIndex = v.Count, count = m.m_vertices.Length;
                for (int i = 0; i < count; i++)
                {
                    v.Add(useMatrices ? ci.transform.MultiplyPoint(m.m_vertices[i]) : m.m_vertices[i]);
                    if (hasN)
                    {
                        Vector3 nn = i < m.m_normals.Length ? m.m_normals[i] : Vector3.up;
                        n.Add(useMatrices ? ci.transform.MultiplyVector(nn).normalized : nn);
                    }
                    if (hasT)
                    {
                        Vector4 t = i < m.m_tangents.Length ? m.m_tangents[i] : new Vector4(1, 0, 0, 1);
                        Vector3 d = useMatrices ? ci.transform.MultiplyVector(new Vector3(t.x, t.y, t.z)).normalized : new Vector3(t.x, t.y, t.z);
                        tg.Add(new Vector4(d.x, d.y, d.z, t.w));
                    }
                    if (hasUv) uv.Add(i < m.m_uv.Length ? m.m_uv[i] : Vector2.zero);
                    if (hasUv2) uv2.Add(i < m.m_uv2.Length ? m.m_uv2[i] : Vector2.zero);
                    if (hasC) col.Add(i < m.m_colors.Length ? m.m_colors[i] : Color.white);
                }
                int[] src = m.m_submeshes[Mathf.Clamp(ci.subMeshIndex, 0, m.m_submeshes.Length - 1)];
                int[] tri = new int[src.Length];
                for (int i = 0; i < src.Length; i++) tri[i] = src[i] + baseIndex;
                if (mergeSubMeshes) merged.AddRange(tri); else subs.Add(tri);
            }
            Clear();
            m_vertices = v.ToArray(); m_normals = n.ToArray(); m_tangents = tg.ToArray();
            m_uv = uv.ToArray(); m_uv2 = uv2.ToArray(); m_colors = col.ToArray();
            m_submeshes = mergeSubMeshes || subs.Count == 0 ? new[] { merged.ToArray() } : subs.ToArray();
            RecalculateBounds();
        }
    }

    public class MeshFilter : Component
    {
        Mesh m_mesh;
        int m_ownerId;

        public Mesh sharedMesh { get { return m_mesh; } set { m_mesh = value; m_ownerId = 0; } }

        // As Unity: the first get makes this filter's own copy of the shared mesh.
        public Mesh mesh
        {
            get
            {
                if (m_ownerId != GetInstanceID())
                {
                    Mesh m = m_mesh != null ? m_mesh.Clone() : new Mesh();
                    if (m_mesh != null) m.name = m_mesh.name + " Instance";
                    m_mesh = m;
                    m_ownerId = GetInstanceID();
                }
                return m_mesh;
            }
            set { m_mesh = value; m_ownerId = GetInstanceID(); }
        }
    }
}
