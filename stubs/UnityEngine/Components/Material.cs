// Stand-in for UnityEngine's Material, Shader and textures (the real engine is not available here): properties kept in dictionaries; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();
        public static int globalMaximumLOD = int.MaxValue;

        // The same Shader for the same name, so shaders compare as Unity's do.
        public static Shader Find(string name)
        {
            Shader s;
            // Any name gives a shader here, made on the first request and reused after that, so
            // Find never returns null; Unity returns null for a shader name it does not have.
            if (!s_shaders.TryGetValue(name, out s)) s_shaders[name] = s = new Shader { name = name };
            return s;
        }

        // The usual properties of the built-in shader families, read from the name.
        internal bool Declares(string prop)
        {
            string n = name ?? "";
            switch (prop)
            {
                case "_MainTex": return true;
                case "_TintColor": return n.Contains("Particles/") && !n.StartsWith("Mobile/");
                case "_Color": return !n.Contains("Particles/") && !n.StartsWith("Mobile/") && n != "Unlit/Texture";
                case "_Cube": case "_ReflectColor": return n.Contains("Reflective");
                case "_SpecColor": case "_Shininess": return n.Contains("Specular");
                case "_BumpMap": return n.Contains("Bumped");
                case "_Illum": case "_EmissionLM": return n.Contains("Self-Illumin");
            }
            return false;
        }

    }

    public class Material : Object
    {
        Shader m_shader;
        Dictionary<string, object> m_props = new Dictionary<string, object>();
        public int renderQueue = 2000;

        public Material(Shader shader) { m_shader = shader; name = ""; }
        public Material(Material source) { name = source.name; CopyPropertiesFromMaterial(source); m_shader = source.m_shader; renderQueue = source.renderQueue; }

        public Shader shader { get { return m_shader; } set { m_shader = value; } }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }

        /// <summary>
        /// This is true for any property already set on this material, even when the shader lacks
        /// it, and the shader's part is guessed from its name by Declares; Unity's HasProperty
        /// answers only from the actual shader's property list.
        /// </summary>
        public bool HasProperty(string propertyName) { return m_props.ContainsKey(propertyName) || (m_shader != null && m_shader.Declares(propertyName)); }

        T Get<T>(string key, T fallback) { object o; return m_props.TryGetValue(key, out o) && o is T ? (T)o : fallback; }

        public void SetColor(string propertyName, Color color) { m_props[propertyName] = color; }
        public Color GetColor(string propertyName) { return Get(propertyName, Color.white); }
        public float GetFloat(string propertyName) { return Get(propertyName, 0f); }
        public void SetVector(string propertyName, Vector4 vector) { m_props[propertyName] = vector; }
        public Vector4 GetVector(string propertyName)
        {
            object o;
            if (m_props.TryGetValue(propertyName, out o) && o is Color) { Color c = (Color)o; return new Vector4(c.r, c.g, c.b, c.a); }
            return Get(propertyName, Vector4.zero);
        }
        public void SetMatrix(string propertyName, Matrix4x4 matrix) { m_props[propertyName] = matrix; }
        public void SetTexture(string propertyName, Texture texture) { m_props[propertyName] = texture; }
        public Texture GetTexture(string propertyName) { return Get<Texture>(propertyName, null); }
        public void SetTextureScale(string propertyName, Vector2 scale) { m_props[propertyName + "@scale"] = scale; }
        public Vector2 GetTextureScale(string propertyName) { return Get(propertyName + "@scale", Vector2.one); }
        public void SetTextureOffset(string propertyName, Vector2 offset) { m_props[propertyName + "@offset"] = offset; }
        public Vector2 GetTextureOffset(string propertyName) { return Get(propertyName + "@offset", Vector2.zero); }

        public void CopyPropertiesFromMaterial(Material mat) { m_props = new Dictionary<string, object>(mat.m_props); }
    }

    public class Texture : Object
    {
        protected int m_width, m_height;
        public virtual int width { get { return m_width; } set { m_width = value; } }
        public virtual int height { get { return m_height; } set { m_height = value; } }
    }

    public class Texture2D : Texture
    {
        Color[] m_pixels;

        public Texture2D(int width, int height) { m_width = width; m_height = height; m_pixels = new Color[width * height]; }
    }

    public class Cubemap : Texture
    {
    }

    public class RenderTexture : Texture
    {
        public int depth;
        public bool isCubemap, isPowerOfTwo;
        public RenderTexture(int width, int height, int depth) { m_width = width; m_height = height; this.depth = depth; }
    }
}
