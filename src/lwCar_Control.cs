/*
 * The player's driving input: throttle and steering, from the keys and axes or from the tilt of
 * the device scaled by the sensitivity option. The car accelerates by itself (throttle 1) unless the
 * player brakes. In service mode (end of race) the car is driven straight on with no player input.
 * CenterOfMass is the point the cameras aim at.
 */
using UnityEngine;

[AddComponentMenu("Crazy Cars/Car/Control")]
public class lwCar_Control : MonoBehaviour
{
	public Transform CenterOfMass = null;
	public bool serviceMode = false;
	public float m_fTiltRange = 0.5f;

	public float ThrottleAxis { get; private set; }
	public float SteerAxis { get; private set; }

	void Awake()
	{
		if ( CenterOfMass == null )
			CenterOfMass = transform;
		ThrottleAxis = 1.0f;
	}

	void Update()
	{
		if ( serviceMode )
		{
			ThrottleAxis = 1.0f;
			SteerAxis = 0.0f;
			return;
		}

		float fSteer = Input.GetAxis( "Horizontal" );
		if ( fSteer == 0.0f && GameContext.MOBILE_VERSION )
		{
			GameContext context = GameSingleton.Instance.context;
			float fSensitivity = ( context != null ) ? context.GetSensitivity() : 0.5f;
			fSteer = Input.acceleration.x / ( m_fTiltRange * ( 1.5f - fSensitivity ) );
		}
		SteerAxis = Mathf.Clamp( fSteer, -1.0f, 1.0f );

		float fVertical = Input.GetAxis( "Vertical" );
		ThrottleAxis = ( fVertical < 0.0f ) ? fVertical : 1.0f;
	}
}
