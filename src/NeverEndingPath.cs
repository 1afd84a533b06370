/*
 * Tracks a vehicle along an endless chain of tracks and keeps three root transforms at the starts
 * of the previous, current and next track. Init creates the roots and offsets them by each track's
 * end control point. After that, UpdateIndices receives a global control point index and
 * DoTranslateIndices turns it into a track index plus a local index; when the track changes, the
 * root leaving the window is moved and the cyclic window shifts. The same translation serves
 * GetSegmentData, the tunnel and bomb queries, and GetWrapperForLevel, which returns subdivided
 * points from PathService together with the root and offset they are expressed in. Decor objects
 * move between roots as the local index crosses split points.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnitySteer.Behaviors;

[AddComponentMenu("Crazy Cars/Path/Never Ending Path")]
public class NeverEndingPath : MonoBehaviour
{
	public PathService pathService;
	public Transform decor1;
	public Transform decor2;
	/// <summary>
	/// Local indices at which directional decor switches fire. UpdateDecor2 overwrites
	/// decor1SplitIndex and UpdateDecor1 overwrites decor2SplitIndex, each from the TrackConfig it
	/// just applied.
	/// </summary>
	public int decor1SplitIndex = 76;
	public int decor2SplitIndex = 6;
	public int startControlPointIndex = 0;
	
	/// <summary>
	/// Slot 0 is the previous root, slot 1 the current root and the last slot the next root; their
	/// local positions are the starts of those tracks in this object's frame.
	/// </summary>
	private CyclicArray<Transform> m_trackRoots;
	
	/* Used to keep track of my current position on the never ending path */
	[HideInInspector]
	public float currentPathPointIndex;
	/* Tells me where I am heading on the path */
	[HideInInspector]
	public PathDirection currentDirection;
	/* Used to remap indices into the collision path array into the visual path array */
	[HideInInspector]
	public float collision2Visual;
	/* Used to convert "index" differences to world space distances */
	[HideInInspector]
	public float meter2VisualPathIndex;
	
	[HideInInspector]
	public int endControlPointIndex = int.MaxValue;
	[HideInInspector]
	public int endTrackIndex = int.MaxValue;
	
	public int CollisionSubdivisionLevel
	{
		get {return pathService.collisionSubdivisionCount;}
	}
	public int VisualSubdivisionLevel
	{
		get {return pathService.visualSubdivisionCount;}
	}

	/// <summary>
	/// The track index is never wrapped here and can go negative or past the track count, because
	/// PathService wraps it on every lookup. The start index is the global index of the current
	/// track's first control point.
	/// </summary>
	public int currentTrackIndex {get; private set;}
	public int currentTrackStartControlPointIndex {get; private set;}
	public int currentControlPointIndex {get; private set;}
	
	public bool IsInsideTunnel
	{
		get {return GetSegmentData(currentControlPointIndex).generateTunnel;}
	}
	
	public bool NeedLights
	{
		get {return (IsInsideTunnel || GetSegmentData(currentControlPointIndex+1).generateTunnel);}
	}
	
	public float HeightTunnel
	{
		get
		{
			return 0.35f * Mathf.Min(GetSegmentData(currentControlPointIndex).maxWidth, GetSegmentData(currentControlPointIndex+1).maxWidth);
		}
	}
	
	public bool CanDropBombs
	{
		get 
		{
			bool dropBombs = true;
			for(int i = 0; i < 6 && dropBombs; ++i)
				dropBombs = !GetSegmentData(currentControlPointIndex+i).generateTunnel;
			return dropBombs;
		}
	}
	
	public WallMaterial WallType
	{
		get
		{
			return GetSegmentData(currentControlPointIndex).wallMaterial;
		}
	}
	
	private Transform m_previousTrackRoot
	{
		get {return m_trackRoots[0];}
		set {m_trackRoots[0] = value;}
	}
	private Transform m_currentTrackRoot {get {return m_trackRoots[1];}}
	private Transform m_nextTrackRoot
	{
		get {return m_trackRoots[m_trackRoots.Length-1];}
		set {m_trackRoots[m_trackRoots.Length-1] = value;}
	}
	
	public int Length
	{
		get{return m_trackRoots.Length;}
	}
	
	void Awake()
	{
		currentTrackIndex = 0;
		currentTrackStartControlPointIndex = 0;
		currentControlPointIndex = -1;
		currentPathPointIndex = 0.0f;
		currentDirection = PathDirection.None;
		
		// These match what Init computes for the default counts 5 and 4: 1/2^(5-4) = 0.5 and
		// 2^4/100 = 0.16.
		collision2Visual = 0.5f;
		meter2VisualPathIndex = 0.16f;
	}
	
	void Start()
	{
	}
	
	public void Init(PathService pathService)
	{
		this.pathService = pathService;
		if(this.pathService == null)
		{
			Destroy(this);
			return;
		}
		
		int trackCount = 3;	// Previous, Current, Next
		Transform[] trackRoots = new Transform[trackCount];
		for(int i = 0; i < trackCount; ++i)
		{
			Transform newTransform = new GameObject("Track_" + i).transform;
			
			newTransform.parent = transform;
			newTransform.localPosition = Vector3.zero;
			newTransform.localRotation = Quaternion.identity;
			
			trackRoots[i] = newTransform;
		}
		m_trackRoots = (CyclicArray<Transform>)trackRoots;
		
		TrackData data = null;
		data = this.pathService.GetTrackData(currentTrackIndex - 1);
		// Track -1 wraps to the last track. Moving the previous root back by that track's end
		// offset (control point Length-2) makes that track end where the current one starts.
		m_previousTrackRoot.localPosition -= data.controlPointDataArray[data.controlPointDataArray.Length-2].localPosition;
		
		data = this.pathService.GetTrackData(currentTrackIndex);
		m_nextTrackRoot.localPosition += data.controlPointDataArray[data.controlPointDataArray.Length-2].localPosition;

		// There are 2^(collision - visual) collision points per visual point, so this scales
		// collision indices to visual ones, e.g. 0.5 for 5 and 4.
		collision2Visual = 1.0f / Mathf.Pow(2, CollisionSubdivisionLevel - VisualSubdivisionLevel);
		meter2VisualPathIndex = Mathf.Pow(2, VisualSubdivisionLevel) / 100.0f;
	}
	
	void OnDestroy()
	{
		pathService = null;
		decor1 = null;
		decor2 = null;
		m_trackRoots = new CyclicArray<Transform>(null, 0);
	}
	
	public void UpdateIndices(int nControlPointIndex, PathDirection nDirection)
	{
		if(currentControlPointIndex == nControlPointIndex &&
			currentDirection == nDirection)
		{
			return;
		}
		currentControlPointIndex = nControlPointIndex;
		
		int nLocalIndex, nLocalTrackIndex, nLocalStartControlPointIndex;
		// The current track's window is [start, start + count - 1). Adjacent tracks share that
		// boundary index, so one track's last index is the next track's first.
		DoTranslateIndices(nControlPointIndex, currentTrackIndex,
							currentTrackStartControlPointIndex, currentTrackStartControlPointIndex + pathService.GetControlPointCount(currentTrackIndex) - 1,
							out nLocalIndex, out nLocalTrackIndex, out nLocalStartControlPointIndex);
		currentTrackStartControlPointIndex = nLocalStartControlPointIndex;
		
		// Moving forward: adding the new track's end offset to the old next root, which is the new
		// track's start, gives the start of the track after it. The root that is about to leave
		// the window is placed there before MoveNext advances the window.
		if(nLocalTrackIndex > currentTrackIndex)
		{
			TrackData data = pathService.GetTrackData(nLocalTrackIndex);
			m_previousTrackRoot.localPosition = m_nextTrackRoot.localPosition + data.controlPointDataArray[data.controlPointDataArray.Length-2].localPosition;
			m_trackRoots.MoveNext();
			GameSingleton.Instance.gameState.UpdateRenderSettings(pathService.GetTrackConfig(nLocalTrackIndex));
		}
		else if(nLocalTrackIndex < currentTrackIndex)
		{
			// The backward mirror: the start of the track before the new current one is the
			// previous root minus that track's end offset.
			TrackData data = pathService.GetTrackData(nLocalTrackIndex-1);
			m_nextTrackRoot.localPosition = m_previousTrackRoot.localPosition - data.controlPointDataArray[data.controlPointDataArray.Length-2].localPosition;
			m_trackRoots.MovePrevious();
			GameSingleton.Instance.gameState.UpdateRenderSettings(pathService.GetTrackConfig(nLocalTrackIndex));
		}
		currentTrackIndex = nLocalTrackIndex;
		
		UpdateDecorSplits(nControlPointIndex, nDirection);
	}
	
	/// <summary>
	/// With no direction, the decor layout is rebuilt from the local index alone. With a direction,
	/// a switch fires only when the local index equals a stored split index exactly.
	/// </summary>
	private void UpdateDecorSplits(int nControlPointIndex, PathDirection nDirection)
	{
		int nTrackIndex = GetTrackIndex(ref nControlPointIndex);
		TrackConfig trackConfig = pathService.GetTrackConfig(nTrackIndex);
		
		switch(nDirection)
		{
		case PathDirection.None:
			// Example with splits 6 and 76: local 3 shows this track's decor1 and the previous
			// track's decor2; local 40 shows both from this track; local 80 shows the next track's
			// decor1 and this track's decor2.
			if(nControlPointIndex < trackConfig.Decor2SplitIndex)
			{
				UpdateDecor1(trackConfig, m_currentTrackRoot);
				UpdateDecor2(pathService.GetTrackConfig(nTrackIndex-1), m_previousTrackRoot);
			}
			else if(nControlPointIndex < trackConfig.Decor1SplitIndex)
			{
				UpdateDecor1(trackConfig, m_currentTrackRoot);
				UpdateDecor2(trackConfig, m_currentTrackRoot);
			}
			else
			{
				UpdateDecor1(pathService.GetTrackConfig(nTrackIndex+1), m_nextTrackRoot);
				UpdateDecor2(trackConfig, m_currentTrackRoot);
			}
			break;
		case PathDirection.Forwards:
			if(nControlPointIndex == decor1SplitIndex)
				UpdateDecor1(pathService.GetTrackConfig(nTrackIndex+1), m_nextTrackRoot);
			else if(nControlPointIndex == decor2SplitIndex)
				UpdateDecor2(trackConfig, m_currentTrackRoot);
			break;
		case PathDirection.Backwards:
			if(nControlPointIndex == decor1SplitIndex)
				UpdateDecor1(trackConfig, m_currentTrackRoot);
			else if(nControlPointIndex == decor2SplitIndex)
				UpdateDecor2(pathService.GetTrackConfig(nTrackIndex-1), m_previousTrackRoot);
			break;
		}
	}
	
	private void UpdateDecor1(TrackConfig trackConfig, Transform trackRoot)
	{
		// When terrain info exists, renderers are not toggled and the decor is only moved.
		bool isTerrain = GameSingleton.Instance.terrainInfos != null;
		
		decor2SplitIndex = trackConfig.Decor2SplitIndex;
		if(decor1 != null && !isTerrain)
			lwUtils.SetRendererRecursively(decor1, false);
		
		decor1 = trackConfig.Decor1;
		if(decor1 != null)
		{
			decor1.position = trackRoot.position;
			if(!isTerrain)
				lwUtils.SetRendererRecursively(decor1, true);
		}
	}
	
	private void UpdateDecor2(TrackConfig trackConfig, Transform trackRoot)
	{
		bool isTerrain = GameSingleton.Instance.terrainInfos != null;
		
		decor1SplitIndex = trackConfig.Decor1SplitIndex;
		if(decor2 != null && !isTerrain)
			lwUtils.SetRendererRecursively(decor2, false);
		
		decor2 = trackConfig.Decor2;
		if(decor2 != null)
		{
			decor2.position = trackRoot.position;
			if(!isTerrain)
				lwUtils.SetRendererRecursively(decor2, true);
		}
	}
	
	public SegmentData GetSegmentData(int nControlPointIndex)
	{
		int nTrackIndex = GetTrackIndex(ref nControlPointIndex);
		TrackData data = pathService.GetTrackData(nTrackIndex);
		// There are four control points per segment, so local index 9 reads segment 2 of the
		// resolved track, which may not be the current one.
		return data.segmentDataArray[nControlPointIndex / 4];
	}
	
	public int GetSegmentDataCount()
	{
		TrackData data = pathService.GetTrackData(0);
		return data.segmentDataArray.Length;
	}
	
	public int GetTrackIndex(ref int nControlPointIndex)
	{
		int nLocalTrackIndex, nLocalStartControlPointIndex;
		DoTranslateIndices(nControlPointIndex, currentTrackIndex,
							currentTrackStartControlPointIndex, currentTrackStartControlPointIndex + pathService.GetControlPointCount(currentTrackIndex) - 1,
							out nControlPointIndex, out nLocalTrackIndex, out nLocalStartControlPointIndex);
		return nLocalTrackIndex;
	}
	
	/// <summary>
	/// Walks track by track until the index lies in [start, max). Each step moves the window by
	/// that track's count - 1. Example with 9 control points per track and window [0, 8): global 17
	/// moves to [8, 16) and then [16, 24), giving track 2, start 16, local 1. Global -3 moves to
	/// [-8, 0), giving track -1, local 5. Recursion depth grows with the number of tracks crossed.
	/// </summary>
	private void DoTranslateIndices(int i_controlPointIndex, int i_trackIndex, int i_startControlPointIndex, int i_maxControlPointIndex,
									out int o_controlPointIndex, out int o_trackIndex, out int o_startControlPointIndex)
	{
		if(i_controlPointIndex < i_startControlPointIndex)
		{
			--i_trackIndex;
			i_maxControlPointIndex = i_startControlPointIndex;
			i_startControlPointIndex -= (pathService.GetControlPointCount(i_trackIndex) - 1);
			
			DoTranslateIndices(i_controlPointIndex, i_trackIndex, i_startControlPointIndex, i_maxControlPointIndex,
								out o_controlPointIndex, out o_trackIndex, out o_startControlPointIndex);
			return;
		}
		
		if(i_controlPointIndex >= i_maxControlPointIndex)
		{
			++i_trackIndex;
			i_startControlPointIndex = i_maxControlPointIndex;
			i_maxControlPointIndex += (pathService.GetControlPointCount(i_trackIndex) - 1);

			DoTranslateIndices(i_controlPointIndex, i_trackIndex, i_startControlPointIndex, i_maxControlPointIndex,
								out o_controlPointIndex, out o_trackIndex, out o_startControlPointIndex);
			return;
		}
		
		o_controlPointIndex = i_controlPointIndex - i_startControlPointIndex;
		o_trackIndex = i_trackIndex;
		o_startControlPointIndex = i_startControlPointIndex;
	}
	
	public IList<PathPoint> GetWrapperForLevel(int nControlPointIndex, int nControlPointCount, int nSubdivisionLevel,
												out Vector3 localPosition, out Transform trackRoot)
	{
		int nGlobalControlPointIndex = nControlPointIndex;
		int nTrackIndex = GetTrackIndex(ref nControlPointIndex);
		
		// The root is chosen by comparing the global index with the current track's window, not by
		// the resolved track index.
		if(nGlobalControlPointIndex < currentTrackStartControlPointIndex)
			trackRoot = m_previousTrackRoot;
		else if(nGlobalControlPointIndex < (currentTrackStartControlPointIndex + pathService.GetControlPointCount(currentTrackIndex)) - 1)
			trackRoot = m_currentTrackRoot;
		else
			trackRoot = m_nextTrackRoot;
		
		localPosition = Vector3.zero;
		// Visual segments were subdivided with the generation root at control point 4i+1, so their
		// points are relative to it; adding that point's position back gives coordinates in the
		// track root's frame. Collision points were built from the track origin and need no
		// offset.
		if(nSubdivisionLevel == VisualSubdivisionLevel)
		{
			localPosition +=
				pathService.GetTrackData(nTrackIndex).controlPointDataArray[nControlPointIndex+1].localPosition;
		}
		
		return pathService.GetWrapperForLevel(nTrackIndex, nControlPointIndex, nControlPointCount, nSubdivisionLevel);
	}
}
