// Stand-in for UnityEngine's collider family (the real engine is not available here): world bounds from the transform, ray tests against box, sphere, capsule box and mesh triangles.
using System;

namespace UnityEngine
{
    public class PhysicMaterial : Object
    {
        public PhysicMaterial() { }
        public PhysicMaterial(string name) { this.name = name; }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public PhysicMaterial sharedMaterial;
        public PhysicMaterial material
        {
            // Unity's getter gives this collider its own instantiated copy of the shared material,
            // but this stub returns the shared one itself, creating one named "Default" when none
            // is set, so edits through it reach every collider holding that material.
            get { return sharedMaterial ?? (sharedMaterial = new PhysicMaterial("Default")); }
            set { sharedMaterial = value; }
        }

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody rb = t.GetComponent<Rigidbody>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        // Box in local space holding the shape.
        internal virtual Bounds LocalBounds() { return new Bounds(Vector3.zero, Vector3.one); }

        public Bounds bounds { get { return Physics.TransformBounds(transform, LocalBounds()); } }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
        {
            hitInfo = new RaycastHit();
            Vector3 dir = ray.direction.normalized;
            float t; Vector3 normal;
            if (!RaycastShape(ray.origin, dir, distance, out t, out normal)) return false;
            hitInfo.point = ray.origin + dir * t;
            hitInfo.normal = normal;
            hitInfo.distance = t;
            hitInfo.collider = this;
            return true;
        }

        // Default shape test: the local box, as an oriented box in world space.
        internal virtual bool RaycastShape(Vector3 origin, Vector3 dir, float maxDist, out float t, out Vector3 normal)
        {
            return RaycastLocalBox(LocalBounds(), origin, dir, maxDist, out t, out normal);
        }

