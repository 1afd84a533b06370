/*
 * Treats the path as a strip of varying width for UnitySteer's ISurface. A point is projected onto
 * the segment after its found path point, and its signed sideways distance along the blended left
 * vector is compared with half the blended width.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnitySteer.Helpers;

public class SurfaceWrapper : ISurface
{
	public Vector3 origin;
	public IList<PathPoint> pathPoints;

	public bool AnalyzePoint(Vector3 point, ref Vector3 onSurface, ref Vector3 normal)
	{
		return BasicShapeUtility(true, point, ref onSurface, ref normal);
	}
	
	public void MapPointToSurface(Vector3 point, ref Vector3 onSurface, ref Vector3 normal)
	{
		BasicShapeUtility(false, point, ref onSurface, ref normal);
	}
	
	private bool BasicShapeUtility(bool returnMode, Vector3 point, ref Vector3 onSurface, ref Vector3 normal)
	{
		Vector3 localPosition = point - origin;
		int nPathIndex = -1;
		PathPoint pathPoint = PathService.MapLocalPositionToPathPoint(localPosition, pathPoints, ref nPathIndex);
		if(nPathIndex == -1 || pathPoint == null)
			return false;
		
		PathPoint nextPathPoint = pathPoints[nPathIndex+1];
		Vector3 basis_tangent = nextPathPoint.v3Position - pathPoint.v3Position;
		float t = Vector3.Dot(basis_tangent, localPosition - pathPoint.v3Position) / basis_tangent.sqrMagnitude;
		
		Vector3 positionLane = Vector3.Lerp(pathPoint.v3Position, nextPathPoint.v3Position, t);
		Vector3 leftLane = Vector3.Slerp(pathPoint.v3Left, nextPathPoint.v3Left, t);
		float halfLaneWidth = 0.5f * Mathf.Lerp(pathPoint.fWidth, nextPathPoint.fWidth, t);
		
		float distance = Vector3.Dot(leftLane, localPosition - positionLane);
		
		// AnalyzePoint reports false inside the strip. Otherwise, and in MapPointToSurface
		// whenever a path point is found, the normal points back across the centreline and
		// onSurface is the edge on the point's side. For example, distance 3 with width 4 gives
		// normal -left and the edge at lane + 2·left.
		if(returnMode && Mathf.Abs(distance) < halfLaneWidth)
			return false;
		
		normal = Mathf.Sign(-distance) * leftLane;
		onSurface = origin + positionLane - normal * halfLaneWidth;
		
		return true;
	}
}
