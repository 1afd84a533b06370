/*
 * Presents a bonus truck to the steering library as a spherical obstacle and vehicle, so avoidance
 * code can query it like any other agent. Its position follows the assigned truck plus a fixed
 * offset, its speed comes from the truck, and its heading is fixed to world forward. The radius is
 * scaled by the largest world scale axis of the truck's visual. That scale is cached, so the
 * radius stays usable while the visual is absent. Most prediction and neighbourhood queries return
 * constants.
 */
using UnityEngine;
using UnitySteer.Helpers;

public class BonusTruckSphericalObstacle : MonoBehaviour, IDetectableObject, IVehicle
{
	/// <summary>
	/// Must be assigned before any position, speed or radius query, since those properties read it
	/// directly.
	/// </summary>
	public BonusTruck		bonusTruck = null;
	public Vector3			offset = Vector3.zero;
	
	public float			m_lastKnownRadius = 0.5f;
	/// <summary>
	/// Refreshed by ScaledCenter and ScaledRadius whenever the truck has a visual; otherwise the
	/// last value read is reused.
	/// </summary>
	Vector3					m_lastKnownScale = Vector3.one;

	#region Misc

	void OnDestroy ()
	{
		bonusTruck = null;
	}
	#endregion

	#region IDetectableObject
	public bool IsInNeighborhood (IVehicle other, float minDistance, float maxDistance, float cosMaxAngle)
	{
		return false;
	}
	
	/// <summary>
	/// considerVelocity is ignored: the result is just the offset from this obstacle's position to
	/// the target.
	/// </summary>
	public Vector3 GetSeekVector (Vector3 target, bool considerVelocity)
	{
		return target - Position;
	}
	
	public Vector3 GetSeekVector (Vector3 target)
	{
		return GetSeekVector(target, true);
	}

	public Vector3 GetTargetSpeedVector (float targetSpeed)
	{
		return Vector3.zero;
	}

	public float PredictNearestApproachTime (IVehicle other)
	{
		return 0;
	}
	
	public float ComputeNearestApproachPositions (IVehicle other, float time, out Vector3 ourPosition, out Vector3 hisPosition)
	{
		ourPosition = Position;
		hisPosition = other.Position;
		return 0.0f;
	}
	
	public float ComputeNearestApproachPositions (IVehicle other, float time, out Vector3 ourPosition, out Vector3 hisPosition, float ourSpeed, Vector3 ourForward)
	{
		ourPosition = Position;
		hisPosition = other.Position;

		return 0.0f;
	}
	#endregion
   
	#region IAutoVehicle

	GameObject IVehicle.gameObject { get { return gameObject; } }

	public bool CanMove
	{
		get { return true; }
	}

	public float MaxForce
	{
		get { return 0.0f; }
	}
	
	public float MaxSpeed
	{
		get { return bonusTruck.speed; }
	}
	
	public IRadar Radar
	{
		get {	return null; }
	}
	
	public float ArrivalRadius
	{
		get { return 0; }
	}
	
	public float Speed
	{
		get
		{
			return bonusTruck.speed;
		}
	}
	
	public Vector3 Velocity
	{
		get	{ return forward * bonusTruck.speed;	}
	}
	
	public Vector3 right
	{
		get { return Vector3.right;	}
	}
	
	public Vector3 up
	{
		get { return Vector3.up;	}
	}
	
	public Vector3 forward
	{
		get { return Vector3.forward;	}
	}

	/// <summary>
	/// Straight-line extrapolation along world forward; for example, speed 10 and time 0.5 give
	/// Position plus (0, 0, 5).
	/// </summary>
	public Vector3 PredictFuturePosition (float predictionTime)
	{
		return Position + Velocity * predictionTime;
	}   
	#endregion
 
	#region IObstacle
	public Vector3 Position
	{
		get { return bonusTruck.Position + offset; }
	}	

	public Vector3 Center
	{
		get
		{
			return Vector3.zero;
		}
		
		set
		{
		}
	}
	
	public float Radius
	{
		get { return m_lastKnownRadius;	}
	}
	
	public float Length
	{
		get
		{
			return 0.0f;
		}
	}

	public Vector3 ScaledCenter
	{
		get
		{
			if (bonusTruck.instance != null && bonusTruck.instance.visual != null)
			{
				m_lastKnownScale = bonusTruck.instance.visual.transform.lossyScale;
			}

			return Vector3.Scale(Center, m_lastKnownScale);
		}
	}
	
	public float ScaledRadius
	{
		get
		{
			if (bonusTruck.instance != null && bonusTruck.instance.visual != null)
			{
				m_lastKnownScale = bonusTruck.instance.visual.transform.lossyScale;
			}
			
			// Example: a radius of 0.5 with a visual scale of (2, 1, 3) gives 1.5, so
			// SquaredRadius returns 2.25.
			return Radius * Mathf.Max(m_lastKnownScale.x, m_lastKnownScale.y, m_lastKnownScale.z);
		}
	}
	
	public float SquaredRadius
	{
		get
		{
			float fRadius = ScaledRadius;
			return fRadius * fRadius;
		}
	}

	public float ScaledLength
	{
		get
		{
			return 0;
		}
	}
	
	public float SquaredLength
	{
		get
		{
			return 0;
		}
	}
	#endregion
	
	//#################################################################################
}
