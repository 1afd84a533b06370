/*
 * The game's steered vehicle, in the manner of UnitySteer's AutonomousVehicle: each fixed step it
 * sums the weighed forces of its enabled steering behaviours (plus a one-shot push), turns them into
 * an acceleration by its mass, caps the force and the speed, then moves Position along the new
 * velocity and turns forward toward it. Position and the axes are virtual so a subclass can steer in
 * another space than the world (SteeringAI steers in traffic space: lane, height, path index).
 */
using System.Collections.Generic;
using UnityEngine;
using UnitySteer.Helpers;

public class lwSteer_AutonomousVehicle : MonoBehaviour, IVehicle
{
	[SerializeField] protected float _radius = 1.0f;
	[SerializeField] protected float _length = 0.5f;
	[SerializeField] protected Vector3 _center = Vector3.zero;
	[SerializeField] protected float _maxForce = 10.0f;
	[SerializeField] protected float _maxSpeed = 1.0f;
	[SerializeField] protected float _mass = 1.0f;
	[SerializeField] protected float _arrivalRadius = 1.0f;
	[SerializeField] protected bool _drawGizmos = false;

	protected Transform _transform = null;
	protected IRadar _radar = null;
	protected Steering[] _steerings = null;
	/// <summary>
	/// Holds only the speed's magnitude; Velocity is forward times this value, so the heading lives
	/// in the transform and the magnitude here.
	/// </summary>
	float _speed = 0.0f;

	// push added to the steering forces at the next step only (collisions)
	public Vector3 m_v3InitialForce = Vector3.zero;

	public bool CanMove { get; set; }

	public float MaxForce { get { return _maxForce; } set { _maxForce = value; } }

	public float MaxSpeed { get { return _maxSpeed; } set { _maxSpeed = Mathf.Max( 0.0f, value ); } }

	/// <summary>
	/// The setter clamps to 0..MaxSpeed, but ComputeForces writes _speed directly; the value it
	/// writes is already bounded by the MaxSpeed clamp on the new velocity.
	/// </summary>
	public float Speed { get { return _speed; } set { _speed = Mathf.Clamp( value, 0.0f, MaxSpeed ); } }

	/// <summary>
	/// The 0.001 floor keeps force / Mass in ComputeForces finite; a zero or negative mass becomes
	/// 0.001.
	/// </summary>
	public float Mass { get { return _mass; } set { _mass = Mathf.Max( 0.001f, value ); } }

	public float ArrivalRadius { get { return _arrivalRadius; } }

	public Vector3 Velocity { get { return forward * _speed; } }

	public virtual IRadar Radar
	{
		get
		{
			// Only a radar that is found is cached; while none is attached, every read repeats the
			// GetComponent lookup and returns null.
			if ( _radar == null )
				_radar = GetComponent( typeof( IRadar ) ) as IRadar;
			return _radar;
		}
	}

	public virtual Vector3 Position
	{
		get { return Tr.position; }
		set { Tr.position = value; }
	}

	public virtual Vector3 right { get { return Tr.right; } set { Tr.right = value; } }
	public virtual Vector3 up { get { return Tr.up; } set { Tr.up = value; } }
	public virtual Vector3 forward { get { return Tr.forward; } set { Tr.forward = value; } }

	Transform Tr { get { if ( _transform == null ) _transform = transform; return _transform; } }

	#region IDetectableObject
	public Vector3 Center { get { return _center; } set { _center = value; } }
	public float Radius { get { return _radius; } }
	public float Length { get { return _length; } }
	public Vector3 ScaledCenter { get { return Vector3.Scale( _center, Tr.lossyScale ); } }
	/// <summary>
	/// Uses the largest lossy scale axis: radius 1 at scale (2, 1, 3) gives 3.
	/// </summary>
	public float ScaledRadius { get { return _radius * MaxScale(); } }
	public float SquaredRadius { get { return ScaledRadius * ScaledRadius; } }
	public float ScaledLength { get { return _length * MaxScale(); } }
	public float SquaredLength { get { return ScaledLength * ScaledLength; } }

	float MaxScale()
	{
		Vector3 s = Tr.lossyScale;
		return Mathf.Max( s.x, Mathf.Max( s.y, s.z ) );
	}

	public Vector3 PredictFuturePosition( float predictionTime )
	{
		return Position + Velocity * predictionTime;
	}
	#endregion

	protected virtual void Awake()
	{
		_transform = transform;
		CanMove = true;
		_steerings = GetComponents<Steering>();
	}

