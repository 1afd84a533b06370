/*
 * Animates a car between driving and flying poses by moving one ratio from 0 to 1 and back.
 * StartFlying and StopFlying only set a signed speed. Update advances and clamps the ratio, and
 * UpdateElements places the wings and wheels from it. Init must run first to reset the pose. The
 * visuals component is switched off for the whole flight and comes back only once landing
 * completes.
 */
using UnityEngine;

public class FF_FlyingCar : MonoBehaviour {

	public GameObject m_leftWing;
	public GameObject m_rightWing;
	public GameObject[] m_leftWheelArray;
	public GameObject[] m_rightWheelArray;
	public lwCar_Visuals m_carVisuals;
	public bool m_bAreWeInMenus;
	
	/// <summary>
	/// Pose blend, kept in 0..1: 0 is the driving pose and 1 is the flying pose.
	/// </summary>
	private float m_fAnimationRatio;
	private float m_fAnimationSpeed;

	// Use this for initialization
	public void Init () 
	{
		m_fAnimationRatio = 0.0f;
		m_fAnimationSpeed = 0.0f;
		UpdateElements();
	}
	
	// Update is called once per frame
	void Update ()
	{
		// neew to update animation ?
		if ( m_fAnimationSpeed != 0.0f )
		{
			// At a speed of 3, a full transition takes about a third of a second.
			m_fAnimationRatio += m_fAnimationSpeed * Time.deltaTime;
			
			// Reaching either end zeroes the speed, so Update stops touching the transforms until
			// the next start or stop call.
			if ( m_fAnimationRatio > 1.0f )
			{
				m_fAnimationRatio = 1.0f;
				m_fAnimationSpeed = 0.0f;
			}
			if ( m_fAnimationRatio < 0.0f )
			{
				m_fAnimationRatio = 0.0f;
				m_fAnimationSpeed = 0.0f;
				// Visuals are re-enabled only at the grounded end, after StopFlying's animation
				// has fully finished.
				if ( m_carVisuals != null )
				{
					m_carVisuals.enabled = true;
				}
			}
			
			UpdateElements();
		}
	}
	
	public void StartFlying()
	{
		m_fAnimationSpeed = 3.0f;
		if ( m_carVisuals != null )
		{
			m_carVisuals.enabled = false;
		}
	}
	public void StopFlying()
	{
		m_fAnimationSpeed = -3.0f;
	}
	
	void UpdateElements()
	{
		// animate wings
		Vector3 position = Vector3.up * 0.5f;
		if ( m_leftWing != null )
		{
			position = m_leftWing.transform.localPosition;
			// Wings move in local x from 1 and -1 at ratio 0 to 0 at ratio 1; at ratio 0.5 the
			// left wing sits at 0.5 and the right at -0.5.
			position.x = 1.0f - m_fAnimationRatio;
			m_leftWing.transform.localPosition = position;
		}
		if ( m_rightWing != null )
		{
			position = m_rightWing.transform.localPosition;
			position.x = m_fAnimationRatio - 1.0f;
			m_rightWing.transform.localPosition = position;
		}

		// are we in the menus ? wheels are not rotated then
		if ( m_bAreWeInMenus )
		{
			// In menus the wings still animate and only the wheels are left as they are.
			return;
		}
		
		foreach ( GameObject wheel in m_leftWheelArray )
		{
			// Left and right wheels tilt in opposite directions about local z, up to 75 degrees,
			// while rising from y 0.2 to 0.35; at ratio 0.5 that is 37.5 degrees and y 0.275.
			wheel.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, -75.0f * m_fAnimationRatio);
			// raise up
			position = wheel.transform.localPosition;
			position.y = 0.2f + m_fAnimationRatio * 0.15f;
			wheel.transform.localPosition = position;
		}
		foreach ( GameObject wheel in m_rightWheelArray )
		{
			wheel.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, 75.0f * m_fAnimationRatio);
			position = wheel.transform.localPosition;
			position.y = 0.2f + m_fAnimationRatio * 0.15f;
			wheel.transform.localPosition = position;
		}
	}
	
}
