/*
 * Adapts a PathPoint list to UnitySteer's IPathway. Points are local to origin, and every returned
 * position is moved off the centreline by rightwardOffset along -v3Left. Path distance is a fixed
 * scale of 400 spread evenly over the unpadded segments, not a measured length;
 * MapPathDistanceToPoint and MapPointToPathDistance convert between it and fractional point
 * indices. Successful lookups through PathService.MapLocalPositionToPathPoint record
 * lastReachedPathIndex.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnitySteer.Helpers;

public class PathWayWrapper : IPathway
{
	public Vector3 origin;
	public IList<PathPoint> pathPoints;
	
	public float rightwardOffset;
	public int lastReachedPathIndex;

	public bool IsCyclic {
		get { return false; }
	}
	
	public float TotalPathLength {
		get { return 400; }
	}
	
	public Vector3 FirstPoint {
		get
		{
			/* We ignore the first path point because it's padded by our path mapping algorithm */
			PathPoint firstPathPoint = pathPoints[1];
			Vector3 posOffset = firstPathPoint.v3Position - (rightwardOffset * firstPathPoint.v3Left);
			return origin + posOffset;
		}
	}
	public Vector3 LastPoint {
		get
		{
			/* We ignore the last path point because it's padded by our path mapping algorithm */
			PathPoint lastPathPoint = pathPoints[pathPoints.Count-2];
			Vector3 posOffset = lastPathPoint.v3Position - (rightwardOffset * lastPathPoint.v3Left);
			return origin + posOffset;
		}
	}
	public int SegmentCount
	{
		get {return pathPoints.Count - 2;}
	}
	
	/// <summary>
	/// Distance is measured to the offset point of the found path point, not to the segment. On a
	/// miss, the input point is returned and the tangent points from origin to it.
	/// </summary>
	public Vector3 MapPointToPath (Vector3 point, ref PathRelativePosition tStruct)
	{
		Vector3 localPosition = point - origin;
		int nPathIndex = -1;
		PathPoint pathPoint = PathService.MapLocalPositionToPathPoint(localPosition, pathPoints, ref nPathIndex);
		if(pathPoint != null)
		{
			lastReachedPathIndex = nPathIndex;
			Vector3 q = pathPoint.v3Position - rightwardOffset * pathPoint.v3Left;
			tStruct.outside = (localPosition - q).magnitude;
			tStruct.segmentIndex = nPathIndex;
			tStruct.tangent = pathPoint.v3Tangent;
			return q + origin;
		}
		tStruct.outside = localPosition.magnitude;
		tStruct.segmentIndex = -1;
		tStruct.tangent = localPosition / tStruct.outside;
		return point;
	}
	
	public Vector3 MapPathDistanceToPoint (float pathDistance) {
		if(!IsCyclic)
		{
			if(pathDistance < 0.0f)
				return FirstPoint;
			else if(pathDistance >= TotalPathLength)
				return LastPoint;
		}
		
		// Example: 12 points give SegmentCount 10, so distance 250 maps to 7.25 and blends points
		// 7 and 8 at t = 0.25. Index 1 is the first unpadded point.
		float fPathPointIndex = ((pathDistance / TotalPathLength) * SegmentCount) + 1;
		int nPathPointIndex = (int)fPathPointIndex;
		
		if(nPathPointIndex < 1 || nPathPointIndex >= pathPoints.Count-1)
		{
			Debug.LogError("MapPathDistanceToPoint : nPathPointIndex is out of bounds " + nPathPointIndex + "/" + pathPoints.Count);
			return Vector3.zero;
		}
		
		PathPoint pathPoint_first = pathPoints[nPathPointIndex];
		PathPoint pathPoint_second = pathPoints[nPathPointIndex+1];
		
		float t = fPathPointIndex - nPathPointIndex;
		return origin + Vector3.Lerp(pathPoint_first.v3Position, pathPoint_second.v3Position, t)
						- (rightwardOffset * Vector3.Slerp(pathPoint_first.v3Left, pathPoint_second.v3Left, t));
	}
	
	public float MapPointToPathDistance (Vector3 point)
	{
		Vector3 localPosition = point - origin;
		int nPathIndex = -1;
		
		PathPoint pathPoint = PathService.MapLocalPositionToPathPoint(localPosition, pathPoints, ref nPathIndex);
		if(pathPoint != null && nPathIndex != -1)
		{
			lastReachedPathIndex = nPathIndex;
			
			PathPoint nextPathPoint = pathPoints[nPathIndex+1];
			
			Vector3 v3BasisTangent = nextPathPoint.v3Position - pathPoint.v3Position;
			float fDot = Vector3.Dot(localPosition - pathPoint.v3Position, v3BasisTangent);
			// Inverse of MapPathDistanceToPoint without the lateral offset, using the projection
			// onto the segment toward the next point. For example, index 3, fraction 0.5 and 10
			// segments give 2.5 × 40 = 100.
			return ((nPathIndex-1) + (fDot / v3BasisTangent.sqrMagnitude)) * TotalPathLength / SegmentCount;
		}
		
		return 0.0f;
	}

	public bool IsInsidePath (Vector3 point) {
		PathRelativePosition pathPosition = new PathRelativePosition();
		MapPointToPath(point, ref pathPosition);
		// outside is a distance to the offset point, so this is true only when the point lies
		// exactly on it.
		return pathPosition.outside <= 0.0f;
	}

	public float HowFarOutsidePath (Vector3 point) {
		PathRelativePosition pathPosition = new PathRelativePosition();
		MapPointToPath(point, ref pathPosition);
		return pathPosition.outside;
	}	
	
	public void DrawGizmos ()
	{
		int i = 0;
		// Draws from the padded first point through the padded last one; the sphere after the loop
		// marks the last point.
		for(; i < pathPoints.Count-1; ++i)
		{
			Debug.DrawLine(origin + pathPoints[i].v3Position - rightwardOffset * pathPoints[i].v3Left,
						origin + pathPoints[i+1].v3Position - rightwardOffset * pathPoints[i+1].v3Left,
						Color.green);
			
			Gizmos.DrawWireSphere(origin + pathPoints[i].v3Position - rightwardOffset * pathPoints[i].v3Left, 0.2f);
		}
		Gizmos.DrawWireSphere(origin + pathPoints[i].v3Position - rightwardOffset * pathPoints[i].v3Left, 0.2f);
	}
	
	public PathPoint MapPointToPathPoint(Vector3 point, ref int nPathIndex)
	{
		return PathService.MapLocalPositionToPathPoint(point - origin, pathPoints, ref nPathIndex);
	}
}
