// Stand-in for the Detonator explosion framework's Detonator component: keeps its materials and settings, explodes on
// Start and destroys its GameObject destroyTime seconds later, as the library does (FF_ExplosionTypeManager relies on it).
using UnityEngine;

public class Detonator : MonoBehaviour
{
	public Material fireballBMaterial, smokeAMaterial, smokeBMaterial, shockwaveMaterial, sparksMaterial, glowMaterial, heatwaveMaterial;
	public bool useWorldSpace = true;
	public bool explodeOnStart = true;
	public float destroyTime = 7f;

	void Start()
	{
		if (explodeOnStart) Explode();
	}

	public void Explode()
	{
		if (destroyTime > 0f) Destroy(gameObject, destroyTime);
	}
}
