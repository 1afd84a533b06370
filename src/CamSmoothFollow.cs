/*
 * Damped chase of the car's centre of mass: the camera stays "distance" behind the target's
 * heading and "height" above it, easing its yaw and height toward the wanted values each
 * LateUpdate, then looks at the target. CZCamera feeds height, distance, the shake and the car's
 * vertical speed; a cut scene (m_bCutScenePlaying) leaves the camera to whoever moves it.
 */
using UnityEngine;

public class CamSmoothFollow : MonoBehaviour
{
	public Transform target = null;
	public float distance = 5.0f;
	public float height = 1.2f;
	public float heightDamping = 2.0f;
	public float rotationDamping = 3.0f;
	public float m_fBoostRotationDamping = 6.0f;

	public bool m_bCutScenePlaying = false;
	public bool m_bIsBoosting = false;
	public float m_fVibrationMagnitude = 0.0f;
	public float m_fCarVelocityY = 0.0f;

	public void SetTarget( Transform centerOfMass, FF_CarGameplay car )
	{
		target = centerOfMass;
		ComputeCamera( 1 );
	}

	void LateUpdate()
	{
		if ( m_bCutScenePlaying == false )
			ComputeCamera( 0 );
	}

	/// <summary>
	/// nInstant > 0 places the camera at the wanted pose at once (start of race), 0 eases toward it.
	/// </summary>
	public void ComputeCamera( int nInstant )
	{
		if ( target == null )
			return;

		float fWantedAngle = target.eulerAngles.y;
		float fWantedHeight = target.position.y + height;
		float fAngle = transform.eulerAngles.y;
		float fHeight = transform.position.y;

		if ( nInstant > 0 )
		{
			fAngle = fWantedAngle;
			fHeight = fWantedHeight;
		}
		else
		{
			float fRotDamping = m_bIsBoosting ? m_fBoostRotationDamping : rotationDamping;
			// follow faster while the car goes up or down quickly (jumps, flight)
			float fHeightDamping = heightDamping * ( 1.0f + Mathf.Abs( m_fCarVelocityY ) * 0.1f );
			fAngle = Mathf.LerpAngle( fAngle, fWantedAngle, fRotDamping * Time.deltaTime );
			fHeight = Mathf.Lerp( fHeight, fWantedHeight, Mathf.Clamp01( fHeightDamping * Time.deltaTime ) );
		}

		Vector3 v3Pos = target.position - Quaternion.Euler( 0, fAngle, 0 ) * Vector3.forward * distance;
		v3Pos.y = fHeight;
		if ( m_fVibrationMagnitude > 0.0f )
			v3Pos += Random.insideUnitSphere * m_fVibrationMagnitude;

		transform.position = v3Pos;
		transform.LookAt( target );
	}
}
