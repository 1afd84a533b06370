/*
 * Serializable tuning values for one enemy type, extending the explosion preset. CopyPreset calls
 * the base copy first and then copies each of its own fields by value. The kamikaze uses
 * m_fReverseSpeed, not m_fMinSpeed, as its lowest speed, and every enemy scales its visual by
 * m_fSizeCoeff.
 */
using UnityEngine;

[System.Serializable]
public class FF_EnemyPreset : FF_ExplosionPreset
{
    public float m_fHP;
    public int m_nScore;
    public float m_fSizeCoeff;
    public float m_fMinSpeed;
    public float m_fMaxSpeed;
    public float m_fDetectRange;
    public float m_fStateDuration;
    public float m_fActionDuration;
    public float m_fHeightSpeed;
    public float m_fLaneSpeed;
    public float m_fReverseSpeed;

    public FF_EnemyPreset()
    {

    }

    public void CopyPreset(FF_EnemyPreset preset)
    {
        base.CopyPreset(preset);
        m_fHP = preset.m_fHP;
        m_nScore = preset.m_nScore;
        m_fSizeCoeff = preset.m_fSizeCoeff;
        m_fMinSpeed = preset.m_fMinSpeed;
        m_fMaxSpeed = preset.m_fMaxSpeed;
        m_fDetectRange = preset.m_fDetectRange;
        m_fStateDuration = preset.m_fStateDuration;
        m_fActionDuration = preset.m_fActionDuration;
        m_fLaneSpeed = preset.m_fLaneSpeed;
        m_fHeightSpeed = preset.m_fHeightSpeed;
        m_fReverseSpeed = preset.m_fReverseSpeed;
    }
}
