/*
 * Serializable set of shot tuning values that extends the explosion preset with damage, delay,
 * speed, magnetization, precision and an extra-power factor. CopyPreset copies the base explosion
 * fields, then the seven shot fields.
 */
using System;

[Serializable]
public class FF_ShootPreset : FF_ExplosionPreset
{
    public FF_ShootType m_shootType;

    public float m_fFireDamage;
    public float m_fFireDelay;
    public float m_fFireSpeed;
    public float m_fFireMagnetization;
    public float m_fFirePrecision;

    public float m_fExtraPowerShootFactor;

    public void CopyPreset(FF_ShootPreset preset)
    {
        base.CopyPreset(preset);

        m_shootType = preset.m_shootType;
        m_fFireDamage = preset.m_fFireDamage;
        m_fFireDelay = preset.m_fFireDelay;
        m_fFireSpeed = preset.m_fFireSpeed;
        m_fFireMagnetization = preset.m_fFireMagnetization;
        m_fFirePrecision = preset.m_fFirePrecision;
        m_fExtraPowerShootFactor = preset.m_fExtraPowerShootFactor;
    }
}
