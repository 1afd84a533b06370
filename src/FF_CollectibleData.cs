using System;
using UnityEngine;

// Placement of one collectible in a road segment, as exported with the segment data
[Serializable]
public class FF_CollectibleData
{
	public FF_CollectibleType	m_type;
	public FF_CollectibleLevel	m_level;
	public float				m_fSegmentPos	= 0.5f;		// in percentage of the segment
	public float				m_fRoadPos		= 0.0f;		// in number of lanes
	public float				m_fHeightPos	= 1.0f;

	public FF_CollectibleData()
	{
	}

	public FF_CollectibleData( FF_CollectibleData data )
	{
		if ( data != null )
		{
			m_type			= data.m_type;
			m_level			= data.m_level;
			m_fSegmentPos	= data.m_fSegmentPos;
			m_fRoadPos		= data.m_fRoadPos;
			m_fHeightPos	= data.m_fHeightPos;
		}
	}
}
