// Stand-in for the UnitySteer library's helper types that src/UnitySteer does not carry: Tick, SteeringEvent<T>, IPathway,
// the Behaviors / VehicleComponents namespaces the game imports, and the old Radar class named by IRadarReceiver.
using UnityEngine;

namespace UnitySteer.Helpers
{
	// Throttle: ShouldTick() is true at most once per TickLapse seconds of game time.
	[System.Serializable]
	public class Tick
	{
		public float TickLapse = 0.1f;
		public float NextTick { get; private set; }

		public Tick() { }
		public Tick(float tickLapse) { TickLapse = tickLapse; }

		public bool ShouldTick()
		{
			if (Time.time < NextTick) return false;
			NextTick = Time.time + TickLapse;
			return true;
		}
	}

	public class SteeringEvent<T>
	{
		public ISteering Sender;
		public string Action;
		public T Parameter;

		public SteeringEvent(ISteering sender, string action, T parameter)
		{
			Sender = sender;
			Action = action;
			Parameter = parameter;
		}
	}

	public interface IPathway
	{
		bool IsCyclic { get; }
		float TotalPathLength { get; }
		Vector3 FirstPoint { get; }
		Vector3 LastPoint { get; }
		int SegmentCount { get; }
		Vector3 MapPointToPath(Vector3 point, ref PathRelativePosition tStruct);
		Vector3 MapPathDistanceToPoint(float pathDistance);
		float MapPointToPathDistance(Vector3 point);
		bool IsInsidePath(Vector3 point);
		float HowFarOutsidePath(Vector3 point);
		void DrawGizmos();
	}
}

namespace UnitySteer.Behaviors { }

namespace UnitySteer.VehicleComponents { }

// The old UnitySteer radar component; only IRadarReceiver (src/Messages.cs) names it.
public class Radar : MonoBehaviour { }
