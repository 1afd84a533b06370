/*
 * Extends FF_ExplosionPreset with player-damage, slowdown and score values; CopyPreset copies the
 * base fields first and then these four, dereferencing the source.
 */
using System;
using UnityEngine;

[Serializable]
public class FF_ObstaclePreset : FF_ExplosionPreset
{
    public float		m_fMinSpeedDamagingPlayer		= 0.0f;
    public float		m_fDamageSpeedCoeff				= 0.0f;
    public float		m_fSlowFactor					= 0.0f;
    public int			m_nScore						= 10;

    public void CopyPreset( FF_ObstaclePreset preset )
    {
        base.CopyPreset( preset );

        m_fMinSpeedDamagingPlayer	= preset.m_fMinSpeedDamagingPlayer;
        m_fDamageSpeedCoeff			= preset.m_fDamageSpeedCoeff;
        m_fSlowFactor				= preset.m_fSlowFactor;
        m_nScore					= preset.m_nScore;
    }
}
