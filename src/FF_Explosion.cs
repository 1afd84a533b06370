// to be linked on explosions

using UnityEngine;

/// <summary>
/// Plain holder for an explosion's type and position; both properties read and write their backing
/// fields without any checks.
/// </summary>
public class FF_Explosion : MonoBehaviour
{
    #region Properties
    // Type
    FF_ExplosionType m_type;
    public FF_ExplosionType Type
    {
        get { return m_type; }
        set { m_type = value; }
    }

    // Position
    Vector3 m_position;
    public Vector3 Position
    {
        get { return m_position; }
        set { m_position = value; }
    }
    #endregion
}
