/*
 * A car's custom look: the sticker textures on the paint materials, the chosen brake lights, and
 * the reflection of the current track. The player's and the menu cars take the sticker and brake
 * lights chosen in the save; a ghost car keeps the sticker its player sent (SetSticker).
 */
using UnityEngine;

public class lwCar_Custom : MonoBehaviour
{
	public Renderer[] m_paintRenderers;
	public Renderer[] m_brakeLightsRenderers;
	public Texture[] m_brakeLightsTextures;		// indexed by BrakeLightsType

	public void SetSticker( StickerSet sticker )
	{
		if ( sticker == null || m_paintRenderers == null )
			return;
		foreach ( Renderer rend in m_paintRenderers )
		{
			if ( rend == null )
				continue;
			Material mat = rend.material;
			mat.SetTexture( "_MainTex", sticker.m_mainTex );
			mat.SetTexture( "_DetailTex", sticker.m_amelioTex );
			mat.SetTexture( "_Illum", sticker.m_emissiveTex );
		}
	}

	public void SetBrakeLights( int nId )
	{
		if ( m_brakeLightsRenderers == null || m_brakeLightsTextures == null || nId < 0 || nId >= m_brakeLightsTextures.Length )
			return;
		foreach ( Renderer rend in m_brakeLightsRenderers )
		{
			if ( rend != null )
				rend.material.mainTexture = m_brakeLightsTextures[nId];
		}
	}

	public void UpdateCustom()
	{
		if ( gameObject.tag == "Ghost" )
			return;
		GameContext context = GameSingleton.Instance.context;
		SetSticker( context.GetCurrentCarSticker() );
		SetBrakeLights( context.GetCurrentCarBrakeLightsId() );
	}

	public void UpdateMaterials( TrackConfig trackConfig )
	{
		if ( trackConfig != null && trackConfig.CubeMap != null )
			MaterialModifier.ReplaceCubeMapInMaterials( transform, trackConfig.CubeMap );
	}
}
