/*
 * Models a straight, non-cyclic path that starts at firstPoint and runs along world +Z, one unit
 * per segment. Every mapping keeps only the Z offset from firstPoint, clamped to the path length,
 * so a point's X and Y offsets only show up as its distance outside the path.
 */
using UnityEngine;

using UnitySteer.Helpers;

/// <summary>
/// Linear path for Traffic.
/// </summary>
public class TrafficPathway : IPathway
{
	public Vector3 firstPoint = Vector3.zero;
	public TrafficPathway()
	{
	}

	#region IPathway Members
	public bool IsCyclic { get { return false; } }
	/// <summary>
	/// Length equals SegmentCount, so 10 segments end 10 units forward of firstPoint.
	/// </summary>
	public float TotalPathLength{ get { return SegmentCount; } }
	public Vector3 FirstPoint{ get { return firstPoint; } }
	public Vector3 LastPoint{ get { return firstPoint + TotalPathLength * Vector3.forward; } }
	public int SegmentCount{ get; set; }

	public Vector3 MapPointToPath(Vector3 point, ref PathRelativePosition tStruct)
	{
		// Map the point to a vector along that line
		float distance = Mathf.Clamp((point - FirstPoint).z, 0, TotalPathLength);
		Vector3 fractPoint = distance * Vector3.forward + FirstPoint;

		tStruct.outside = (fractPoint - point).magnitude;
		// Segment index is the clamped distance rounded to the nearest unit, e.g. 2.6 gives 3.
		tStruct.segmentIndex = Mathf.RoundToInt(distance);
		tStruct.tangent = Vector3.forward;

		return fractPoint;
	}

	public Vector3 MapPathDistanceToPoint(float pathDistance)
	{
		float distance = Mathf.Clamp(pathDistance, 0, TotalPathLength);
		Vector3 fractPoint = distance * Vector3.forward + FirstPoint;
		return fractPoint;
	}

	public float MapPointToPathDistance(Vector3 point)
	{
		float distance = Mathf.Clamp((point - FirstPoint).z, 0, TotalPathLength);
		return distance;
	}

	public bool IsInsidePath(Vector3 point)
	{
		PathRelativePosition tStruct = new PathRelativePosition();
		MapPointToPath(point, ref tStruct);
		return tStruct.outside <= 0;
	}

	public float HowFarOutsidePath(Vector3 point)
	{
		PathRelativePosition tStruct = new PathRelativePosition();
		MapPointToPath(point, ref tStruct);
		return tStruct.outside;
	}

	public void DrawGizmos()
	{
	}
	#endregion
}
