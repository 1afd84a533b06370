/*
 * Drives a roadside police block made of an optional police car and an optional road block.
 * Activate shows either part. SetDistanceDelta is fed the block's path distance from the player or
 * AI and switches the physics as they approach: kinematic when far behind, then falling under
 * gravity onto a solid fake ground, then the fake ground turned into a trigger near the block.
 * ResetBlock restores the start poses captured in Awake so the block can be reused.
 * AdaptRotationToObstruction yaws the car to span a given width, and visible beacons pulse in
 * Update.
 */
using UnityEngine;
using UnitySteer.Helpers;

[AddComponentMenu("Crazy Cars/Traffic/Police Block")]
public class PoliceBlock : MonoBehaviour, IObstacle, ISphericalObstacle
{
    #region PoliceBlock.DistanceState enum

    public enum DistanceState
    {
        FarBehind, // Distance[from player/AI] < -12
        CloseBehind, // -12 < Distance[from player/AI] < -6
        Close, // -6 < Distance[from player/AI] < 4;
        FarAway		// Distance[from player/AI] > 4
    };

    #endregion

    #region Fields

    public bool isVisible
	{
        get;
        private set;
	}

    public DistanceState State
    {
        get;
        private set;
    }

    public float radius
	{
		get;
		private set;
	}
	
	public Vector3 center
	{
		get;
		private set;
	}
    
    public Transform policeCar = null;
    public Transform policeCenterOfMass = null;
	public Collider fakeGround = null;
	public Transform roadBlock = null;

	public HaloFX[] beacons = null;

    Vector2 m_carExtents = Vector2.zero;
    private float m_initialYAngle = 0.0f;

    /// <summary>
    /// Start local poses: index 0 is the police car, index 1 the road block.
    /// </summary>
    private Vector3[] m_initialPositions = new Vector3[2];
	private Quaternion[] m_initialRotations = new Quaternion[2];
	private float m_fSize = 0.0f;
	private float[] m_initialBeaconBrightness = null;

	public float beaconAmplitude = 0.3f;
	public float beaconFrequency = 1.0f;

    #endregion

    #region Unity implementation

    void Awake()
    {
        if (policeCar != null)
        {
            m_initialPositions[0] = policeCar.localPosition;
            m_initialRotations[0] = policeCar.localRotation;

            Vector3 v3Extents = policeCar.collider.bounds.extents;
            // x holds the car's half length (bounds z) and y its half width (bounds x). The
            // initial angle is the diagonal's angle from the length axis, and m_fSize is the full
            // diagonal. Example: extents of x 1 and z 2 give about 26.6 degrees and a size of
            // about 4.47.
            m_carExtents = new Vector2(v3Extents.z, v3Extents.x);
            m_initialYAngle = Mathf.Atan2(m_carExtents.y, m_carExtents.x);
			m_fSize = 2.0f * m_carExtents.magnitude;

            if (policeCenterOfMass != null) {
                policeCar.rigidbody.centerOfMass = policeCenterOfMass.localPosition;
            }
        }
		
		if (roadBlock != null)
		{
			m_initialPositions[1] = roadBlock.localPosition;
			m_initialRotations[1] = roadBlock.localRotation;
		}

		if (beacons != null && beacons.Length > 0)
		{
			m_initialBeaconBrightness = new float[beacons.Length];

			for (int i = beacons.Length; --i >= 0; )
			{
				m_initialBeaconBrightness[i] = beacons[i].haloColor.a;
			}
		}

        center = Vector3.zero;
        radius = 0f;
    }

	void Update ()
	{
		if (isVisible && beacons != null && beacons.Length > 0)
		{
			// Adding the instance ID offsets the phase per block, and adding i offsets it per
			// beacon, so the lights don't pulse in step.
			float fRandomizedTime = beaconFrequency * Time.time + GetInstanceID();

			for (int i = beacons.Length; --i >= 0; )
			{
				float fCurrentBrightness = m_initialBeaconBrightness[i] + beaconAmplitude * Mathf.Sin(fRandomizedTime * Mathf.PI + i);
				beacons[i].SetAlpha(fCurrentBrightness);
			}
		}
	}
    #endregion

	#region Public Functions

	public void Activate (bool bPoliceCar, bool bRoadBlock)
	{
		isVisible = bPoliceCar || bRoadBlock;

		if (policeCar != null)
		{
			policeCar.gameObject.SetActiveRecursively(bPoliceCar);
		}

		if (roadBlock != null)
		{
			roadBlock.gameObject.SetActiveRecursively(bRoadBlock);
		}
	}

