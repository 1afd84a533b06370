/*
 * An asset that stores a track's control points, segment data and required obstacles;
 * ExtractPathPoints turns a run of control points into path points.
 */
using UnityEngine;
using System;

[System.Serializable]
public class TrackData : ScriptableObject
{
	public ControlPointData [] controlPointDataArray;

	public SegmentData [] segmentDataArray;

	public Obstacle [] requiredObstacles;

	public void ExtractPathPoints(int nControlPointIndex, int nControlPointCount, Transform root, out PathPoint [] pathPoints)
	{
		// Reads from nControlPointIndex onward, so index plus count must stay within the array.
		// Positions become local to root, and the basis vectors are left unset.
		pathPoints = new PathPoint[nControlPointCount];
		for (int nIdx = 0; nIdx < nControlPointCount; nIdx++)
		{
			ControlPointData data = controlPointDataArray[nIdx + nControlPointIndex];
			PathPoint pathPoint = new PathPoint();
			
			pathPoint.v3Position = root.InverseTransformPoint(data.position);
			
			Vector3 v3RotationEuler = data.rotation.eulerAngles;
			// Maps the Euler z angle from 0..360 to -180..180, so 350 becomes -10.
			if (v3RotationEuler.z > 180.0f)
			{
				v3RotationEuler.z -= 360.0f;
			}
			pathPoint.fRollAngle = v3RotationEuler.z;
			
			pathPoint.fWidth = data.width;
			
			pathPoint.fWallHeight = data.wallHeight;
			
			pathPoints[nIdx] = pathPoint;
		}
	}
}
