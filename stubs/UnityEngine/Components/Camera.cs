// Stand-in for UnityEngine's Camera (the real engine is not available here): real perspective and orthographic mapping between world, viewport and screen (Screen.width/height); nothing is rendered.
namespace UnityEngine
{

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f, orthographicSize = 5f;
        public bool orthographic;
        public int cullingMask = -1;
        public Rect rect = new Rect(0, 0, 1, 1);
        float m_aspect = -1f;

        // The first enabled camera tagged MainCamera.
        public static Camera main
        {
            get
            {
                foreach (Object o in Object.FindObjectsOfType(typeof(Camera)))
                {
                    Camera c = (Camera)o;
                    if (c.enabled && c.gameObject.active && c.gameObject.CompareTag("MainCamera")) return c;
                }
                return null;
            }
        }

        public Rect pixelRect
        {
            get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); }
            set { rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height); }
        }
        public float pixelWidth { get { return pixelRect.width; } }
        public float pixelHeight { get { return pixelRect.height; } }
        public float aspect { get { return m_aspect > 0 ? m_aspect : pixelHeight > 0 ? pixelWidth / pixelHeight : 1f; } set { m_aspect = value; } }

        // Half extents of the view at depth z in camera space.
        Vector2 HalfExtents(float z)
        {
            float h = orthographic ? orthographicSize : z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector2(h * aspect, h);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 l = transform.InverseTransformPoint(position);
            Vector2 e = HalfExtents(l.z);
            return new Vector3((l.x / e.x + 1f) * 0.5f, (l.y / e.y + 1f) * 0.5f, l.z);
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }

        /// <summary>
        /// This stub renders nothing and always returns true, whereas Unity renders the faces
        /// selected by faceMask into the cubemap and returns false when rendering fails.
        /// </summary>
        public bool RenderToCubemap(RenderTexture cubemap, int faceMask = 63) { return true; }
    }
}
