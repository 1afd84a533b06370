/*
 * The player's driving input: throttle and steering. Steering comes from the "Horizontal" axis or
 * the arrow keys, else from the tilt of the device scaled by the sensitivity option. Throttle comes
 * from the "Vertical" axis or the up / down keys (down brakes); the touch HUD has no pedal, so on
 * mobile the car accelerates by itself unless the player brakes. In service mode (end of race)
 * the car is driven straight on with no player input. CenterOfMass is the point the cameras aim at.
 */
using UnityEngine;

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
	}

	void Update()
	{
		if ( serviceMode )
		{
			ThrottleAxis = 1.0f;
			SteerAxis = 0.0f;
			return;
		}

		float fSteer = Input.GetAxis( "Horizontal" ) + Key( KeyCode.RightArrow ) - Key( KeyCode.LeftArrow );
		if ( fSteer == 0.0f && GameContext.MOBILE_VERSION )
		{
			GameContext context = GameSingleton.Instance.context;
			float fSensitivity = ( context != null ) ? context.GetSensitivity() : 0.5f;
			fSteer = Input.acceleration.x / ( m_fTiltRange * ( 1.5f - fSensitivity ) );
		}
		SteerAxis = Mathf.Clamp( fSteer, -1.0f, 1.0f );

		float fThrottle = Input.GetAxis( "Vertical" ) + Key( KeyCode.UpArrow ) - Key( KeyCode.DownArrow );
		if ( fThrottle == 0.0f && GameContext.MOBILE_VERSION )
			fThrottle = 1.0f;
		ThrottleAxis = Mathf.Clamp( fThrottle, -1.0f, 1.0f );
	}

	static float Key( KeyCode key )
	{
		return Input.GetKey( key ) ? 1.0f : 0.0f;
	}
}
