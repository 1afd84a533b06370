// Stand-in for UnitySteer's Steering base behaviour and the SteerFor... behaviours the game attaches (SteeringAI): each
// computes an OpenSteer-style force from its IVehicle; the vehicle sums the WeighedForce of its enabled behaviours.
using System.Collections.Generic;
using UnityEngine;
using UnitySteer.Helpers;

public class Steering : MonoBehaviour, ISteering, ITick
{
	[SerializeField] float _weight = 1f;
	[SerializeField] Tick _tick = new Tick(0f);
	Vector3 _force;
	IVehicle _vehicle;

	public SteeringEventHandler<IVehicle> OnArrival { get; set; }
	public bool ReportedArrival { get; protected set; }
	public Tick Tick { get { return _tick; } }
	public float Weight { get { return _weight; } set { _weight = value; } }

	public IVehicle Vehicle
	{
		get
		{
			if (_vehicle == null) _vehicle = GetComponent(typeof(IVehicle)) as IVehicle;
			return _vehicle;
		}
	}

	// Recomputed when the tick allows (every call with the default lapse of 0), otherwise the last force.
	public Vector3 Force
	{
		get
		{
			if (_tick.ShouldTick()) _force = Vehicle != null ? CalculateForce() : Vector3.zero;
			return _force;
		}
	}

	public Vector3 WeighedForce { get { return enabled ? Force * _weight : Vector3.zero; } }

	protected virtual Vector3 CalculateForce() { return Vector3.zero; }

	protected void ReportArrival()
	{
		ReportedArrival = true;
		if (OnArrival != null) OnArrival(new SteeringEvent<IVehicle>(this, "arrived", Vehicle));
	}

	// The vehicles in the vehicle's radar other than itself.
	protected List<IVehicle> Others()
	{
		List<IVehicle> others = new List<IVehicle>();
		IList<IVehicle> seen = Vehicle.Radar != null ? Vehicle.Radar.Vehicles : null;
		if (seen != null)
			foreach (IVehicle other in seen)
				if (other != null && other != Vehicle) others.Add(other);
		return others;
	}

	protected static Vector3 Perpendicular(Vector3 v, Vector3 unitBasis)
	{
		return v - Vector3.Dot(v, unitBasis) * unitBasis;
	}
}

// Seeks the point of the path a little ahead of the vehicle's own path distance.
public class SteerForPathSimplified : Steering
{
	public float predictionTime = 1.5f;
	public float minSpeedToConsider = 0.25f;
	IPathway _path;

	public IPathway Path
	{
		get { return _path; }
		set { _path = value; ReportedArrival = false; }
	}

	protected override Vector3 CalculateForce()
	{
		if (_path == null || _path.SegmentCount < 1) return Vector3.zero;
		float pathDistance = _path.MapPointToPathDistance(Vehicle.Position);
		if (!_path.IsCyclic && pathDistance >= _path.TotalPathLength && !ReportedArrival) ReportArrival();
		float speed = Mathf.Max(Vehicle.Speed, minSpeedToConsider);
		return Vehicle.GetSeekVector(_path.MapPathDistanceToPoint(pathDistance + speed * predictionTime));
	}
}

// Steers back onto the surface when the predicted position falls outside it.
public class SteerForContainment : Steering
{
	public float predictionTime = 1f;
	public ISurface Surface { get; set; }

	protected override Vector3 CalculateForce()
	{
		if (Surface == null) return Vector3.zero;
		Vector3 onSurface = Vector3.zero, normal = Vector3.zero;
		if (!Surface.AnalyzePoint(Vehicle.PredictFuturePosition(predictionTime), ref onSurface, ref normal)) return Vector3.zero;
		return Vehicle.GetSeekVector(onSurface);
	}
}

// Sidesteps the nearest spherical radar obstacle lying across the vehicle's course within estimationTime.
public class SteerForSphericalObstacleAvoidance : Steering
{
	public float estimationTime = 2f;

	protected override Vector3 CalculateForce()
	{
		IRadar radar = Vehicle.Radar;
		if (radar == null || radar.Obstacles == null) return Vector3.zero;
		Vector3 pos = Vehicle.Position, fwd = Vehicle.forward;
		float lookAhead = Vehicle.Speed * estimationTime, nearest = float.MaxValue;
		ISphericalObstacle threat = null;
		foreach (IObstacle o in radar.Obstacles)
		{
			ISphericalObstacle s = o as ISphericalObstacle;
			if (s == null) continue;
			Vector3 offset = s.center - pos;
			float along = Vector3.Dot(offset, fwd), r = s.radius + Vehicle.ScaledRadius;
			if (along < 0f || along - r > lookAhead || along >= nearest || Perpendicular(offset, fwd).sqrMagnitude > r * r) continue;
			nearest = along;
			threat = s;
		}
		if (threat == null) return Vector3.zero;
		Vector3 away = Perpendicular(pos - threat.center, fwd);
		if (away.sqrMagnitude < 1e-6f) away = Vehicle.right;
		return away.normalized * Vehicle.MaxForce;
	}
}

// Moves aside from vehicles already too close, else from the one it will pass closest to within minTimeToCollision.
public class SteerForNeighborAvoidance : Steering
{
	public float minTimeToCollision = 2f;
	public float minSeparationDistance = 0f;

	protected override Vector3 CalculateForce()
	{
		Vector3 pos = Vehicle.Position, fwd = Vehicle.forward;
		List<IVehicle> others = Others();
		foreach (IVehicle other in others)
		{
			Vector3 offset = other.Position - pos;
			if (offset.magnitude < minSeparationDistance + Vehicle.ScaledRadius + other.ScaledRadius)
				return Perpendicular(-offset, fwd);
		}
		IVehicle threat = null;
		Vector3 threatPos = Vector3.zero;
		float minTime = minTimeToCollision;
		foreach (IVehicle other in others)
		{
			float time = Vehicle.PredictNearestApproachTime(other);
			if (time < 0f || time >= minTime) continue;
			Vector3 ours, his;
			if (Vehicle.ComputeNearestApproachPositions(other, time, out ours, out his) < Vehicle.ScaledRadius + other.ScaledRadius)
			{
				minTime = time;
				threat = other;
				threatPos = his;
			}
		}
		if (threat == null) return Vector3.zero;
		float parallelness = Vector3.Dot(fwd, threat.forward), side;
		if (parallelness < -0.707f) side = Vector3.Dot(threatPos - pos, Vehicle.right);
		else if (parallelness > 0.707f) side = Vector3.Dot(threat.Position - pos, Vehicle.right);
		else if (threat.Speed <= Vehicle.Speed) side = Vector3.Dot(Vehicle.right, threat.Velocity);
		else return Vector3.zero;
		return Vehicle.right * (side > 0f ? -1f : 1f);
	}
}

// Pushes away from neighbours, each weighted by the inverse of its squared distance.
public class SteerForSeparation : Steering
{
	public float minRadius = 0f;
	public float maxRadius = 3f;
	public float angleCos = -0.707f;

	protected override Vector3 CalculateForce()
	{
		Vector3 steering = Vector3.zero;
		foreach (IVehicle other in Others())
		{
			if (!Vehicle.IsInNeighborhood(other, minRadius, maxRadius, angleCos)) continue;
			Vector3 offset = other.Position - Vehicle.Position;
			float d2 = offset.sqrMagnitude;
			if (d2 > 1e-6f) steering -= offset / d2;
		}
		return steering.normalized;
	}
}
