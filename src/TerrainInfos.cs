using UnityEngine;

// On a track config with a terrain: its presence makes the road leave the decor renderers alone
public class TerrainInfos : MonoBehaviour
{
	public Transform m_decor1 = null;
	public Transform m_decor2 = null;
	public Camera m_camera = null;
	//----------------------------------------------
	public void Init(Transform decor1, Transform decor2, Camera cam)
	{
		m_decor1 = decor1;
		m_decor2 = decor2;
		m_camera = cam;
	}
}
