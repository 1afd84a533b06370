using System;
using UnityEngine;

[Serializable]
public class FF_ObstacleData
{
    private static int		s_nCupCount = 8;	// Need to modify this value if you modify the number of cups/difficulties

    public FF_ObstacleData()
    {
        // By default I want the obstacle to be present for each cup
        m_bCupPresenceArray = new bool[ s_nCupCount ];
        for( int i = 0 ; i < s_nCupCount ; ++i )
        {
            m_bCupPresenceArray[ i ]    = true;
        }
    }

    public FF_ObstacleData( FF_ObstacleData data )
    {
        if( data != null )
        {
            m_type 						= data.m_type;
            m_fSegmentPos				= data.m_fSegmentPos;
            m_nRepetitionCount			= data.m_nRepetitionCount;
            m_fRepetitionDistance		= data.m_fRepetitionDistance;
            m_fRepetitionLateralOffset	= data.m_fRepetitionLateralOffset;
            m_fRoadPos					= data.m_fRoadPos;
            m_align						= data.m_align;
            m_fWidthInLane				= data.m_fWidthInLane;
            m_nInstanceCount			= data.m_nInstanceCount;

            if( data.m_fAngleArray != null )
            {
                int nLength = data.m_fAngleArray.Length;
                m_fAngleArray = new float[ nLength ];
                for( int i = 0 ; i < nLength ; ++i )
                {
                    m_fAngleArray[ i ] = data.m_fAngleArray[ i ];
                }
            }

            if( data.m_bCupPresenceArray != null )
            {
                int nLength = data.m_bCupPresenceArray.Length;
                m_bCupPresenceArray = new bool[ nLength ];
                for( int i = 0 ; i < nLength ; ++i )
                {
                    m_bCupPresenceArray[ i ] = data.m_bCupPresenceArray[ i ];
                }
            }
            else
                m_bCupPresenceArray		= null;
        }
    }

    public FF_ObstacleType	m_type;
    public float			m_fSegmentPos	= 0.5f;

    ////////// REPETITIONS
    // literaly repeat an obstacle in the traffic bubble : new obstacles object are created to be added to the current components
    // this cannot be used for moving obstacles
    public int				m_nRepetitionCount			= 0;
    public float			m_fRepetitionDistance		= 0.0f;		// in percentage
    public float			m_fRepetitionLateralOffset	= 0.0f;

    public float			m_fRoadPos;				// in number of lanes : < 0 = right , > 0 = left
    public FF_ObstacleAlign	m_align;				// alignment : center , left , right

    ////////// CREATE MULTIPLE INSTANCES OF THE SAME OBSTACLE
    // this won't work for moving obstacles
    public float			m_fWidthInLane				= 1.0f;		// in number of lane
    public int				m_nInstanceCount			= 1;		// number of instances
    public float[]			m_fAngleArray				= null;		// Y angle for particular instances

    ////////// CUP PRESENCE
    // there is a need to notify the presence of an obstacle for all the cup difficulties
    public bool[]			m_bCupPresenceArray			= { true, true, true, true, true, true, true, true };
}
