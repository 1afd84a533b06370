/*
 * Holds the tuning for one explosion: its source, how far and how hard it hits, how much of that
 * reaches the player, and how long its grow, hold and fade phases last (0.2, 0.5 and 0.5 seconds
 * by default).
 */
using System;
using UnityEngine;

[Serializable]
[ExecuteInEditMode]
public class FF_ExplosionPreset : MonoBehaviour
{
	public FF_ExplosionSource m_explosionSource;
	
	public float m_fExplosionStartDuration       = 0.2f;
	public float m_fExplosionContinueDuration    = 0.5f;
	public float m_fExplosionEndDuration         = 0.5f;
	
	public float m_fExplosionRange;
	public float m_fExplosionDamage;
	public float m_fExplosionPlayerVulnerability;
	public bool m_bIsExplosionVisible            = true;
	
	public FF_ExplosionPreset m_copyExplosionPreset; 
	
	/// <summary>
	/// Copies every tuning value from the given preset, but not the m_copyExplosionPreset reference
	/// itself.
	/// </summary>
	public void CopyPreset( FF_ExplosionPreset preset )
	{
		m_explosionSource                  = preset.m_explosionSource;

		m_fExplosionRange                  = preset.m_fExplosionRange;
		m_fExplosionDamage                 = preset.m_fExplosionDamage;
		m_fExplosionPlayerVulnerability    = preset.m_fExplosionPlayerVulnerability;

		m_fExplosionStartDuration          = preset.m_fExplosionStartDuration;
		m_fExplosionContinueDuration       = preset.m_fExplosionContinueDuration;
		m_fExplosionEndDuration            = preset.m_fExplosionEndDuration;
		
		m_bIsExplosionVisible              = preset.m_bIsExplosionVisible;
	}
}
