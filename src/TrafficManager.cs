/*
 * Hub of the race traffic. The road is cut in bubbles, one per road segment (4 control points, so
 * PathIndexPerBubble visual path indices: the segment's path points less the 3 padding ones). The
 * bubbles from one behind the player to m_nBubblesAhead ahead are live: a new one takes its path
 * points and its world offset from the path adapter and spawns the enemies, obstacles and
 * collectibles its SegmentData names (those present at the race difficulty) through the factories;
 * one left behind is recycled with what it still holds. The manager hands each computer-driven car
 * (PNJ) the bubble it drives in, switches the enemies' steering on at the start of the race, and
 * answers the radars' range queries by global path index (bubble * PathIndexPerBubble + bubble path
 * index - 1, as in SteeringAI and TrafficVehicleBase).
 */
using System.Collections.Generic;
using UnityEngine;
using UnitySteer.Helpers;

public class TrafficManager : MonoBehaviour
{
	public int m_nPathIndexPerBubble = 64;		// 4 control points of 16 visual path indices
	public int m_nBubblesAhead = 2;
	public float m_fCollectibleTurnSpeed = 90.0f;	// degrees per second

	// What one live bubble spawned
	class BubbleContent
	{
		public TrafficBubble bubble = new TrafficBubble();
		public List<FF_ObstacleBase> obstacles = new List<FF_ObstacleBase>();
		public List<FF_CollectibleBase> collectibles = new List<FF_CollectibleBase>();
	}

	FF_CarGameplay m_playerCar = null;
	bool m_bIsActive = false;
	List<IAI> m_pnjList = new List<IAI>();
	List<BubbleContent> m_bubbleList = new List<BubbleContent>();
	List<RoadObstacle> m_roadObstacleList = new List<RoadObstacle>();

	public int PathIndexPerBubble { get { return m_nPathIndexPerBubble; } }

	public void Init( FF_CarGameplay playerCar )
	{
		m_playerCar = playerCar;
		m_pnjList.Clear();
	}

	public void SetActive( bool bActive )
	{
		m_bIsActive = bActive;
		foreach ( FF_EnemyBase enemy in FindObjectsOfType( typeof( FF_EnemyBase ) ) )
			enemy.EnableSteering( bActive );
	}

	public void DestroyEnemies()
	{
		foreach ( FF_EnemyBase enemy in FindObjectsOfType( typeof( FF_EnemyBase ) ) )
			enemy.Destroy();
		while ( m_bubbleList.Count > 0 )
			RecycleBubble( m_bubbleList[ 0 ] );
		m_pnjList.Clear();
		m_playerCar = null;	// the race is over: no more bubbles
	}

	float PlayerPathIndex()
	{
		NeverEndingPath pathAdapter = GameSingleton.Instance.pathAdapter;
		return ( pathAdapter != null ) ? pathAdapter.currentPathPointIndex : 0.0f;
	}

	int BubbleIndexOf( float fGlobalPathIndex )
	{
		return Mathf.FloorToInt( fGlobalPathIndex / m_nPathIndexPerBubble );
	}

	BubbleContent FindBubble( int nBubbleIndex )
	{
		foreach ( BubbleContent content in m_bubbleList )
		{
			if ( content.bubble.nGlobalBubbleIndex == nBubbleIndex )
				return content;
		}
		return null;
	}

	void Update()
	{
		if ( m_playerCar == null || GameSingleton.Instance.pathAdapter == null )
			return;

		// recycle the bubbles behind the player, then fill the ones ahead
		int nPlayerBubble = BubbleIndexOf( PlayerPathIndex() );
		for ( int i = m_bubbleList.Count - 1; i >= 0; i-- )
		{
			if ( m_bubbleList[ i ].bubble.nGlobalBubbleIndex < nPlayerBubble - 1 )
				RecycleBubble( m_bubbleList[ i ] );
		}
		for ( int nBubble = Mathf.Max( 0, nPlayerBubble ); nBubble <= nPlayerBubble + m_nBubblesAhead; nBubble++ )
		{
			if ( FindBubble( nBubble ) == null )
				CreateBubble( nBubble );
		}

		// each car drives in the bubble of its path index
		m_pnjList.RemoveAll( ai => ai == null || ( ai is Object && !( (Object)(object)ai ) ) );
		foreach ( IAI ai in m_pnjList )
		{
			BubbleContent content = FindBubble( BubbleIndexOf( ai.GlobalPathIndex ) );
			if ( content != null )
				ai.SetTrafficBubble( content.bubble );
		}

		FF_CollectibleBase.s_qCommonRotation = Quaternion.Euler( 0.0f, Time.time * m_fCollectibleTurnSpeed, 0.0f );
		FF_ExplosiveObstacle.UpdateMineMaterial();
	}

