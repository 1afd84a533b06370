/*
 * Chase camera for the player's car. Each frame it passes the shake, boost flag and vertical speed
 * to the damping follower, then tunes field of view, follow height and distance from the car's
 * speed. CameraMode selects a row in the per-mode height and distance arrays, while -1 pins the
 * camera to the car's fixed mount point and hides the car layer. Awake strips costly effects and
 * trims clip planes on weaker platforms before the first Update. CutScenePlaying suspends all
 * speed-driven changes and the shake.
 */
using UnityEngine;

[ AddComponentMenu( "Crazy Cars/Camera/CZC Camera" ) ]

public class CZCamera : MonoBehaviour 
{
	// cameras definition	
	
	private int m_CameraMode = 0;
	public int CameraMode
	{
		get
		{
			return m_CameraMode;
		}
		set
		{
			// Any mode past the end of lowSpeedHeight becomes -1, the fixed-mount mode; with two
			// rows, value 2 gives -1. The other per-mode arrays must have at least as many rows.
			if( value >= lowSpeedHeight.Length )
			{
				m_CameraMode = -1;
			}
			else
			{
				m_CameraMode = value;        
			}
			SetPlayerCarVisible( m_bCutScenePlaying || CameraMode >= 0 );
		}
	}

	public float lowSpeedFOV = 60;
	public float highSpeedFOV = 65;
	public float boostMaxFOV = 100;
	public float FOVDamping = 5;
	
	public float[] lowSpeedDistance = new float[]{ 5, 7 };
	public float[] highSpeedDistance = new float[]{ 3.8f, 6.5f };
	
	public float[] lowSpeedHeight = new float[]{ 1.2f, 4 };
	public float[] highSpeedHeight = new float[]{ 1.0f, 3.8f };
	
	/// <summary>
	/// Shake fields: during a boost the shake starts at m_fMaxVibration and fades to zero over
	/// m_fTimeToMaxVibration seconds of continuous boosting.
	/// </summary>
	float m_fVibrationMagnitude; 
	float m_fTimeToMaxVibration = 2.0f;
	float m_fMaxVibration = 0.0125f;
	float m_fBoostTimeAccum;
	
	public float highSpeedValue = 60;
	public float minSpeed;
	
	public bool updateFOV = true;
	public bool updateDistance = true;
	public bool updateHeight = true;
	
	CamSmoothFollow camSmoothFollow;
	public FF_CarGameplay targetCar;
	MotionBlur blurPostProcess;
	float m_fPrevTargetSpeed;
	float m_fPrevAccelerationfactor;
	bool m_bCutScenePlaying;
	
	public bool CutScenePlaying
	{
		get
		{
			return m_bCutScenePlaying;
		}
		set 
		{
			m_bCutScenePlaying = value;
			// During a cut scene the car stays visible even in fixed-mount mode.
			SetPlayerCarVisible( m_bCutScenePlaying || CameraMode >= 0 );
		}
	}
	
	void Awake()
	{
		
		camSmoothFollow = GetComponent<CamSmoothFollow>();
		blurPostProcess = GetComponent<MotionBlur>();
		camera.fieldOfView = lowSpeedFOV;
		
		// On mobile, remove heavy graphics components that effect is minimun
		if( GameContext.MOBILE_VERSION || QualitySettings.GetQualityLevel() < 5 )
		{
			GlowEffect glowEffectPostProcess = GetComponent<GlowEffect>();
			if( glowEffectPostProcess != null )
			{
				Destroy( glowEffectPostProcess );
			}
			
			ContrastStretchEffect ctrPostProcess = GetComponent<ContrastStretchEffect>();
			if( ctrPostProcess != null )
			{
				Destroy( ctrPostProcess );
			}
			
			BloomAndLensFlares bloomPostProcess = GetComponent<BloomAndLensFlares>();
			if( bloomPostProcess != null )
			{
				Destroy( bloomPostProcess );
			}
		}
		
		// Motion blur is removed on every platform, not only the weaker ones.
		if( blurPostProcess != null )
		{
			Destroy( blurPostProcess );
			blurPostProcess = null;		
		}
		
		if( GameContext.IPHONE4_PLATFORM )
		{
			CamFogLayer fog = GetComponent<CamFogLayer>();
			if( fog != null ){ Destroy( fog ); }
		}
		
		// Reduce clip range on mobile platform
		if( GameContext.IPHONE_VERSION )
		{
			camera.farClipPlane *= 0.25f;
		} else if( GameContext.ANDROID_VERSION ){
			camera.nearClipPlane = 0.5f;
			camera.farClipPlane *= 0.5f;
		} 
		
	}
    
