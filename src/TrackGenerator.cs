/*
 * A component that runs in the editor and only declares track-generation settings. These cover
 * level and track data, editor flags, the shown segment range, difficulty, sizes and texture
 * repeats for generated geometry, and the list of road segments.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Crazy Cars/Road/Track Generator")]
[ExecuteInEditMode]
public class TrackGenerator : MonoBehaviour
{
	public TrackLevel m_trackLevel;
	
	public TrackData trackData;

	public bool m_bExportData = false;
	public bool m_bRegenerate = false;
	public bool m_bRecomputeRoad = false;

	public bool m_bShowEnemies = false;
	public bool m_bShowObstacles = false;
	public bool m_bShowCollectibles = false;

	public int m_nShowedSegmentMax = 100;
	public int m_nShowedSegmentMin = 0;

	public bool m_bSortBySegmentPos = false;
	
	public bool m_bUpdateCupPresence = false;

	public DifficultyLevel difficulty = DifficultyLevel.Count;
	
	public bool ForceCeilingHeightOutsideTunnel = false;
	
	// Copy data manually from a new level config.
	public TrackData copyFromTrackData;

	// For dynamic generation 
	public float defaultWallHeight = 100.0f;

	public float distanceDelta = 100.0f;
	
	public int subdivisionCount = 4;
	
	public int stripWidthCount = 6;
	
	// For visual road generation.
	public float textureRepeatU = 3.0f;

	public int textureRepeatV = 100;

	// Slide generation
	public float slideHeight = 1.0f;

	/// <summary>
	/// Starts as an empty list, so it is not null on a fresh component.
	/// </summary>
	public List<RoadSegment> roadSegments = new List<RoadSegment>();
}
