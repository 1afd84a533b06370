/*
 * Renders the surroundings into a cubemap render texture from a hidden camera one unit along this
 * object's up axis, and feeds it to the _Cube slot of child materials that have one. Start gathers
 * those materials and renders every face once, and LateUpdate re-renders each frame. UpdateCubemap
 * builds the camera and texture the first time it runs, and again after OnDisable has destroyed
 * them.
 */
using UnityEngine;

[ExecuteInEditMode]
public class DynCubeMap : MonoBehaviour
{
    bool oneFacePerFrame;
    GameObject CamObj;
    Camera cam;
    RenderTexture rtex;
    public Light mainLight;

    LightShadows shadowMode;

	Material[] MaterialArray;

	public bool m_bIsForPlayer;

    int cubemapSize = 64;

    void Start()
    {
		Renderer[] Rends = GetComponentsInChildren<Renderer>();

		System.Collections.Generic.List<Material> Mats = new System.Collections.Generic.List<Material>();

		for(int R = 0, lenRends = Rends.Length; R < lenRends; R++)
		{
			for(int M = 0, lenMats = Rends[R].sharedMaterials.Length; M < lenMats; M++)
			{
				Material sharedMat = Rends[R].sharedMaterials[M];

				if(sharedMat.HasProperty("_Cube"))
				{
					// Renderer.materials returns per-renderer instances, so the cubemap assigned
					// later leaves the shared material assets unchanged.
					Material mat = Rends[R].materials[M];
					Mats.Add(mat);

					if(m_bIsForPlayer)
					{
						Rends[R].gameObject.layer = LayerMask.NameToLayer("PlayerCarRenderer");
					}
				}
			}
		}

		MaterialArray = Mats.ToArray();

		UpdateCubemap(63);
    }

    void LateUpdate()
    {
        if (oneFacePerFrame)
        {
            // Face mask bits 0 to 5 select the six faces: at frame 14, 14 % 6 = 2 and the mask is
            // 1 << 2 = 4, so each face refreshes once every six frames.
            int faceToRender = Time.frameCount % 6;
            int faceMask = 1 << faceToRender;
            UpdateCubemap(faceMask);
        }
        else
        {
            UpdateCubemap(63); // all six faces
        }
    }

    void UpdateCubemap(int faceMask)
    {
        if (!cam)
        {
            CamObj = new GameObject("CubemapCamera", typeof(Camera));
            CamObj.hideFlags = HideFlags.HideAndDontSave;
            CamObj.transform.position = transform.position + transform.up;
            CamObj.transform.rotation = Quaternion.identity;
            cam = CamObj.camera;
            cam.farClipPlane = 128; // don't render very distant objects
            cam.enabled = false;

            int mask = 1 << LayerMask.NameToLayer("PlayerCarRenderer");
            // NameToLayer returns -1 for an unknown layer; masking with 31 keeps the shift in
            // range and turns -1 into layer 31.
            mask |= 1 << (LayerMask.NameToLayer("Water") & 31);
	        mask |= 1 << (LayerMask.NameToLayer("GUI") & 31);
            mask |= 1 << 2;
	        mask |= 1 << (LayerMask.NameToLayer("Shoot") & 31);
	        mask |= 1 << (LayerMask.NameToLayer("ShootEnemy") & 31);
			
            // The mask is inverted so the camera draws every layer except the ones collected
            // above.
            cam.cullingMask = ~mask;
        }

        // Unity objects test false once destroyed, so after OnDisable both checks pass again and
        // the texture is rebuilt and reassigned to the materials.
        if (!rtex)
        {
            rtex = new RenderTexture(cubemapSize, cubemapSize, 16);
            rtex.isPowerOfTwo = true;
            rtex.isCubemap = true;
            rtex.hideFlags = HideFlags.HideAndDontSave;

			foreach(Material mat in MaterialArray)
			{
				mat.SetTexture("_Cube", rtex);
			}
        }

        cam.transform.position = transform.position + transform.up;

        if (mainLight != null)
        {
            shadowMode = mainLight.shadows;
            // The main light's shadows are off only for this render, and the saved mode is
            // restored right after it.
            mainLight.shadows = LightShadows.None;
            cam.RenderToCubemap(rtex, faceMask);
            mainLight.shadows = shadowMode;
        }
        else
        {
            cam.RenderToCubemap(rtex, faceMask);
        }

    }

    void OnDisable()
    {
        DestroyImmediate(CamObj);
        DestroyImmediate(rtex);
    }

    void OnDestroy()
    {
		foreach(Material mat in MaterialArray)
		{
			mat.SetTexture("_Cube", null);
		}

        Destroy(cam);
        Destroy(CamObj);
        Destroy(rtex);

		MaterialArray = null;
        cam = null;
        CamObj = null;
        rtex = null;
        mainLight = null;
    }
}