	void Update()
	{
		if( targetCar && ( targetCar.isBoosting || targetCar.m_fShiverDuration > 0.0f) )
		{
			if( m_bCutScenePlaying == false )
			{
				if( targetCar.isBoosting )
				{
					m_fBoostTimeAccum += Time.deltaTime;
					// For example, after 1 s of boosting InverseLerp(0, 2, 1) = 0.5, so the shake
					// is halfway from 0.0125 down to 0, which is 0.00625.
					m_fVibrationMagnitude = Mathf.Lerp( m_fMaxVibration, 0, Mathf.InverseLerp( 0.0f, m_fTimeToMaxVibration, Mathf.Clamp( m_fBoostTimeAccum, 0.0f, m_fTimeToMaxVibration ) ) );
				}
				else
				{
					// Lerp clamps its factor, so a shiver duration of 1 or more gives the full
					// 0.125, and smaller values scale it down linearly.
					m_fVibrationMagnitude = Mathf.Lerp( 0, m_fMaxVibration * 10, targetCar.m_fShiverDuration );
				}
			}
			else
			{
				m_fBoostTimeAccum = 0;
				m_fVibrationMagnitude = 0;
			}
		}
		else
		{
			m_fBoostTimeAccum = 0;
			m_fVibrationMagnitude = 0;
		}
		
		camSmoothFollow.m_fVibrationMagnitude = m_fVibrationMagnitude;
		
		if( targetCar != null )
		{
			// The follower only receives the boost flag in mode 0.
			camSmoothFollow.m_bIsBoosting = ( ( CameraMode == 0 ) ? targetCar.isBoosting : false );
			camSmoothFollow.m_fCarVelocityY = targetCar.rigidbody.velocity.y;
		}

		if( CameraMode == -1 )
		{
			// Fixed mode: the follower is disabled and the camera copies the car's mount pose,
			// jittered along a random direction by four times the shake.
			if( targetCar && m_bCutScenePlaying == false )
			{
				camSmoothFollow.enabled = false;
				transform.position = targetCar.FixedCamPos.position;
				transform.rotation = targetCar.FixedCamPos.rotation;
				
				if( m_fVibrationMagnitude > 0.0f )
				{
					transform.position += UnityEngine.Random.rotation * new Vector3( 0, 0, m_fVibrationMagnitude * 4 );
				}
			}
		}
		else
		{
			camSmoothFollow.enabled = true;
		}
		
		
		UpdateCamera();
	}
	
	public void SetPlayerCarVisible( bool carVisible )
	{
		// Builds the mask of layers to hide and then inverts it. The camera draws every layer
		// except the GUI ones, the bit with value 4, and the car layer when the car is hidden; &
		// 31 keeps the shift within an int.
		int culling = ( 1 << LayerMask.NameToLayer( "GUIPersp" ) ) | ( 1 << LayerMask.NameToLayer( "GUI" ) );
		culling |= 4;
		
		if( carVisible == false )
		{
			culling |= ( 1 << ( LayerMask.NameToLayer( "PlayerCarRenderer" ) & 31 ) );
		}
		
		camera.cullingMask = ~culling;
	}
	