	void CreateBubble( int nBubble )
	{
		NeverEndingPath pathAdapter = GameSingleton.Instance.pathAdapter;
		int nControlPointIndex = nBubble * 4;
		Vector3 v3LocalPosition;
		Transform trackRoot;
		BubbleContent content = new BubbleContent();
		TrafficBubble bubble = content.bubble;
		bubble.nGlobalBubbleIndex = nBubble;
		bubble.pathPoints = pathAdapter.GetWrapperForLevel( nControlPointIndex, 4, pathAdapter.VisualSubdivisionLevel, out v3LocalPosition, out trackRoot );
		bubble.v3Position = trackRoot.position + v3LocalPosition;
		m_bubbleList.Add( content );

		SegmentData data = pathAdapter.GetSegmentData( nControlPointIndex );
		bubble.bIsTunnel = data.generateTunnel;
		int nDifficulty = (int)GameSingleton.Instance.context.m_difficulty;
		int nEnemies = 0;
		if ( data.enemyDataArray != null )
		{
			foreach ( FF_EnemyData enemyData in data.enemyDataArray )
			{
				if ( enemyData.m_bCupPresenceArray != null && !enemyData.m_bCupPresenceArray[ nDifficulty ] )
					continue;
				if ( CreateEnemy( enemyData, bubble, nEnemies ) != null )
					nEnemies++;
			}
		}
		if ( data.obstacleDataArray != null )
		{
			foreach ( FF_ObstacleData obstacleData in data.obstacleDataArray )
			{
				FF_ObstacleBase[] obstacles = FF_ObstacleFactory.CreateObstacles( obstacleData, nDifficulty, bubble, transform );
				if ( obstacles == null )
					continue;
				foreach ( FF_ObstacleBase obstacle in obstacles )
				{
					if ( obstacle == null )
						continue;
					obstacle.m_bubbleRef = bubble;
					content.obstacles.Add( obstacle );
					AddRoadObstacle( obstacle, nBubble, obstacleData );
				}
			}
		}
		if ( data.collectibleDataArray != null )
		{
			foreach ( FF_CollectibleData collectibleData in data.collectibleDataArray )
			{
				Vector3 v3Position = RoadPosition( bubble, collectibleData.m_fSegmentPos, collectibleData.m_fRoadPos, collectibleData.m_fHeightPos );
				FF_CollectibleBase collectible = FF_CollectibleFactory.CreateCollectible( collectibleData, bubble, transform, v3Position );
				if ( collectible != null )
					content.collectibles.Add( collectible );
			}
		}
		Debug.Log( "Traffic bubble " + nBubble + ": " + nEnemies + " enemies, " + content.obstacles.Count + " obstacles, "
			+ content.collectibles.Count + " collectibles" );
	}

	// World position of a place in a bubble: segment part, lanes to the right, height over the road
	Vector3 RoadPosition( TrafficBubble bubble, float fSegmentPos, float fLaneIndex, float fHeight )
	{
		PathPoint point = bubble.pathPoints[ 1 + Mathf.Clamp( Mathf.FloorToInt( fSegmentPos * m_nPathIndexPerBubble ), 0, m_nPathIndexPerBubble ) ];
		return bubble.v3Position + point.v3Position - point.v3Left * ( fLaneIndex * GameContext.LANE_WIDTH ) + point.v3Normal * fHeight;
	}

	FF_EnemyBase CreateEnemy( FF_EnemyData enemyData, TrafficBubble bubble, int nIndex )
	{
		float fBubblePathIndex = Mathf.Clamp01( enemyData.m_fSegmentPos ) * m_nPathIndexPerBubble;
		PathPoint point = bubble.pathPoints[ 1 + Mathf.FloorToInt( fBubblePathIndex ) ];
		Vector3 v3Position = RoadPosition( bubble, enemyData.m_fSegmentPos, enemyData.m_fRoadPos, enemyData.m_fHeightPos );
		Quaternion qRotation = Quaternion.LookRotation( point.v3Tangent, point.v3Normal );
		string sName = "Enemy_" + enemyData.m_type + "_" + bubble.nGlobalBubbleIndex + "_" + nIndex;
		FF_EnemyBase enemy = FF_EnemyFactory.CreateEnemy( enemyData, m_playerCar, transform,
			bubble.nGlobalBubbleIndex * m_nPathIndexPerBubble + fBubblePathIndex, v3Position, qRotation, sName );
		if ( enemy == null || enemy.m_aiBrain == null )
			return enemy;
		enemy.m_aiBrain.Steering.SetTrafficBubble( bubble );
		enemy.m_onDestroyCbk = OnEnemyDestroyed;
		AddPNJ( enemy.m_aiBrain.Steering );
		return enemy;
	}

