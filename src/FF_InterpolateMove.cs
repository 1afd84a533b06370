/*
 * Smooths a visual transform between physics steps by blending each object's last two recorded
 * poses with one shared ratio. Callers record a pose once per physics step, set the static step
 * times, and call ComputeRatioTime once per frame before Update reads the ratio.
 */
using UnityEngine;

public class FF_InterpolateMove : MonoBehaviour
{
	public Vector3 m_v3CurrentPos  = Vector3.zero;
	public Vector3 m_v3LastPos     = Vector3.zero;
	public Quaternion m_qCurrentRot = Quaternion.identity;
	public Quaternion m_qLastRot    = Quaternion.identity;
	
	public static float m_fLastTime     = 0;
	public static float m_fCurrentTime  = 0;
	private static float m_fRatioTime   = 0;
	
	public bool m_bUpdatePos = true;
	public bool m_bUpdateRot = false;
	
	public Transform m_visualTr = null;
	
	public static void ComputeRatioTime()
	{
		float fCurrentTime = Time.time - Time.fixedDeltaTime;
		
		// Example: last 1.00, current 1.02, Time.time 1.03 and fixedDeltaTime 0.02 give (1.01 -
		// 1.00) / 0.02 = 0.5, clamped to the range 0 to 1.
		m_fRatioTime = Mathf.Clamp01( ( fCurrentTime - m_fLastTime ) / ( m_fCurrentTime - m_fLastTime ) );
	}
	
	void Update()
	{
		if ( GameContext.NO_JERKS && m_visualTr != null )
		{
			if ( m_bUpdatePos )
			{
				m_visualTr.position = Vector3.Lerp( m_v3LastPos, m_v3CurrentPos, m_fRatioTime );
			}
			
			if ( m_bUpdateRot )
			{
				m_visualTr.rotation = Quaternion.Lerp( m_qLastRot, m_qCurrentRot, m_fRatioTime );
			}
		}
	}
	
	public void UpdatePosition( Vector3 v3Pos )
	{
		// The previous current pose becomes the last pose, so this must be called exactly once per
		// step.
		m_v3LastPos    = m_v3CurrentPos;
		m_v3CurrentPos = v3Pos;
	}
	
	public void UpdateRotation( Quaternion qRot )
	{
		m_qLastRot    = m_qCurrentRot;
		m_qCurrentRot = qRot;
	}
}
