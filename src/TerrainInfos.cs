using UnityEngine;

// On a track config with a terrain: its presence makes the road leave the decor renderers alone
public class TerrainInfos : MonoBehaviour
{
	// GameState hands it the two decors and the camera: nothing reads them
	public void Init(Transform decor1, Transform decor2, Camera cam)
	{
	}
}
