/*
 * Presents the player's car to the traffic steering code as a vehicle in road space, where x is
 * the lateral offset in lanes and z is the index of the current path point. FixedUpdate recomputes
 * that position and a road speed from the shared game singleton. The steering interface members
 * answer from these values, and most return zeros or fixed axes. Start must run before
 * FixedUpdate, because it caches the singleton reference.
 */
using UnityEngine;
using UnitySteer.Helpers;
using UnitySteer.Behaviors;

/// <summary>
/// Exposes the player's vehicle to the steering system, with its position expressed in road space.
/// </summary>
[AddComponentMenu("Crazy Cars/Car/Vehicle Adapter")]
public class VehicleAdapter : MonoBehaviour, IDetectableObject, IVehicle {
	[SerializeField] float m_radius = 0.2f;
	[SerializeField] float m_length = 0.5f;
	private Vector3 m_v3TrafficPosition = Vector3.zero;
	
	private float m_fLastTrafficZPosition = -1;
	private float m_fRoadSpeed;
	
	//these are used internally for convenience
	private GameSingleton m_singleton;
	
	#region Monobehaviour
	private void Start()
	{
		m_singleton = GameSingleton.Instance;
	}
	
	private void FixedUpdate()
	{
		//need to update the player coordinates in the road space
		//need to update the traffic coordinates in the road space
		if(m_singleton.dynamicRoad != null)
		{
			//get the projection of the vehicle onto the road
			PathPoint pathPoint = m_singleton.dynamicRoad.PlayerPathPoint;
			// Offset of the car from the path point the road reports for the player.
			Vector3 v3Delta = transform.position - pathPoint.v3Position;
			
			//project destination onto the road
			float fTangentScalar = Vector3.Dot(v3Delta,pathPoint.v3Tangent);
			float fHorizontalSign = -Mathf.Sign(Vector3.Dot(v3Delta, pathPoint.v3Left));
			// Pythagoras removes the along-road part to leave the perpendicular distance: an
			// offset of length 5 with 4 along the tangent leaves 3. The value is negated when the
			// car is on the left side, then expressed in lane widths.
			float fHorizontalScalar = (fHorizontalSign) * Mathf.Sqrt(v3Delta.sqrMagnitude - (fTangentScalar*fTangentScalar)) / GameContext.LANE_WIDTH;
			
			// Road-space z is the path adapter's current point index, not the projected distance
			// along the tangent.
			float fTrafficZPosition = m_singleton.pathAdapter.currentPathPointIndex;
			
			//calculate the current speed
			m_fLastTrafficZPosition = m_v3TrafficPosition.z;
			m_v3TrafficPosition.x = fHorizontalScalar;
			m_v3TrafficPosition.z = fTrafficZPosition;
			
			// Speed in path points per second; going from index 120 to 121 over a 0.02 s fixed
			// step gives 50.
			m_fRoadSpeed = (fTrafficZPosition - m_fLastTrafficZPosition) / Time.deltaTime;
		}
	}
	#endregion
	
	#region IDetectableObject members
	public bool IsInNeighborhood (IVehicle other, float minDistance, float maxDistance, float cosMaxAngle)
	{
        // Always false, so neighbourhood queries never report this vehicle.
        return false;
    }
	#endregion
	
	#region IVehicle interface
	public Vector3 GetSeekVector(Vector3 target, bool considerVelocity) {
        // Seek vectors are measured in road space, from the road-space position.
        return target - Position;
    }
	
	public Vector3 GetSeekVector( Vector3 target ) {
		return GetSeekVector(target, true);
	}
	
	public Vector3 GetTargetSpeedVector( float targetSpeed ) {
		return Vector3.zero;
	}

    public float PredictNearestApproachTime( IVehicle other ) {
		return 0;
    }

    /// <summary>
    /// No prediction is made: both positions are the current ones and the returned time is always
    /// 0.
    /// </summary>
    public float ComputeNearestApproachPositions( IVehicle other, float time, out Vector3 ourPosition, out Vector3 hisPosition ) {
		ourPosition = Position;
		hisPosition = other.Position;
		
		return 0;
	}
    
    public float ComputeNearestApproachPositions( IVehicle other, float time, out Vector3 ourPosition, out Vector3 hisPosition, float ourSpeed, Vector3 ourForward )
    {
    	ourPosition = Position;
		hisPosition = other.Position;
		
		return 0;
	}

    public bool CanMove { get { return true; } }
    
    public float MaxForce { get { return 0; } }
    
    /// <summary>
    /// Holds whatever Speed last computed, so it changes only when Speed is read.
    /// </summary>
    public float MaxSpeed { get { return m_speed; } }
    
    public float RoadSpeed { get { return m_fRoadSpeed; } }
    
    public IRadar Radar { get { return null; } }
    
    public float ArrivalRadius { get { return 0; } }
    
    private float m_lastPathIndex;
    private float m_lastTime;
    private float m_speed;
    public float Speed { 
	    get { 
	    	NeverEndingPath path = GameSingleton.Instance.pathAdapter;
			// Speed is recomputed once time has moved since the last read, over the time elapsed;
			// otherwise the previous value is returned. A jump from index 40 to 42 over 0.02 s
			// gives 100, and a car that stayed on its index gives 0.
			if(Time.time != m_lastTime)
			{
				m_speed = (path.currentPathPointIndex - m_lastPathIndex)/(Time.time - m_lastTime);
				m_lastPathIndex = path.currentPathPointIndex;
				m_lastTime = Time.time;
			}
			
			return m_speed;
		} 
	}

    public Vector3 Velocity { get { return m_speed * Vector3.forward; } }
    /// <summary>
    /// The axes are fixed because road space is straight: x runs across the road, y up and z along
    /// it.
    /// </summary>
    public Vector3 right { get { return Vector3.right; } }
    public Vector3 up { get { return Vector3.up; } }
    public Vector3 forward { get { return Vector3.forward; } }
    
    public Vector3 PredictFuturePosition( float predictionTime ) {
		return Position;
	}

	public Vector3 Position {
		get { return m_v3TrafficPosition; }
		// Writes are ignored; the position comes only from FixedUpdate.
		set { }
	}

	public Vector3 Center {
		get { return Vector3.zero; }
		set {}
	}

    public float Radius { get { return m_radius; } }
    public float Length { get { return m_length; } }

    public Vector3 ScaledCenter { get { return Vector3.zero; } }
    public float ScaledRadius { get { return m_radius; } }
    public float SquaredRadius { get { return ScaledRadius * ScaledRadius; } }
    public float ScaledLength { get { return m_length; } }
    public float SquaredLength { get { return ScaledLength * ScaledLength; } }
    
    GameObject IVehicle.gameObject {
		get { return gameObject; }
	}
	#endregion
}
