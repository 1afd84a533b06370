/*
 * Serializable per-segment track settings: tunnel and border flags, wall and border materials,
 * prop densities, and arrays of enemy, obstacle and collectible data. The copy constructor
 * produces an instance with its own arrays. The RoadSegment overload copies that segment's data
 * the same way.
 */
using UnityEngine;

[System.Serializable]
public class SegmentData
{
	public bool generateTunnel;

	public bool generateBorder = true;

	public WallMaterial wallMaterial = WallMaterial.Slide;

	/// <summary>
	/// Hidden from the inspector but still serialized, because the field is public.
	/// </summary>
	[HideInInspector]
	public bool bIsNeighborWithTunnelAtBeginning;

	[HideInInspector]
	public bool bIsNeighborWithTunnelAtTheEnd;

	public RoadBorderMaterial borderMaterial;

	public float propsDensity = 1.0f;

	public float propsDensity_iOS = 1.0f;

	public FF_EnemyData[] enemyDataArray;

	public FF_ObstacleData[] obstacleDataArray;

	public FF_CollectibleData[] collectibleDataArray;

	[HideInInspector]
	public float minWidth;

	[HideInInspector]
	public float maxWidth;

	[HideInInspector]
	public float maxHeight;

	public SegmentData(){}

	public SegmentData(SegmentData other) {
		generateBorder = other.generateBorder;
		generateTunnel = other.generateTunnel;
		bIsNeighborWithTunnelAtBeginning = other.bIsNeighborWithTunnelAtBeginning;
		bIsNeighborWithTunnelAtTheEnd = other.bIsNeighborWithTunnelAtTheEnd;
		borderMaterial = other.borderMaterial;
		wallMaterial = other.wallMaterial;
		propsDensity = other.propsDensity;
		propsDensity_iOS = other.propsDensity_iOS;

		// Each array is rebuilt element by element through the element type's copy constructor,
		// and a null source array leaves the copy's array null. minWidth, maxWidth and maxHeight
		// are not copied and keep their defaults.
		if (other.enemyDataArray != null) {
			int nEnemyCount = other.enemyDataArray.Length;
			enemyDataArray = new FF_EnemyData[nEnemyCount];
			for(int nIdx = 0; nIdx < nEnemyCount; nIdx++)
			{
				enemyDataArray[nIdx] = new FF_EnemyData(other.enemyDataArray[nIdx]);
			}
		}
				
		if (other.obstacleDataArray != null) {
			int nObstaclesCount = other.obstacleDataArray.Length;
			obstacleDataArray = new FF_ObstacleData[nObstaclesCount];
			for(int nIdx = 0; nIdx < nObstaclesCount; nIdx++)
			{
				obstacleDataArray[nIdx] = new FF_ObstacleData(other.obstacleDataArray[nIdx]);
			}
		}

		if (other.collectibleDataArray != null) {
			int nCollectiblesCount = other.collectibleDataArray.Length;
			collectibleDataArray = new FF_CollectibleData[nCollectiblesCount];
			for(int nIdx = 0; nIdx < nCollectiblesCount; nIdx++)
			{
				collectibleDataArray[nIdx] = new FF_CollectibleData(other.collectibleDataArray[nIdx]);
			}
		}
	}

	public SegmentData(RoadSegment segment) : this(segment.data) {}
}
