/*
 * Serializable placement record for one enemy: its type, its position along a segment, across the
 * road and in height, and one presence flag per cup. The default constructor and the field
 * initializer each give eight flags set to true. The copy constructor copies the values and makes
 * a new flag array, so changing a copy's flags leaves the source unchanged.
 */
using System;
using UnityEngine;

#region Serialization

[Serializable]
public class FF_EnemyData
{
    // constructor and copy constructor
    public FF_EnemyData()
    {
        m_bCupPresenceArray = new bool[s_nCupCount];
        for (int i = 0; i < s_nCupCount; ++i)
        {
            m_bCupPresenceArray[i] = true;
        }
    }
    /// <summary>
    /// With null data, nothing is copied and the field initializers stay in place: segment position
    /// 0.5, road and height 0, and eight true cup flags.
    /// </summary>
    public FF_EnemyData(FF_EnemyData data)
    {
        if (data != null)
        {
            this.m_type = data.m_type;
            this.m_fSegmentPos = data.m_fSegmentPos;
            this.m_fRoadPos = data.m_fRoadPos;
            this.m_fHeightPos = data.m_fHeightPos;
            if (data.m_bCupPresenceArray != null)
            {
                int i, nLength = data.m_bCupPresenceArray.Length;
                this.m_bCupPresenceArray = new bool[nLength];
                for (i = 0; i < nLength; ++i)
                {
                    this.m_bCupPresenceArray[i] = data.m_bCupPresenceArray[i];
                }
            }
            else
            {
                // A null source array gives a null copy here, not the eight-flag default.
                this.m_bCupPresenceArray = null;
            }
        }
    }

    // data
    public FF_EnemyType m_type;
    public float m_fRoadPos;
    public float m_fHeightPos;
    public float m_fSegmentPos = 0.5f;
    public bool[] m_bCupPresenceArray = new bool[] { true, true, true, true, true, true, true, true };

    /// <summary>
    /// Eight, matching the length of the initializer array above.
    /// </summary>
    private static int s_nCupCount = 8;
}
#endregion