	protected virtual void Start()
	{
	}

	protected virtual void FixedUpdate()
	{
		ComputeForces( Time.fixedDeltaTime );
	}

	protected virtual void OnDrawGizmos()
	{
	}

	/// <summary>
	/// One integration step of deltaTime seconds (OpenSteer's applySteeringForce).
	/// </summary>
	public void ComputeForces( float deltaTime )
	{
		// When the step is skipped, m_v3InitialForce stays untouched and is applied at the next
		// step that does move.
		if ( !CanMove || deltaTime <= 0.0f )
			return;

		Vector3 force = m_v3InitialForce;
		m_v3InitialForce = Vector3.zero;
		if ( _steerings != null )
		{
			foreach ( Steering s in _steerings )
			{
				if ( s != null )
					force += s.WeighedForce;
			}
		}
		force = Vector3.ClampMagnitude( force, MaxForce );

		// Acceleration is force over mass, added to the current velocity, then capped: Velocity
		// (0, 0, 1), force (0, 0, 4), Mass 2 and deltaTime 0.5 give (0, 0, 2), which MaxSpeed 1
		// caps to (0, 0, 1).
		Vector3 newVelocity = Vector3.ClampMagnitude( Velocity + force / Mass * deltaTime, MaxSpeed );
		_speed = newVelocity.magnitude;
		// Near zero speed, forward is left as it is, since dividing by a tiny magnitude gives no
		// usable direction; a stopped vehicle keeps its heading.
		if ( _speed > 0.0001f )
			forward = newVelocity / _speed;
		Position += newVelocity * deltaTime;
	}

	#region IVehicle queries
	public bool IsInNeighborhood( IVehicle other, float minDistance, float maxDistance, float cosMaxAngle )
	{
		if ( other == null || other == (IVehicle)this )
			return false;
		Vector3 offset = other.Position - Position;
		float fDist = offset.magnitude;
		// Anything closer than minDistance counts, whatever its angle.
		if ( fDist < minDistance )
			return true;
		if ( fDist > maxDistance )
			return false;
		// Compares the cosine between forward and the unit offset to cosMaxAngle: with cosMaxAngle
		// 0, only vehicles ahead of the side plane, within 90 degrees, count.
		return Vector3.Dot( forward, offset / fDist ) > cosMaxAngle;
	}

	public Vector3 GetSeekVector( Vector3 target, bool considerVelocity )
	{
		Vector3 force = target - Position;
		if ( considerVelocity )
			force -= Velocity;
		return force;
	}

	public Vector3 GetSeekVector( Vector3 target )
	{
		return GetSeekVector( target, false );
	}

	public Vector3 GetTargetSpeedVector( float targetSpeed )
	{
		float fMaxAdjust = MaxForce;
		// The speed gap is clamped to plus or minus MaxForce and pointed along forward: target 5,
		// speed 2 and MaxForce 2 give forward times 2.
		float fAdjust = Mathf.Clamp( targetSpeed - Speed, -fMaxAdjust, fMaxAdjust );
		return forward * fAdjust;
	}

	public float PredictNearestApproachTime( IVehicle other )
	{
		Vector3 relVelocity = other.Velocity - Velocity;
		float fRelSpeed = relVelocity.magnitude;
		// Equal velocities keep the gap constant, so every time is equally near, and 0 is
		// returned.
		if ( fRelSpeed == 0.0f )
			return 0.0f;
		Vector3 relTangent = relVelocity / fRelSpeed;
		Vector3 relPosition = Position - other.Position;
		// Projects our offset from the other vehicle onto the relative direction, divided by the
		// relative speed; a negative time means the closest approach is already past.
		return Vector3.Dot( relTangent, relPosition ) / fRelSpeed;
	}

	public float ComputeNearestApproachPositions( IVehicle other, float time, out Vector3 ourPosition, out Vector3 hisPosition )
	{
		return ComputeNearestApproachPositions( other, time, out ourPosition, out hisPosition, Speed, forward );
	}

	public float ComputeNearestApproachPositions( IVehicle other, float time, out Vector3 ourPosition, out Vector3 hisPosition,
		float ourSpeed, Vector3 ourForward )
	{
		// Our path uses the passed speed and heading, so a caller can test a speed or heading
		// other than the current ones.
		ourPosition = Position + ourForward * ourSpeed * time;
		hisPosition = other.Position + other.Velocity * time;
		return Vector3.Distance( ourPosition, hisPosition );
	}
	#endregion
}
