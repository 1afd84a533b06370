/*
 * A component that holds one track's scene setup: its TrackData asset, two decor transforms with
 * split indices, sky, cubemap and light references, finish indices, and fog, ambient, glow and
 * contrast values. Beyond declaring these it only clears references.
 */
using UnityEngine;

[AddComponentMenu("Crazy Cars/Track Config")]
public class TrackConfig : MonoBehaviour {

	public TrackData TrackAsset;
	public Transform Decor1;
	public Transform Decor2;
	public Material SkyBox;
	public Cubemap CubeMap;
	public GameObject MainLight;

	public TrackEnvironment environment = TrackEnvironment.Beach;

	public int Decor1SplitIndex = 76;
	public int Decor2SplitIndex = 6;

	public int finishSegmentIndex;

	public int finishControlPointIndex;

	public bool flareLayer;
	
	// Fog
	public Color fogColor = Color.gray;
	public FogMode fogMode = FogMode.ExponentialSquared;	
	public float fogDensity = 0.001f;
	public float fogStartDistance = 500f;
	public float fogEndDistance = 2000f;
	public Color ambientLight = new Color(0.4f, 0.4f, 0.4f);
	
	public float glowIntensity = 0.0f;
	public Color glowTint;
	
	public float contrastLimitMin = 0.0f;
	public float contrastLimitMax = 0.0f;
	
	void Start() {
	}

	/// <summary>
	/// Clears five of the object references when destroyed.
	/// </summary>
	void OnDestroy() {
		TrackAsset = null;
		Decor1 = null;
		Decor2 = null;
		SkyBox = null;
		MainLight = null;
	}
}