	void OnEnemyDestroyed( FF_EnemyBase enemy )
	{
		bool bKilled = enemy.m_enemyPreset != null && enemy.m_enemyPreset.m_fHP <= 0.0001f;
		Debug.Log( "Enemy " + ( enemy.m_aiInstance != null ? enemy.m_aiInstance.name : enemy.m_type.ToString() ) + ( bKilled ? " destroyed" : " removed" ) );
		if ( enemy.m_aiBrain != null )
			RemovePNJ( enemy.m_aiBrain.Steering );
	}

	// The obstacle as seen by the cars' radars: a sphere in traffic space (lane, 0, global path index)
	void AddRoadObstacle( FF_ObstacleBase obstacle, int nBubble, FF_ObstacleData data )
	{
		RoadObstacle roadObstacle = obstacle.gameObject.AddComponent<RoadObstacle>();
		roadObstacle.UpdateObstacle( ( nBubble + data.m_fSegmentPos ) * m_nPathIndexPerBubble, data.m_fRoadPos, Mathf.Max( 0.5f, data.m_fWidthInLane * 0.5f ) );
		m_roadObstacleList.Add( roadObstacle );
	}

	void RecycleBubble( BubbleContent content )
	{
		foreach ( FF_ObstacleBase obstacle in content.obstacles )
		{
			if ( obstacle )
				obstacle.Destroy();
		}
		foreach ( FF_CollectibleBase collectible in content.collectibles )
		{
			if ( collectible )
				collectible.Destroy();
		}
		// the cars still driving in it go on outside the traffic
		foreach ( IAI ai in m_pnjList.ToArray() )
		{
			SteeringAI steering = ai as SteeringAI;
			if ( steering != null && steering && steering.Instance != null && steering.Instance.bubble == content.bubble )
			{
				if ( steering.m_enemyBase != null )
					steering.m_enemyBase.Destroy();
			}
		}
		m_bubbleList.Remove( content );
		Debug.Log( "Traffic bubble " + content.bubble.nGlobalBubbleIndex + " recycled" );
		content.bubble.Cleanup();
	}

	/// <summary>
	/// An AI is in traffic while the traffic runs and its path index lies in a live bubble.
	/// </summary>
	public bool IsInsideTraffic( IAI ai )
	{
		return m_bIsActive && ai != null && FindBubble( BubbleIndexOf( ai.GlobalPathIndex ) ) != null;
	}

	public void AddPNJ( IAI ai )
	{
		if ( ai != null && !m_pnjList.Contains( ai ) )
			m_pnjList.Add( ai );
	}

	public void RemovePNJ( IAI ai )
	{
		m_pnjList.Remove( ai );
	}

	public IList<IVehicle> GetActiveVehicles()
	{
		return GetVehiclesInRange( float.MinValue, float.MaxValue, false );
	}

	public IList<IVehicle> GetVehiclesInRange( float fMinGlobalPathIdx, float fMaxGlobalPathIdx, bool bIncludeDisabled )
	{
		List<IVehicle> vehicles = new List<IVehicle>();
		m_pnjList.RemoveAll( ai => ai == null || ( ai is Object && !( (Object)(object)ai ) ) );
		foreach ( IAI ai in m_pnjList )
		{
			IVehicle vehicle = ai as IVehicle;
			if ( vehicle == null || ai.GlobalPathIndex < fMinGlobalPathIdx || ai.GlobalPathIndex > fMaxGlobalPathIdx )
				continue;
			if ( bIncludeDisabled || vehicle.CanMove )
				vehicles.Add( vehicle );
		}
		return vehicles;
	}

	public IList<ISphericalObstacle> GetObstaclesInRange( float fMinGlobalPathIdx, float fMaxGlobalPathIdx )
	{
		List<ISphericalObstacle> obstacles = new List<ISphericalObstacle>();
		m_roadObstacleList.RemoveAll( o => !o );
		foreach ( RoadObstacle obstacle in m_roadObstacleList )
		{
			if ( obstacle.center.z >= fMinGlobalPathIdx && obstacle.center.z <= fMaxGlobalPathIdx )
				obstacles.Add( obstacle );
		}
		return obstacles;
	}
}
