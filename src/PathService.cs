/*
 * Precomputes subdivided points for every configured track and answers index queries against them.
 * Init, or the first AddTrack or RemoveTrack, runs GenerateSubdivisions for each TrackConfig in
 * list order, so the collision and visual lists stay aligned with tracks by index; RemoveTrack
 * removes that index from all three lists. Every track index goes through ValidateTrackIndex,
 * which wraps it. MapLocalPositionToPathPoint is the lookup shared by the wrappers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class PathPoint
{
	public Vector3 v3Position;
	
	public Vector3 v3Tangent;
	public Vector3 v3Normal;
	public Vector3 v3Left;
	
	public float fRollAngle;
	
	// X info
	public float fWidth;
	
	// Y info
	public float fWallHeight;
}

[AddComponentMenu("Crazy Cars/Path/Path Service")]
public class PathService : MonoBehaviour
{
	public List<TrackConfig> tracks = new List<TrackConfig>();
	
	public int collisionSubdivisionCount = 5;
	public int visualSubdivisionCount = 4;

	private List<PathPoint[]> pathPointCollisionArrays;
	private List<PathPoint[][]> pathPointVisualArrays;
	
	private bool m_initDone;
	
	private Transform m_root;
	
	void Start()
	{
	}
	
	public void Init()
	{
		if(m_initDone)
			return;
		
		GameObject generationRootGO = new GameObject("GenerationRoot");
		m_root = generationRootGO.transform;
		m_root.parent = transform;
		m_root.localScale = Vector3.one;
		
		pathPointCollisionArrays = new List<PathPoint[]>(tracks.Count);
		pathPointVisualArrays = new List<PathPoint[][]>(tracks.Count);
		
		foreach(TrackConfig trackConfig in tracks)
		{
			GenerateSubdivisions(trackConfig.TrackAsset);
		}
		
		m_initDone = true;
	}
	
	void OnDestroy()
	{
		if(tracks != null)
		{
			tracks.Clear();
			tracks = null;
		}
		
		if(pathPointCollisionArrays != null)
		{
			pathPointCollisionArrays.Clear();
			pathPointCollisionArrays = null;
		}
		
		if(pathPointVisualArrays != null)
		{
			pathPointVisualArrays.Clear();
			pathPointVisualArrays = null;
		}
	}
	
	private void GenerateSubdivisions(TrackData track)
	{
		PathPoint[] sourcePoints = null;
		PathPoint[] destinationPoints = null;
		PathPoint[][] subdividedPathSegments = null;
		
		m_root.localPosition = Vector3.zero;
		m_root.localRotation = Quaternion.identity;
		// Collision points come from the whole control point array with the root at the origin. L
		// control points at level 5 give (L - 3)·32 + 3 points.
		track.ExtractPathPoints(0, track.controlPointDataArray.Length, m_root, out sourcePoints);
		destinationPoints = CatmullClarkScheme.Subdivide(sourcePoints, collisionSubdivisionCount);
		TrackUtils.ComputePathPointBasis(destinationPoints);
		pathPointCollisionArrays.Add(destinationPoints);
		
		subdividedPathSegments = new PathPoint[track.segmentDataArray.Length][];
		for(int i = 0; i < track.segmentDataArray.Length; ++i)
		{
			// Each visual segment covers seven control points starting at 4i, taken relative to
			// point 4i+1. At level 4 this gives (7 - 3)·16 + 3 = 67 points.
			int nControlPointIndex = i * 4;
			
			/* Extract the points associated with this control point index into our generation root's frame */
			m_root.localPosition = track.controlPointDataArray[nControlPointIndex+1].localPosition;
			track.ExtractPathPoints(nControlPointIndex, 7, m_root, out sourcePoints);
			
			/* Subdivide and store */
			destinationPoints = CatmullClarkScheme.Subdivide(sourcePoints, visualSubdivisionCount);
			TrackUtils.ComputePathPointBasis(destinationPoints);
			
			subdividedPathSegments[i] = destinationPoints;
		}
		pathPointVisualArrays.Add(subdividedPathSegments);
	}
	
	public bool AddTrack(TrackConfig trackConfig)
	{
		if(!m_initDone)
			Init();
		
		// Rejecting duplicates keeps one entry per track in each of the three lists.
		if(tracks.Contains(trackConfig))
			return false;
		
		tracks.Add(trackConfig);
		GenerateSubdivisions(trackConfig.TrackAsset);
		return true;
	}
	
	public bool RemoveTrack(TrackConfig trackConfig)
	{
		if(!m_initDone)
			Init();
		
		int nIndex = tracks.IndexOf(trackConfig);
		if(nIndex == -1)
			return false;
		
		tracks.RemoveAt(nIndex);
		pathPointCollisionArrays.RemoveAt(nIndex);
		pathPointVisualArrays.RemoveAt(nIndex);
		return true;
	}
	
	public TrackConfig GetTrackConfig(int nTrackIndex)
	{
		return tracks[ValidateTrackIndex(nTrackIndex)];
	}
	
	public TrackData GetTrackData(int nTrackIndex)
	{
		return tracks[ValidateTrackIndex(nTrackIndex)].TrackAsset;
	}
	
	public int GetControlPointCount(int nTrackIndex)
	{
		/* TrackData's controlPointDataArray always contains 2 padded points */
		return tracks[ValidateTrackIndex(nTrackIndex)].TrackAsset.controlPointDataArray.Length - 2;
	}
	
	public IList<PathPoint> GetWrapperForLevel(int nTrackIndex, int nControlPointIndex, int nControlPointCount, int nSubdivisionLevel)
	{
		if(nSubdivisionLevel == collisionSubdivisionCount)
		{
			// Collision points start at control point index × 2^level and span (count - 1)·2^level
			// + 3 points. For example, level 5, index 2 and count 3 give start 64 and 67 points.
			int subdivFactor = (int)Mathf.Pow(2, nSubdivisionLevel);
			int startIndex = nControlPointIndex * subdivFactor;
			int pointCount = ((nControlPointCount - 1) * subdivFactor) + 3;
			return new ArrayWrapper<PathPoint>(pathPointCollisionArrays[ValidateTrackIndex(nTrackIndex)], startIndex, pointCount);
		}
		else if(nSubdivisionLevel == visualSubdivisionCount)
		{
			nTrackIndex = ValidateTrackIndex(nTrackIndex);
			// Visual data is stored per segment. The index is rounded down to its segment and
			// nControlPointCount is ignored, so the whole segment array is returned.
			int nLocalSegmentControlPointIndex = nControlPointIndex / 4;
			return pathPointVisualArrays[nTrackIndex][nLocalSegmentControlPointIndex];
		}
		else
		{
			Debug.LogError("Invalid subdivision level!");
			return null;
		}
	}
	
	public int ValidateTrackIndex(int nTrackIndex)
	{
		// Wraps in both directions: with 3 tracks, -1 becomes 2 and 4 becomes 1.
		return (int)Mathf.Repeat(nTrackIndex, this.tracks.Count);
	}
	
	public static int ComputeIndexInDirection(int nIndexBase, PathDirection direction, int nFactor)
	{
		int nIndex = 0;
		switch(direction)
		{
		case PathDirection.None:
			nIndex = nIndexBase;
			break;
		case PathDirection.Forwards:
			nIndex = nIndexBase + nFactor;
			break;
		case PathDirection.Backwards:
			nIndex = nIndexBase - nFactor;
			break;
		}
		return nIndex;
	}
	
	/// <summary>
	/// Binary search over indices 1 to Count - 2, which skips the padded ends. At each middle
	/// point, the sign of the offset projected on that point's tangent decides which half to keep.
	/// The result is the final start, always in 1..Count-3, so index + 1 is a valid neighbour. The
	/// search stops after at most 30 halvings. With Count of 4 or less the loop never runs, and it
	/// returns null with index -1.
	/// </summary>
	public static PathPoint MapLocalPositionToPathPoint(Vector3 localPosition, IList<PathPoint> pathPoints, ref int nPathIndex)
	{
		int nStart = 1;
		int nEnd = pathPoints.Count - 2;
		int nCount = 0;
		PathPoint potentialPathPoint = null;
		int nMiddle = 0;
		
		while((nEnd - nStart) > 1 && nCount < 30)
		{
			nMiddle = (nEnd + nStart) / 2;
			potentialPathPoint = pathPoints[nMiddle];
			if(Vector3.Dot(localPosition - potentialPathPoint.v3Position, potentialPathPoint.v3Tangent) < 0)
				nEnd = nMiddle;
			else
				nStart = nMiddle;
			
			++nCount;
		}
		
		if(potentialPathPoint != null)
		{
			nPathIndex = nStart;
			return pathPoints[nStart];
		}
		
		nPathIndex = -1;
		return null;
	}
}
