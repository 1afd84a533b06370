/*
 * Keeps a sliding window of road segment meshes and roadside prop sets around the car on an
 * endless path, and rebuilds whichever segment drops out of view at the opposite end. Init creates
 * the segment objects, each with a RoadTrigger child. It builds them from control points around
 * the path's start, then fills the props window. When the car enters a trigger going forward,
 * GoForward rebuilds the oldest segment ahead and advances both cyclic arrays; leaving a trigger
 * backward does the mirror step. Every position is measured from m_nCurrentControlPointIndex, in
 * steps of four control points per segment.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

[AddComponentMenu("Crazy Cars/Road/Dynamic Visual")]
public class DynamicVisual : MonoBehaviour
{
	/// <summary>
	/// Passed as the height to both the tunnel and the tunnel occluder geometry of each segment.
	/// </summary>
	public const float TunnelHeight = 5.0f;
	
	/// <summary>
	/// Points fetched per segment: a segment advances four control points, and this count spans
	/// those four steps plus the end point.
	/// </summary>
	private const int ControlPointPerSegmentCount = 5;
	
	/// <summary>
	/// Segments kept ahead of and behind the current one; Init raises forwardCount to at least 2 (1
	/// on IPHONE4_PLATFORM) and backwardCount to at least 1.
	/// </summary>
	[Serializable]
	public class Visibility
	{
		public int forwardCount = 5;
		public int backwardCount = 2;
		public int TotalCount
		{
			get { return forwardCount + backwardCount; }
		}
	}
	
	public Visibility segmentVisibility = new Visibility();
	
	/// <summary>
	/// Cyclic window of segments: index 0 is the furthest behind, index backwardCount is the one
	/// the car is on, and the last index is the furthest ahead. Slots stay null when
	/// GameContext.NO_SEGMENT is set.
	/// </summary>
	private CyclicArray<RoadSegment> m_visibleSegments;
	private RoadSegment m_firstRoadSegment
	{
		get { return m_visibleSegments[0]; }
		set { m_visibleSegments[0] = value; }
	}
	private RoadSegment m_currentRoadSegment
	{
		get { return m_visibleSegments[segmentVisibility.backwardCount]; }
	}
	private RoadSegment m_lastRoadSegment
	{
		get { return m_visibleSegments[m_visibleSegments.Length - 1]; }
		set { m_visibleSegments[m_visibleSegments.Length - 1] = value; }
	}
	
	/// <summary>
	/// Control point where the current segment starts; every other index is derived from it in
	/// steps of four.
	/// </summary>
	private int m_nCurrentControlPointIndex;

	/// <summary>
	/// Prop sets cover visiblePropsSegmentCount segments starting one behind the current segment,
	/// so index 1 matches the current segment.
	/// </summary>
	private CyclicArray<RoadBorderProps> m_visibleBorderProps;
	
	private RoadBorderProps m_firstBorderProps
	{
		get { return m_visibleBorderProps[0]; }
		set { m_visibleBorderProps[0] = value; }
	}
	private RoadBorderProps m_currentBorderProps
	{
		get { return m_visibleBorderProps[1]; }
	}
	private RoadBorderProps m_lastBorderProps
	{
		get { return m_visibleBorderProps[m_visibleBorderProps.Length - 1]; }
		set { m_visibleBorderProps[m_visibleBorderProps.Length - 1] = value; }
	}

	public int visiblePropsSegmentCount = 3;
	public int propsCountPerSegment = 30;
	public float slideHeight = 1.0f;
	public int stripWidthCount = 6;
	public float textureRepeatU = 3.0f;
	public int textureRepeatV = 100;
	
	private TreeRoadData m_treeRoadData;
	/// <summary>
	/// Tree mode, the default on the mobile build, skips road, wall and tunnel meshes and places
	/// props from TreeRoadData instead.
	/// </summary>
	private bool m_bUseTreeDataWithoutSegment = GameContext.MOBILE_VERSION;
	
	/// <summary>
	/// Outlines the current segment's bounds, cyan while its renderer is visible and magenta
	/// otherwise.
	/// </summary>
	private void OnDrawGizmos()
	{
		if ( m_visibleSegments.Array != null && m_visibleSegments.Length > 1 &&
				m_currentRoadSegment != null )
		{
			if ( m_currentRoadSegment.renderer.isVisible )
			{
				Gizmos.color = Color.cyan;
			}
			else
			{
				Gizmos.color = Color.magenta;
			}
			Gizmos.DrawWireCube( m_currentRoadSegment.renderer.bounds.center,
					2.0f * m_currentRoadSegment.renderer.bounds.extents );
		}
	}

	public void Init()
	{
		if(m_bUseTreeDataWithoutSegment)
		{
			// Tree mode needs the scene's TreeRoadConfig; without one, m_treeRoadData stays null
			// and segments get no tree data.
			TreeRoadConfig treeRoadConfig = (TreeRoadConfig)GameObject.FindObjectOfType(typeof(TreeRoadConfig));
			if(treeRoadConfig != null)
			{
				m_treeRoadData = treeRoadConfig.m_treeRoadData;
			}
		}
		else
		{
			// Outside tree mode, the whole dynamic road is skipped when terrain infos exist.
			if(GameSingleton.Instance.terrainInfos != null)
				return;
		}
		
		NeverEndingPath neverEndingPath = GameSingleton.Instance.pathAdapter;
		// Without a path adapter the component removes itself and builds nothing.
		if ( !neverEndingPath )
		{
			Destroy(this);
			return;
		}

		GameObject go = new GameObject("Visuals");
		go.transform.parent = transform;
		Transform roadParent = go.transform;

		// The clamps guarantee a current segment and at least one segment behind it.
		segmentVisibility.backwardCount = Mathf.Max(1, segmentVisibility.backwardCount);
		segmentVisibility.forwardCount = Mathf.Max(GameContext.IPHONE4_PLATFORM ? 1 : 2, segmentVisibility.forwardCount);
		int visibleSegmentCount = segmentVisibility.TotalCount;
		m_visibleSegments = (CyclicArray<RoadSegment>)new RoadSegment[visibleSegmentCount];
		
		int layerRoad = LayerMask.NameToLayer( "Road" );
		for ( int i = 0; i < visibleSegmentCount; ++i )
		{
			GameObject roadSegmentObject = new GameObject( "RoadSegment_" + i );
			roadSegmentObject.transform.parent = roadParent;
			roadSegmentObject.layer = layerRoad;
			RoadSegment roadSegment = GameContext.NO_SEGMENT?null:roadSegmentObject.AddComponent<RoadSegment>();

			if (roadSegment != null)
			{
				roadSegment.CreateBorderObject();
				if(!m_bUseTreeDataWithoutSegment)
				{
					roadSegment.CreateTunnelObject();
					roadSegment.CreateTunnelOccObject();
				}

				GameObject triggerGo = new GameObject( "Trigger" );
				triggerGo.transform.parent = roadSegment.transform;

				RoadTrigger trigger = triggerGo.AddComponent<RoadTrigger>();
				trigger.TriggerEnterEvent += TriggerEntered;
				trigger.TriggerExitEvent += TriggerExited;
			}
			
			m_visibleSegments[i] = roadSegment;
		}
		
		// Rounds the start control point down to a segment boundary, e.g. 13 / 4 * 4 = 12.
		m_nCurrentControlPointIndex = neverEndingPath.startControlPointIndex / 4 * 4;

		int cpIndex;
		int segmentIndex = 0;
		// With backwardCount 2 and forwardCount 5, slots 0 and 1 are built 8 and 4 control points
		// behind, and slots 2 to 6 are built at 0, 4, 8, 12 and 16 ahead.
		for (; segmentIndex < segmentVisibility.backwardCount; ++segmentIndex)
		{
			cpIndex = ComputeControlPointIndex( PathDirection.Backwards,
					segmentVisibility.backwardCount - segmentIndex);
			ComputeRoadSegmentVisual( m_visibleSegments[segmentIndex], cpIndex );
		}
		for (; segmentIndex < visibleSegmentCount; ++segmentIndex)
		{
			cpIndex = ComputeControlPointIndex( PathDirection.Forwards,
					segmentIndex - segmentVisibility.backwardCount );
			ComputeRoadSegmentVisual( m_visibleSegments[segmentIndex], cpIndex );
		}
		
		// At least 3 props segments but no more than forwardCount + 1. This keeps the segment
		// index below in range: the last props slot maps to backwardCount + forwardCount - 1, the
		// last segment slot.
		visiblePropsSegmentCount = Mathf.Min( Mathf.Max(3, visiblePropsSegmentCount) , segmentVisibility.forwardCount + 1);
		
		RoadBorderProps[] borderPropsArray = new RoadBorderProps[visiblePropsSegmentCount];
		m_visibleBorderProps = new CyclicArray<RoadBorderProps>(borderPropsArray, 0);
		
		for ( int i = 0; i < visiblePropsSegmentCount; ++i )
		{
			GameObject roadBorderPropsObject = new GameObject( "BorderProps_" + i );
			RoadBorderProps roadBorderProps = roadBorderPropsObject.AddComponent<RoadBorderProps>();
			if(m_bUseTreeDataWithoutSegment)
			{
				roadBorderProps.CreatePropsObjects(m_treeRoadData);
			}
			else
			{
				roadBorderProps.CreatePropsObjects(propsCountPerSegment);
			}
			// Props slot i follows segment i + backwardCount - 1, starting one behind the current
			// segment; a null segment leaves the slot unset.
			RoadSegment currentSegment = m_visibleSegments[i + segmentVisibility.backwardCount - 1];
			if(currentSegment != null)
			{
				if(m_bUseTreeDataWithoutSegment)
				{
					roadBorderProps.UpdatePropsPosition(currentSegment.treeSegmentData);
				}
				else
				{
					// Density is taken from the mobile or desktop field; the segment's tunnel flag
					// is passed negated, together with whether its neighbours have tunnels.
					float factor = 0.0f;
					if(GameContext.MOBILE_VERSION)
					{
						factor = currentSegment.data.propsDensity_iOS;
					}
					else
					{
						factor = currentSegment.data.propsDensity;
					}
					roadBorderProps.UpdatePropsPosition(currentSegment.m_Border, !currentSegment.data.generateTunnel, factor,
						currentSegment.data.bIsNeighborWithTunnelAtBeginning, currentSegment.data.bIsNeighborWithTunnelAtTheEnd);
				}
				m_visibleBorderProps[i] = roadBorderProps;
			}
		}
	}

	private void TriggerEntered( UnityEngine.Object triggering, float fDotProduct )
	{
		if ( !(triggering is FF_CarGameplay) )
		{
			return;
		}
		
		// Mathf.Sign yields +1 or -1, with zero counted as +1, and the cast picks the direction.
		// Only a forward entry moves the window; backward motion is handled on exit.
		switch( (PathDirection) ( (int)Mathf.Sign( fDotProduct ) ) )
		{
		case PathDirection.None:
			Debug.LogError("TriggerEntered: !!!BUG!!!");
			break;
		case PathDirection.Forwards:
			GoForward();
			break;
		case PathDirection.Backwards:
			break;
		default:
			break;
		}
	}

	public void GoForward()
	{
		// The oldest segment's road and wall meshes are destroyed and unassigned before it is
		// rebuilt, so its filters never hold a destroyed mesh.
		if (!m_bUseTreeDataWithoutSegment)
		{
			Destroy (m_firstRoadSegment.GetComponent<MeshFilter> ().sharedMesh);
			Destroy (m_firstRoadSegment.m_Walls.GetComponent<MeshFilter> ().sharedMesh);
			m_firstRoadSegment.GetComponent<MeshFilter> ().sharedMesh = null;
			m_firstRoadSegment.m_Walls.GetComponent<MeshFilter> ().sharedMesh = null;
		}
		// Slot 0 is rebuilt forwardCount segments ahead of the current one, one past the furthest
		// visible segment, and advancing the window turns it into the far end.
		int cpIndex = ComputeControlPointIndex( PathDirection.Forwards, segmentVisibility.forwardCount );
		ComputeRoadSegmentVisual( m_firstRoadSegment, cpIndex );
		m_visibleSegments.MoveNext();

		m_visibleBorderProps.MoveNext();
		// After both windows advance, the last props slot is refilled from segment backwardCount +
		// visiblePropsSegmentCount - 2, e.g. 2 + 3 - 2 = 3 with the defaults.
		RoadSegment segment = m_visibleSegments[segmentVisibility.backwardCount - 1 + (visiblePropsSegmentCount - 1)];
		if(m_bUseTreeDataWithoutSegment)
		{
			m_lastBorderProps.UpdatePropsPosition(segment.treeSegmentData);
		}
		else
		{
			float factor = 0.0f;
			if(GameContext.MOBILE_VERSION)
			{
				factor = segment.data.propsDensity_iOS;
			}
			else
			{
				factor = segment.data.propsDensity;
			}
			m_lastBorderProps.UpdatePropsPosition(segment.m_Border, !segment.data.generateTunnel, factor,
				segment.data.bIsNeighborWithTunnelAtBeginning, segment.data.bIsNeighborWithTunnelAtTheEnd);
		}
		
		// The current index moves only after the rebuild, because ComputeControlPointIndex
		// measures from it.
		m_nCurrentControlPointIndex = ComputeControlPointIndex( PathDirection.Forwards, 1 );
	}
	
	private void TriggerExited( UnityEngine.Object triggering, float fDotProduct )
	{
		if ( !(triggering is FF_CarGameplay) )
		{
			return;
		}
		
		switch( (PathDirection) ( (int)Mathf.Sign( fDotProduct ) ) )
		{
		case PathDirection.None:
			Debug.LogError("TriggerEntered: !!!BUG!!!");
			break;
		case PathDirection.Forwards:
			break;
		case PathDirection.Backwards:
			// Mirror of GoForward: the furthest-ahead slot is rebuilt backwardCount + 1 segments
			// behind and the window steps back so it becomes slot 0. The first props slot is then
			// refilled from segment backwardCount - 1.
			if (!m_bUseTreeDataWithoutSegment)
			{
				Destroy (m_lastRoadSegment.GetComponent<MeshFilter> ().sharedMesh);
				Destroy (m_lastRoadSegment.m_Walls.GetComponent<MeshFilter> ().sharedMesh);
				m_lastRoadSegment.GetComponent<MeshFilter> ().sharedMesh = null;
				m_lastRoadSegment.m_Walls.GetComponent<MeshFilter> ().sharedMesh = null;
			}
			int cpIndex = ComputeControlPointIndex( PathDirection.Backwards,
					segmentVisibility.backwardCount + 1 );
			ComputeRoadSegmentVisual( m_lastRoadSegment, cpIndex );
			m_visibleSegments.MovePrevious();

			m_visibleBorderProps.MovePrevious();
			RoadSegment segment = m_visibleSegments[segmentVisibility.backwardCount - 1];
			if(m_bUseTreeDataWithoutSegment)
			{
				m_firstBorderProps.UpdatePropsPosition(segment.treeSegmentData);
			}
			else
			{
				float factor = 0.0f;
				if(GameContext.MOBILE_VERSION)
				{
					factor = segment.data.propsDensity_iOS;
				}
				else
				{
					factor = segment.data.propsDensity;
				}
				m_firstBorderProps.UpdatePropsPosition(segment.m_Border, !segment.data.generateTunnel, factor,
					segment.data.bIsNeighborWithTunnelAtBeginning, segment.data.bIsNeighborWithTunnelAtTheEnd);
			}
		
			m_nCurrentControlPointIndex = ComputeControlPointIndex( PathDirection.Backwards, 1 );
			break;
		default:
			break;
		}
	}
	
	/// <summary>
	/// Converts a segment count into control points by moving nFactor * 4 from the current index in
	/// the given direction, e.g. Forwards with 2 from 12 asks PathService for 8 steps.
	/// </summary>
	private int ComputeControlPointIndex( PathDirection direction, int nFactor )
	{
		return PathService.ComputeIndexInDirection( m_nCurrentControlPointIndex,
													direction,
													nFactor * 4 );

	}
	
	private void ComputeRoadSegmentVisual( RoadSegment segment, int nControlPointIndex )
	{
		if ( segment == null )
		{
			return;
		}

		NeverEndingPath neverEndingPath = GameSingleton.Instance.pathAdapter;

		Vector3 relativePosition;
		Transform segmentParent;

		// Returns the segment's subdivided points relative to a parent transform; the segment is
		// reparented there and placed at the returned offset.
		IList<PathPoint> subdividedPathPoints =
			neverEndingPath.GetWrapperForLevel( nControlPointIndex, ControlPointPerSegmentCount,
					neverEndingPath.VisualSubdivisionLevel, out relativePosition, out segmentParent );

		Transform segmentTransform = segment.transform;
		segmentTransform.parent = segmentParent;
		segmentTransform.localPosition = relativePosition;

		SegmentData segmentData = neverEndingPath.GetSegmentData( nControlPointIndex );
		// Each segment keeps its own copy of the path's segment data.
		segment.data = new SegmentData( segmentData );
		
		if(m_bUseTreeDataWithoutSegment && m_treeRoadData != null)
		{
			// Tree mode maps the control point to a track index and divides it by four to pick
			// that segment's tree data, e.g. track index 20 gives entry 5.
			int nControlPointFoundIndex = nControlPointIndex;
			neverEndingPath.GetTrackIndex(ref nControlPointFoundIndex);
			nControlPointFoundIndex /= 4;
			segment.treeSegmentData = m_treeRoadData.m_treeSegmentDataArray[nControlPointFoundIndex];
		}
		
		if(!m_bUseTreeDataWithoutSegment)
		{
			segment.UpdateMesh( stripWidthCount, subdividedPathPoints, textureRepeatU, textureRepeatV, slideHeight,
				segmentData.wallMaterial );
		}
		segment.m_Border.GenerateBorderGeom(subdividedPathPoints, segmentData.generateBorder&&!m_bUseTreeDataWithoutSegment, segmentData.borderMaterial);
		if(!m_bUseTreeDataWithoutSegment)
		{
			segment.m_Tunnel.GenerateTunnelGeom(subdividedPathPoints, TunnelHeight, 10, segmentData.generateTunnel);
			segment.m_TunnelOcc.GenerateTunnelOccGeom(subdividedPathPoints, TunnelHeight, segmentData.generateTunnel);
		}
		// The trigger sits at the second subdivided point, facing along the tangent with the
		// normal as up.
		PathPoint headPoint = subdividedPathPoints[1];
		Quaternion headRotation = Quaternion.LookRotation( headPoint.v3Tangent, headPoint.v3Normal );
		Vector3 euler = Mathf.Deg2Rad * headRotation.eulerAngles;
		// Wall height is divided by the cosines of roll and pitch. For example, height 2 at 60°
		// pitch and no roll gives 4, and the trigger centre is raised by half of that, 2, along
		// the normal.
		float fVPROffset = headPoint.fWallHeight / ( Mathf.Cos( euler.z ) * Mathf.Cos( euler.x ) );
		Vector3 offsetPosition = headPoint.v3Position +
				0.5f * fVPROffset * headPoint.v3Normal;
		RoadTrigger trigger = segment.GetComponentInChildren<RoadTrigger>();
		if ( trigger != null )
		{
			Transform triggerTransform = trigger.transform;
			triggerTransform.localPosition = offsetPosition;
			triggerTransform.localRotation = headRotation;
			
			trigger.UpdateTrigger( Vector3.zero, headPoint.fWidth, fVPROffset );
		}
	}
}
