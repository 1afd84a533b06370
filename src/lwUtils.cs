/*
 * Three recursive walks over a transform hierarchy. Each one acts on the given transform first: it
 * sets its renderers' enabled flag, its colliders' enabled flag or its layer. It then repeats on
 * every child, depth first.
 */
using UnityEngine;

// Each applies to the transform and all its children
public static class lwUtils
{
	//----------------------------------------------
	public static void SetRendererRecursively(Transform tr, bool bEnabled)
	{
		foreach (Renderer renderer in tr.GetComponents<Renderer>())
		{
			renderer.enabled = bEnabled;
		}
		// Enumerating a Transform yields only its direct children, so the recursion is what
		// reaches grandchildren and deeper levels.
		foreach (Transform child in tr)
		{
			SetRendererRecursively(child, bEnabled);
		}
	}
	//----------------------------------------------
	public static void SetColliderRecursively(Transform tr, bool bEnabled)
	{
		foreach (Collider collider in tr.GetComponents<Collider>())
		{
			collider.enabled = bEnabled;
		}
		foreach (Transform child in tr)
		{
			SetColliderRecursively(child, bEnabled);
		}
	}
	//----------------------------------------------
	public static void SetLayerRecursively(Transform tr, int nLayer)
	{
		tr.gameObject.layer = nLayer;
		foreach (Transform child in tr)
		{
			SetLayerRecursively(child, nLayer);
		}
	}
}
