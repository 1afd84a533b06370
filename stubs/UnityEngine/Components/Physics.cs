// Stand-in for UnityEngine's Physics (the real engine is not available here): no solver; rigidbody integration, trigger/collision messages from world-bounds overlap, ray and sphere queries against collider shapes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
    }

    public struct ContactPoint
    {
        public Vector3 point, normal;
        public Collider thisCollider, otherCollider;
    }

    public class Collision
    {
        public Vector3 relativeVelocity, impulse, impactForceSum;
        public Collider collider;
        public ContactPoint[] contacts;
        public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
        public Transform transform { get { Rigidbody rb = rigidbody; return rb != null ? rb.transform : collider.transform; } }
        public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 4, DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        public static int solverIterationCount = 7;

        static readonly bool[,] s_ignoreLayers = new bool[32, 32];
        static readonly HashSet<long> s_ignorePairs = new HashSet<long>();
        static Dictionary<long, Contact> s_contacts = new Dictionary<long, Contact>();

        class Contact { public Collider a, b; public bool trigger; }

        static long Key(Collider a, Collider b)
        {
            int x = a.GetInstanceID(), y = b.GetInstanceID();
            if (x > y) { int t = x; x = y; y = t; }
            return ((long)x << 32) ^ (uint)y;
        }

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            s_ignoreLayers[layer1, layer2] = ignore;
            s_ignoreLayers[layer2, layer1] = ignore;
        }

        // Box holding the 8 corners taken to world space (or back to local space).
        internal static Bounds TransformBounds(Transform t, Bounds box, bool toLocal = false)
        {
            Vector3 mn = box.min, mx = box.max;
            Bounds b = new Bounds();
            for (int i = 0; i < 8; i++)
            {
                Vector3 c = new Vector3((i & 1) != 0 ? mx.x : mn.x, (i & 2) != 0 ? mx.y : mn.y, (i & 4) != 0 ? mx.z : mn.z);
                c = toLocal ? t.InverseTransformPoint(c) : t.TransformPoint(c);
                if (i == 0) b = new Bounds(c, Vector3.zero); else b.Encapsulate(c);
            }
            return b;
        }

        // Slab test; axis is the axis of the entry face. A ray starting inside hits only when allowed (Unity's rays do not hit a collider from inside).
        internal static bool RayBox(Vector3 o, Vector3 d, Vector3 mn, Vector3 mx, float maxDist, out float t, out int axis, bool allowInside = false)
        {
            float tmin = 0f, tmax = maxDist;
            axis = -1; t = 0;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(d[i]) < 1e-12f)
                {
                    if (o[i] < mn[i] || o[i] > mx[i]) return false;
                    continue;
                }
                float t1 = (mn[i] - o[i]) / d[i], t2 = (mx[i] - o[i]) / d[i];
                if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
                if (t1 > tmin) { tmin = t1; axis = i; }
                if (t2 < tmax) tmax = t2;
                if (tmin > tmax) return false;
            }
            t = tmin;
            if (axis < 0) { axis = 0; return allowInside; }
            return true;
        }

        static bool Live(Collider c)
        {
            return c != null && c.enabled && c.gameObject.active;
        }

        static List<Collider> LiveColliders()
        {
            List<Collider> list = new List<Collider>();
            foreach (Object o in Object.FindObjectsOfType(typeof(Collider)))
            {
                Collider c = (Collider)o;
                if (Live(c)) list.Add(c);
            }
            return list;
        }

        internal static List<RaycastHit> RaycastList(Ray ray, float distance, int layerMask, Func<Collider, bool> filter)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            Vector3 dir = ray.direction.normalized;
            if (distance < 0) return hits;
            foreach (Collider c in LiveColliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0 || (filter != null && !filter(c))) continue;
                float t0; int ax;
                Bounds b = c.bounds;
                if (!RayBox(ray.origin, dir, b.min, b.max, distance, out t0, out ax, true)) continue;
                RaycastHit h;
                if (c.Raycast(new Ray(ray.origin, dir), out h, distance)) hits.Add(h);
            }
            hits.Sort((x, y) => x.distance.CompareTo(y.distance));
            return hits;
        }

        internal static bool RaycastFirst(Ray ray, out RaycastHit hit, float distance, int layerMask, Func<Collider, bool> filter)
        {
            List<RaycastHit> hits = RaycastList(ray, distance, layerMask, filter);
            hit = hits.Count > 0 ? hits[0] : new RaycastHit();
            return hits.Count > 0;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return RaycastFirst(new Ray(origin, direction), out hitInfo, distance, layerMask, null);
        }

        // Called by the frame loop once per fixed step, after FixedUpdate.
        internal static void Simulate_Internal(float dt)
        {
            Object[] joints = Object.FindObjectsOfType(typeof(Joint));
            foreach (Object o in joints) ((Joint)o).Capture();
            foreach (Object o in Object.FindObjectsOfType(typeof(Rigidbody)))
            {
                Rigidbody rb = (Rigidbody)o;
                if (rb.gameObject.active) rb.Integrate(dt);
            }
            foreach (Object o in joints) ((Joint)o).Follow(dt);

            List<Collider> all = LiveColliders();
            Bounds[] bounds = new Bounds[all.Count];
            Rigidbody[] bodies = new Rigidbody[all.Count];
            for (int i = 0; i < all.Count; i++) { bounds[i] = all[i].bounds; bodies[i] = all[i].attachedRigidbody; }

            Dictionary<long, Contact> now = new Dictionary<long, Contact>();
            for (int i = 0; i < all.Count; i++)
            {
                Rigidbody ri = bodies[i];
                for (int j = i + 1; j < all.Count; j++)
                {
                    Rigidbody rj = bodies[j];
                    if ((ri == null && rj == null) || ri == rj) continue;
                    if ((ri != null && !ri.detectCollisions) || (rj != null && !rj.detectCollisions)) continue;
                    Collider a = all[i], b = all[j];
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (!trigger && !((ri != null && !ri.isKinematic) || (rj != null && !rj.isKinematic))) continue;
                    if (s_ignoreLayers[a.gameObject.layer, b.gameObject.layer] || !bounds[i].Intersects(bounds[j])) continue;
                    if ((a is MeshCollider && !((MeshCollider)a).Touches(bounds[j])) || (b is MeshCollider && !((MeshCollider)b).Touches(bounds[i]))) continue;
                    long key = Key(a, b);
                    if (s_ignorePairs.Contains(key)) continue;
                    now[key] = new Contact { a = a, b = b, trigger = trigger };
                }
            }

            Dictionary<long, Contact> before = s_contacts;
            s_contacts = now;
            foreach (KeyValuePair<long, Contact> kv in now)
            {
                Contact c = kv.Value;
                Contact old;
                bool stay = before.TryGetValue(kv.Key, out old) && old.trigger == c.trigger;
                Report(c, stay ? "Stay" : "Enter", dt);
            }
            foreach (KeyValuePair<long, Contact> kv in before)
            {
                Contact c = kv.Value;
                if (!now.ContainsKey(kv.Key) && c.a != null && c.b != null && c.a.gameObject.active && c.b.gameObject.active)
                    Report(c, "Exit", dt);
            }
        }

        static void Report(Contact c, string phase, float dt)
        {
            if (c.a == null || c.b == null) return;
            if (c.trigger)
            {
                Send(c.a, "OnTrigger" + phase, c.b);
                Send(c.b, "OnTrigger" + phase, c.a);
                return;
            }
            Send(c.a, "OnCollision" + phase, MakeCollision(c.a, c.b, dt));
            Send(c.b, "OnCollision" + phase, MakeCollision(c.b, c.a, dt));
        }

        static Collision MakeCollision(Collider self, Collider other, float dt)
        {
            Bounds a = self.bounds, b = other.bounds;
            Vector3 mn = Vector3.Max(a.min, b.min), mx = Vector3.Min(a.max, b.max);
            Vector3 overlap = mx - mn;
            int axis = overlap.x < overlap.y ? (overlap.x < overlap.z ? 0 : 2) : (overlap.y < overlap.z ? 1 : 2);
            Vector3 normal = Vector3.zero;
            normal[axis] = a.center[axis] >= b.center[axis] ? 1f : -1f;
            Vector3 point = (mn + mx) * 0.5f;

            Rigidbody rs = self.attachedRigidbody, ro = other.attachedRigidbody;
            Vector3 vs = rs != null ? rs.GetPointVelocity(point) : Vector3.zero;
            Vector3 vo = ro != null ? ro.GetPointVelocity(point) : Vector3.zero;
            Vector3 rel = vo - vs;
            float ms = rs != null && !rs.isKinematic ? rs.mass : 0f, mo = ro != null && !ro.isKinematic ? ro.mass : 0f;
            float m = ms > 0 && mo > 0 ? ms * mo / (ms + mo) : Mathf.Max(ms, mo);
            // This impulse is only a reported estimate: the reduced mass (or the single dynamic
            // body's mass) times the closing speed along the normal, with no restitution. Nothing
            // here applies it to either body, whereas Unity reports the impulse its solver
            // actually applied.
            Vector3 impulse = normal * Mathf.Abs(Vector3.Dot(rel, normal)) * m;
            return new Collision
            {
                collider = other,
                relativeVelocity = rel,
                impulse = impulse,
                impactForceSum = impulse / dt,
                contacts = new[] { new ContactPoint { point = point, normal = normal, thisCollider = self, otherCollider = other} }
            };
        }

        // To the collider's object and, for a child collider, to its rigidbody's object too.
        static void Send(Collider c, string message, object arg)
        {
            if (c == null) return;
            GameObject go = c.gameObject;
            go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            Rigidbody rb = c.attachedRigidbody;
            if (rb != null && rb.gameObject != go)
                rb.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
        }
    }
}
