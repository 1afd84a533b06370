using UnityEngine;

// Pools of the collectibles, one per FF_CollectiblePoolType, and their creation on the road.
// The pool kinds come in another order than FF_CollectibleType (see GetPoolType).
// The prefabs and the preset are the resources "Collectibles/<pool type>" and "Collectibles/Preset".
public class FF_CollectibleFactory
{
	static FF_ObjectPool[]			s_poolArray	= null;
	static FF_CollectiblePreset		s_preset	= null;

	public static void InitPool( int[] nCountArray )
	{
		GameObject folderObject = new GameObject( "CollectiblePool" );
		int nCount = (int)FF_CollectiblePoolType.Count;
		s_poolArray = new FF_ObjectPool[ nCount ];
		for ( int i = 0; i < nCount; i++ )
		{
			GameObject prefab = Resources.Load( "Collectibles/" + (FF_CollectiblePoolType)i ) as GameObject;
			if ( prefab == null )
				continue;
			s_poolArray[ i ] = new FF_ObjectPool();
			s_poolArray[ i ].Init( prefab, nCountArray[ i ], folderObject.transform );
		}
		GameObject presetObj = Resources.Load( "Collectibles/Preset" ) as GameObject;
		s_preset = ( presetObj != null ) ? presetObj.GetComponent<FF_CollectiblePreset>() : null;
	}

	public static void PatchPools()
	{
		if ( s_poolArray == null )
			return;
		Shader diffuse = Shader.Find( "Diffuse" );
		Shader mobileDiffuse = Shader.Find( "Mobile/Diffuse" );
		foreach ( FF_ObjectPool pool in s_poolArray )
		{
			if ( pool == null )
				continue;
			foreach ( GameObject instance in pool.CopyInstanceArray() )
				MaterialModifier.ReplaceMaterialShader( instance.transform, diffuse, mobileDiffuse );
		}
	}

	public static void DestroyPool()
	{
		if ( s_poolArray != null )
		{
			foreach ( FF_ObjectPool pool in s_poolArray )
			{
				if ( pool != null )
					pool.Destroy();
			}
		}
		s_poolArray = null;
		s_preset = null;
	}

	public static FF_ObjectPool GetPool( FF_CollectiblePoolType type )
	{
		int nIndex = (int)type;
		if ( s_poolArray != null && nIndex >= 0 && nIndex < s_poolArray.Length )
			return s_poolArray[ nIndex ];
		return null;
	}

	/// <summary>
	/// Not type * 3 + level: the pools go LIFE, MISSILE, POINT, SHOOT while the types go POINT, LIFE,
	/// MISSILE, SHOOT. SHOOT has a single pool whatever the level.
	/// </summary>
	public static FF_CollectiblePoolType GetPoolType( FF_CollectibleType type, FF_CollectibleLevel level )
	{
		switch ( type )
		{
			case FF_CollectibleType.LIFE:		return FF_CollectiblePoolType.LIFE1 + (int)level;
			case FF_CollectibleType.MISSILE:	return FF_CollectiblePoolType.MISSILE1 + (int)level;
			case FF_CollectibleType.POINT:		return FF_CollectiblePoolType.POINT1 + (int)level;
			default:							return FF_CollectiblePoolType.SHOOT;
		}
	}

	public static FF_CollectibleBase CreateCollectible( FF_CollectibleData data, TrafficBubble bubble, Transform parentTr, Vector3 v3Position )
	{
		FF_CollectiblePoolType poolType = GetPoolType( data.m_type, data.m_level );
		FF_ObjectPool pool = GetPool( poolType );
		GameObject go = ( pool != null ) ? pool.GetInstance() : null;
		if ( go == null )
			return null;
		go.transform.parent = parentTr;
		go.transform.position = v3Position;

		FF_CollectibleBase collectible = go.AddComponent<FF_CollectibleBase>();
		collectible.m_type		= data.m_type;
		collectible.m_level		= data.m_level;
		collectible.m_poolType	= poolType;
		collectible.m_bubbleRef	= bubble;
		collectible.m_preset	= s_preset;
		return collectible;
	}
}
