/*
 * Swaps the shaders of every material under a transform, for the weaker platforms. Each source
 * material is copied once with the new shader and the copy is shared by every later renderer that
 * used the source (the cache lives between InitDictionary and DestroyDictionary), so a swap keeps
 * the batching of the original materials.
 */
using UnityEngine;
using System.Collections.Generic;

public static class MaterialModifier
{
	static Dictionary<Material, Material> s_materialDict = null;

	public static void InitDictionary()
	{
		s_materialDict = new Dictionary<Material, Material>();
	}

	public static void DestroyDictionary()
	{
		if ( s_materialDict == null )
			return;
		foreach ( Material mat in s_materialDict.Values )
		{
			if ( mat != null )
				Object.Destroy( mat );
		}
		s_materialDict = null;
	}

	public static void ReplaceMaterialShader( Transform root, Shader from, Shader to )
	{
		ReplaceShader( root, from, to, false, Color.white );
	}

	public static void ReplaceMaterialShader( Transform root, Shader from, Shader to, Color color )
	{
		ReplaceShader( root, from, to, true, color );
	}

	/// <summary>
	/// Same swap, and the copy takes the given main colour (the mobile shaders have no tint, so the
	/// colour is baked to the one given).
	/// </summary>
	public static void OptimiseMaterialShader( Transform root, Shader from, Shader to, Color color )
	{
		ReplaceShader( root, from, to, true, color );
	}

	public static void ReplaceCubeMapInMaterials( Transform root, Cubemap cubemap )
	{
		if ( root == null )
			return;
		foreach ( Renderer rend in root.GetComponentsInChildren<Renderer>( true ) )
		{
			foreach ( Material mat in rend.sharedMaterials )
			{
				if ( mat != null && mat.HasProperty( "_Cube" ) )
					mat.SetTexture( "_Cube", cubemap );
			}
		}
	}

	static void ReplaceShader( Transform root, Shader from, Shader to, bool bSetColor, Color color )
	{
		if ( root == null || from == null || to == null || from == to )
			return;
		foreach ( Renderer rend in root.GetComponentsInChildren<Renderer>( true ) )
		{
			Material[] mats = rend.sharedMaterials;
			bool bChanged = false;
			for ( int i = 0; i < mats.Length; ++i )
			{
				if ( mats[i] == null || mats[i].shader != from )
					continue;
				Material newMat = null;
				if ( s_materialDict == null || !s_materialDict.TryGetValue( mats[i], out newMat ) || newMat == null )
				{
					newMat = new Material( mats[i] );
					newMat.shader = to;
					if ( bSetColor )
						newMat.color = color;
					if ( s_materialDict != null )
						s_materialDict[mats[i]] = newMat;
				}
				mats[i] = newMat;
				bChanged = true;
			}
			if ( bChanged )
				rend.sharedMaterials = mats;
		}
	}
}