        // The ray taken to local space keeps its parameter t, so distances stay world distances.
        internal bool RaycastLocalBox(Bounds box, Vector3 origin, Vector3 dir, float maxDist, out float t, out Vector3 normal, bool allowInside = false)
        {
            Vector3 lo = transform.InverseTransformPoint(origin);
            Vector3 ld = transform.InverseTransformPoint(origin + dir) - lo;
            int axis;
            normal = Vector3.zero;
            if (!Physics.RayBox(lo, ld, box.min, box.max, maxDist, out t, out axis, allowInside)) return false;
            Vector3 n = Vector3.zero;
            n[axis] = ld[axis] > 0 ? -1f : 1f;
            normal = transform.TransformDirection(n).normalized;
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal override Bounds LocalBounds() { return new Bounds(center, size); }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        internal override Bounds LocalBounds() { return new Bounds(center, Vector3.one * radius * 2f); }

        internal override bool RaycastShape(Vector3 origin, Vector3 dir, float maxDist, out float t, out Vector3 normal)
        {
            Vector3 s = transform.lossyScale;
            float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
            Vector3 c = transform.TransformPoint(center);
            Vector3 oc = origin - c;
            float b = Vector3.Dot(oc, dir), q = oc.sqrMagnitude - r * r, disc = b * b - q;
            t = 0; normal = Vector3.zero;
            if (disc < 0 || q < 0) return false;
            t = -b - Mathf.Sqrt(disc);
            if (t < 0 || t > maxDist) return false;
            normal = (origin + dir * t - c).normalized;
            return true;
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;
        public int direction = 1;
        /// <summary>
        /// A capsule has no shape test of its own in this stub, so rays hit its local bounding box,
        /// corners included, unlike Unity, which tests the rounded capsule.
        /// </summary>
        internal override Bounds LocalBounds()
        {
            Vector3 size = Vector3.one * radius * 2f;
            size[direction] = Mathf.Max(height, radius * 2f);
            return new Bounds(center, size);
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
        public bool convex;
        public bool smoothSphereCollisions;
        internal override Bounds LocalBounds() { return sharedMesh != null ? sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.zero); }

        internal override bool RaycastShape(Vector3 origin, Vector3 dir, float maxDist, out float t, out Vector3 normal)
        {
            t = 0; normal = Vector3.zero;
            if (sharedMesh == null || !RaycastLocalBox(LocalBounds(), origin, dir, maxDist, out t, out normal, !convex)) return false;
            // A convex mesh counts as hit when its local bounding box is hit, unlike Unity, which
            // tests the mesh's convex hull, so rays passing near its corners hit here but would
            // miss in Unity.
            if (convex) return true;
            Vector3 lo = transform.InverseTransformPoint(origin);
            Vector3 ld = transform.InverseTransformPoint(origin + dir) - lo;
            Vector3[] v = sharedMesh.m_vertices;
            bool hit = false;
            t = maxDist;
            for (int s = 0; s < sharedMesh.subMeshCount; s++)
            {
                int[] tri = sharedMesh.m_submeshes[s];
                for (int i = 0; i + 2 < tri.Length; i += 3)
                {
                    Vector3 a = v[tri[i]], e1 = v[tri[i + 1]] - a, e2 = v[tri[i + 2]] - a;
                    Vector3 p = Vector3.Cross(ld, e2);
                    float det = Vector3.Dot(e1, p);
                    if (Mathf.Abs(det) < 1e-9f) continue;
                    Vector3 o = lo - a;
                    float u = Vector3.Dot(o, p) / det;
                    if (u < 0 || u > 1) continue;
                    Vector3 qv = Vector3.Cross(o, e1);
                    float w = Vector3.Dot(ld, qv) / det;
                    if (w < 0 || u + w > 1) continue;
                    float d = Vector3.Dot(e2, qv) / det;
                    if (d < 0 || d > t) continue;
                    t = d; hit = true;
                    Vector3 n = Vector3.Cross(e1, e2);
                    if (Vector3.Dot(n, ld) > 0) n = -n;
                    normal = transform.TransformDirection(n).normalized;
                }
            }
            return hit;
        }

        // Whether a triangle of the mesh touches the world box (world bounds overlap alone is too coarse for road and wall meshes).
        internal bool Touches(Bounds box)
        {
            if (convex || sharedMesh == null) return true;
            Bounds local = Physics.TransformBounds(transform, box, true);
            Vector3 lmn = local.min, lmx = local.max, c = box.center, e = box.extents;
            Vector3[] v = sharedMesh.m_vertices;
            foreach (int[] tri in sharedMesh.m_submeshes)
                for (int i = 0; i + 2 < tri.Length; i += 3)
                {
                    Vector3 a = v[tri[i]], b = v[tri[i + 1]], d = v[tri[i + 2]];
                    Vector3 mn = Vector3.Min(a, Vector3.Min(b, d)), mx = Vector3.Max(a, Vector3.Max(b, d));
                    if (mn.x > lmx.x || mn.y > lmx.y || mn.z > lmx.z || mx.x < lmn.x || mx.y < lmn.y || mx.z < lmn.z) continue;
                    if (TriangleBox(transform.TransformPoint(a) - c, transform.TransformPoint(b) - c, transform.TransformPoint(d) - c, e)) return true;
                }
            return false;
        }

        // Separating axis test of a triangle against a box centred at the origin.
        static bool TriangleBox(Vector3 a, Vector3 b, Vector3 d, Vector3 e)
        {
            Vector3[] edges = { b - a, d - b, a - d };
            if (Separates(Vector3.Cross(edges[0], edges[1]), a, b, d, e)) return false;
            for (int i = 0; i < 3; i++)
            {
                Vector3 axis = Vector3.zero;
                axis[i] = 1f;
                if (Separates(axis, a, b, d, e)) return false;
                foreach (Vector3 edge in edges)
                    if (Separates(Vector3.Cross(axis, edge), a, b, d, e)) return false;
            }
            return true;
        }

        static bool Separates(Vector3 axis, Vector3 a, Vector3 b, Vector3 d, Vector3 e)
        {
            float p0 = Vector3.Dot(axis, a), p1 = Vector3.Dot(axis, b), p2 = Vector3.Dot(axis, d);
            float r = e.x * Mathf.Abs(axis.x) + e.y * Mathf.Abs(axis.y) + e.z * Mathf.Abs(axis.z);
            return Mathf.Min(p0, Mathf.Min(p1, p2)) > r || Mathf.Max(p0, Mathf.Max(p1, p2)) < -r;
        }
    }
}
