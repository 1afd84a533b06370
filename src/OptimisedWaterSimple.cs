/*
 * Animates a water material each frame by turning its wave speed and scale into wrapped offsets
 * and two texture matrices, which it writes back to the material.
 */
using UnityEngine;

[ExecuteInEditMode]
public class OptimisedWaterSimple : MonoBehaviour 
{
	private Material m_mat;
	private Vector4 m_v4OffsetClamped = Vector4.zero;
	private Vector3 m_v3Scale = Vector3.one;
	private Vector3 m_v3Scroll = Vector3.zero;
	
    void Start ()
	{
		if(!renderer)
			return;	
		// sharedMaterial is the asset used by every renderer that has it, so changes made here
		// show on all of them.
		m_mat = renderer.sharedMaterial;
	}
	
	void Update ()
	{
		if(m_mat != null)
		{
			Vector4 waveSpeed = m_mat.GetVector("WaveSpeed");
			float waveScale = m_mat.GetFloat("_WaveScale");
			float t = Time.time * 0.05f;
			
			Vector4 offset = waveSpeed * (t * waveScale);

			// Mathf.Repeat wraps a value into [0,1), so an offset of 2.3 becomes 0.3 and -0.2
			// becomes 0.8.
			m_v4OffsetClamped.x = Mathf.Repeat(offset.x, 1.0f);
        	m_v4OffsetClamped.y = Mathf.Repeat(offset.y, 1.0f);
			m_v4OffsetClamped.z = Mathf.Repeat(offset.z, 1.0f);
        	m_v4OffsetClamped.w = Mathf.Repeat(offset.w, 1.0f);
			
			m_mat.SetVector("_WaveOffset", m_v4OffsetClamped);
		
			float invWaveScale = 1.0f / waveScale;
			
			m_v3Scale.x = invWaveScale;
			m_v3Scale.y = invWaveScale;
			
			m_v3Scroll.x = m_v4OffsetClamped.x;
			m_v3Scroll.y = m_v4OffsetClamped.y;
			
			Matrix4x4 wave = Matrix4x4.TRS(m_v3Scroll, Quaternion.identity, m_v3Scale);
			m_mat.SetMatrix("_WaveMatrix", wave);
			
			m_v3Scroll.x = m_v4OffsetClamped.z;
			m_v3Scroll.y = m_v4OffsetClamped.w;
			// The second layer uses the z and w offsets and 0.45 of the scale, so m_v3Scale.z,
			// left at 1, becomes 0.45.
			wave = Matrix4x4.TRS(m_v3Scroll, Quaternion.identity, m_v3Scale * .45f);
			m_mat.SetMatrix("_WaveMatrix2", wave);
		}
	}
}
