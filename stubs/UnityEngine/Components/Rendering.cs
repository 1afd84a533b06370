// Stand-in for UnityEngine's renderers, lights and render settings (the real engine is not available here): state only, nothing is drawn.
namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        Material[] m_materials = new Material[0];
        int m_ownerId;

        public Material[] sharedMaterials { get { return (Material[])m_materials.Clone(); } set { m_materials = value == null ? new Material[0] : (Material[])value.Clone(); m_ownerId = 0; } }
        public Material sharedMaterial
        {
            get { return m_materials.Length > 0 ? m_materials[0] : null; }
            set { if (m_materials.Length == 0) m_materials = new Material[1]; else m_materials = (Material[])m_materials.Clone(); m_materials[0] = value; m_ownerId = 0; }
        }

        // As Unity: the first get gives this renderer its own copies of the shared materials.
        public Material[] materials
        {
            get
            {
                if (m_ownerId != GetInstanceID())
                {
                    Material[] own = new Material[m_materials.Length];
                    for (int i = 0; i < own.Length; i++)
                        if (m_materials[i] != null) { own[i] = new Material(m_materials[i]); own[i].name = m_materials[i].name + " (Instance)"; }
                    m_materials = own;
                    m_ownerId = GetInstanceID();
                }
                return (Material[])m_materials.Clone();
            }
            set { sharedMaterials = value; m_ownerId = GetInstanceID(); }
        }

        public Material material
        {
            get { Material[] m = materials; return m.Length > 0 ? m[0] : null; }
            set { sharedMaterial = value; m_ownerId = GetInstanceID(); }
        }

        /// <summary>
        /// Unlike Unity, where isVisible means some camera renders the object, this stub makes it
        /// true whenever the renderer is enabled and its object active.
        /// </summary>
        public bool isVisible { get { return enabled && gameObject.active; } }

        public Bounds bounds
        {
            get
            {
                MeshFilter mf = GetComponent<MeshFilter>();
                if (mf != null && mf.sharedMesh != null) return Physics.TransformBounds(transform, mf.sharedMesh.bounds);
                return new Bounds(transform.position, Vector3.one);
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class TrailRenderer : Renderer
    {
    }

    public enum LightType { Spot, Directional, Point }
    public enum LightShadows { None, Hard, Soft }

    public class Light : Behaviour
    {
        public LightType type = LightType.Point;
        public float shadowStrength = 1f;
        public LightShadows shadows;
        public int cullingMask = -1;
    }

    public class LensFlare : Behaviour
    {
    }

    public class Projector : Behaviour
    {
    }

    public class Terrain : Behaviour
    {
    }

    public enum FogMode { Linear = 1, Exponential = 2, ExponentialSquared = 3 }

    public static class RenderSettings
    {
        public static bool fog;
        public static Color fogColor = Color.gray;
        public static FogMode fogMode = FogMode.ExponentialSquared;
        public static float fogDensity = 0.01f, fogStartDistance, fogEndDistance = 300f;
        public static Color ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
        public static Material skybox;
    }

    public class LightmapData
    {
        public Texture2D lightmapFar;
    }

    public static class LightmapSettings
    {
        public static LightmapData[] lightmaps = new LightmapData[0];
    }

    public static class StaticBatchingUtility
    {
        /// <summary>
        /// Empty body: unlike Unity, which merges the static meshes under the root into batches,
        /// this stub changes nothing.
        /// </summary>
        public static void Combine(GameObject staticBatchRoot) { }
    }

    public static class Gizmos
    {
        public static Color color = Color.white;
        /// <summary>
        /// These gizmo calls draw nothing in this stub, unlike Unity, where they draw in the scene
        /// view.
        /// </summary>
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    public static class GL
    {
        /// <summary>
        /// Empty body: unlike Unity, which clears the current render target, this stub does
        /// nothing.
        /// </summary>
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
    }
}