	public bool AdaptRotationToObstruction (float fWantedWidth, float fSign, out float fRealWidth)
	{
		fRealWidth = 0.0f;
		
		if (policeCar == null)
			return false;
		
		// Narrower than the car's own width: the car is straightened and no width is reported.
		if (fWantedWidth < 2.0f * m_carExtents.y)
		{
			policeCar.localEulerAngles = Vector3.zero;
			return false;
		}
		
		float angle;
		
		if (fWantedWidth < m_fSize)
		{
			// Chooses the yaw at which the diagonal spans the wanted width, size times sin(angle).
			// Example: a width of 3 with a size of 4.47 gives about 42.2 degrees; minus the 26.6
			// degree diagonal angle, the car turns about 15.6 degrees away from 180 in the fSign
			// direction.
			angle = Mathf.Asin(Mathf.Clamp01(fWantedWidth / m_fSize));
			fRealWidth = fWantedWidth;
		}
		else
		{
			angle = Mathf.PI * 0.5f;
			fRealWidth = m_fSize;
		}
		
		Vector3 v3Euler = policeCar.localEulerAngles;
		v3Euler.y = 180.0f + fSign * Mathf.Rad2Deg * (angle - m_initialYAngle);
		policeCar.localEulerAngles = v3Euler;

        return true;
	}

	void EnableFakeGround (bool bEnable)
	{
		if (fakeGround)
		{
			fakeGround.isTrigger = !bEnable;
		}
	}

    private void EnableGravity(bool bEnable)
    {
        if (policeCar != null)
        {
            Rigidbody rigidbody = policeCar.rigidbody;

            rigidbody.isKinematic = !bEnable;
            rigidbody.useGravity = bEnable;
        }

        if (roadBlock != null)
        {
            roadBlock.rigidbody.isKinematic = !bEnable;
            roadBlock.rigidbody.useGravity = bEnable;
        }
    }

	#endregion

	#region IObstacle

	GameObject IObstacle.gameObject
	{
		get { return gameObject; }
	}
	#endregion

	#region ISphericalObstacle

	public void ResetBlock ()
	{
		EnableFakeGround(false);
        EnableGravity(false);
        // The block goes back to the FarBehind state with gravity off and isVisible false, so
        // SetDistanceDelta does nothing until Activate shows a part again.
        State = DistanceState.FarBehind;
		isVisible = false;

		if (policeCar != null)
		{
			Rigidbody rigidbody = policeCar.rigidbody;
            
			if (rigidbody && policeCenterOfMass != null)
			{
                rigidbody.centerOfMass = policeCenterOfMass.localPosition;
            }

			policeCar.localPosition = m_initialPositions[0];
			policeCar.localRotation = m_initialRotations[0];
		}
		
		if (roadBlock != null)
		{
			roadBlock.localPosition = m_initialPositions[1];
			roadBlock.localRotation = m_initialRotations[1];
		}
	}

	public void SetDistanceDelta (float fPathDelta)
	{
		if (!isVisible)
			return;

		// Each branch acts only on a change of state. Boundary values fall into the nearer band:
		// exactly -12 is CloseBehind, -6 is Close and 4 is FarAway.
		if (fPathDelta < -12f)
		{
            if (State != DistanceState.FarBehind)
			{
                State = DistanceState.FarBehind;
				EnableGravity(false);
			}
		}
		else if (fPathDelta < -6f)
		{
            if (State != DistanceState.CloseBehind)
			{
                State = DistanceState.CloseBehind;
				EnableFakeGround(true);
				EnableGravity(true);
			}
        }
        else if (fPathDelta < 4f)
		{
            if (State != DistanceState.Close)
			{
                State = DistanceState.Close;
				EnableFakeGround(false);
			}
		}
		else
		{
            if (State != DistanceState.FarAway)
			{
                State = DistanceState.FarAway;
				EnableFakeGround(true);
			}
		}
	}
	#endregion

	#region IObstacle

	public void UpdateObstacle (float fGlobalPathIndex, float fLaneIndex, float fRadius)
	{
		// Stored in path space, with the lane index as x and the global path index as z, not in
		// world coordinates.
		center = new Vector3(fLaneIndex, 0f, fGlobalPathIndex);
		radius = fRadius;
	}
	#endregion
}