	public void UpdateCamera()
	{
		// Speed-driven updates run only with a car, no cut scene and a non-negative mode, which
		// also keeps the array indexing below in range.
		if( targetCar && m_bCutScenePlaying == false && CameraMode >= 0 )
		{
			camSmoothFollow.enabled = true;
		
			Camera camera = this.camera;
			float velocity = targetCar.kinematicVelocityMagnitude;
			
			// negative for backward
			float velocityForward = Vector3.Dot( targetCar.transform.forward, targetCar.kinematicVelocity );
			
			// Clamped 0..1 position of the speed between minSpeed and highSpeedValue; with 0 and
			// 60, a speed of 30 gives 0.5.
			float blend = Mathf.InverseLerp( minSpeed, highSpeedValue, velocity );
			// Change in speed per second since the last frame; the speed is stored below for the
			// next frame's comparison.
			float accelerationfactor = ( velocity - m_fPrevTargetSpeed ) / Time.deltaTime;
			float accelerating = ( accelerationfactor > 0 ) ? 1 : 0;
			// Smoothing accelerating factor
			accelerating = Mathf.Lerp( m_fPrevAccelerationfactor, accelerating, Time.deltaTime );
	
			m_fPrevTargetSpeed = velocity;
			m_fPrevAccelerationfactor = accelerating;
		
			if( updateFOV )
			{
				// Driving forward with throttle, or while gaining speed, widens the FOV with
				// speed: blend 0.5 gives 60 + 5 * 0.5 = 62.5. When no branch applies, the target
				// stays at the current FOV, so it holds.
				float targetFOV = camera.fieldOfView;
				
				// FOV update when accelerating, lower FOV when brake
				if( ( velocityForward > 0 && ( targetCar.CarControl.ThrottleAxis > 0.1f || accelerationfactor > 0 ) ) )
				{
					if( GameSingleton.Instance.gameState.m_bEndOfRace )
					{
						// @NOTE, FOV is reset at end of race
						targetFOV = lowSpeedFOV;
					}
					else
					{
						targetFOV = lowSpeedFOV + ( highSpeedFOV - lowSpeedFOV ) * blend;
					}
				}
				else if( targetCar.CarControl.ThrottleAxis < 0 )
				{
					// when reverse
					if( velocityForward < 0 )
					{
						
						targetFOV = lowSpeedFOV;
								
					}               
					else if( targetCar.CarControl.ThrottleAxis < -0.5f )
					{
						// Hard braking while moving forward scales the speed widening by 1 + 0.5 *
						// throttle, so a throttle of -1 halves it.
						targetFOV = lowSpeedFOV + ( highSpeedFOV - lowSpeedFOV ) * blend * ( 1 + ( 0.5f * targetCar.CarControl.ThrottleAxis ) );
					}
				}
				
				// Ease toward the target by FOVDamping * deltaTime per frame (5 * 0.02 is 10
				// percent), then keep the result between lowSpeedFOV and boostMaxFOV.
				targetFOV = Mathf.Lerp( camera.fieldOfView, targetFOV, FOVDamping * Time.deltaTime );
				camera.fieldOfView = Mathf.Clamp( targetFOV, lowSpeedFOV, boostMaxFOV );
			}
		
			if( camSmoothFollow )
			{
				if( updateHeight )
					camSmoothFollow.height = Mathf.Lerp( lowSpeedHeight[ CameraMode ], highSpeedHeight[ CameraMode ], blend );
				
				
				// Distance shrinks by lowSpeedFOV over the current FOV. Mode 0 at blend 0.5 gives
				// Lerp(5, 3.8, 0.5) = 4.4, and at FOV 65 that becomes 4.4 * 60 / 65, about 4.06.
				if( updateDistance )
				{
					// reduce speed in wide view
					float fDistance = Mathf.Lerp( lowSpeedDistance[ CameraMode ], highSpeedDistance[ CameraMode ], blend ) * ( lowSpeedFOV / camera.fieldOfView );
					camSmoothFollow.distance = fDistance;
				}
			}
		}
	}
}
