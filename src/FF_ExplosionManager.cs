/*
 * Runs the gameplay side of explosions. Init creates one type manager component for each of eight
 * explosion types, and each AddExplosion overload forwards to the manager for the requested type.
 * DamageAllVehiclesInRange starts two coroutines from one preset: one animates a pooled range
 * sphere and one applies damage. Both follow the same start, continue and end phases, so the
 * visual and the damage stay in step. The range-sphere pool is static and shared by all instances,
 * so InitPool must run before any visible range explosion, and DestroyPool releases it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnitySteer.Helpers;

public class FF_ExplosionManager : MonoBehaviour
{
	/// <summary>
	/// Holds one enemy and the damage it will take, so all hits are gathered before any
	/// ApplyDamages call is made.
	/// </summary>
	struct EnemyDamagePair
	{
		public FF_EnemyBase enemy;
		public float fDamage;
	}
	List<FF_ExplosionTypeManager> m_explosionsManager;
	/// <summary>
	/// Reused buffer of 20 slots, so a single call damages at most 20 enemies.
	/// </summary>
	EnemyDamagePair[] m_enemyDamagePairArray;

	static FF_ObjectPool s_exploRangePool = null;

	public static void InitPool( int nCount )
	{
		AssetHolder assetHolder = GameSingleton.Instance.assetHolder;
		GameObject exploRangePoolObject = new GameObject( "ExplosionPool" );
		s_exploRangePool = new FF_ObjectPool();
		s_exploRangePool.Init( assetHolder.GetExplosion( FF_ExplosionType.RANGE ),
							   nCount, exploRangePoolObject.transform );
	}
	
	public static void DestroyPool()
	{
		if ( s_exploRangePool != null )
		{
			s_exploRangePool.Destroy();
			s_exploRangePool = null;
		}
	}
	
	public static FF_ObjectPool GetPool()
	{
		return s_exploRangePool;
	}
	
	public void Init()
	{
		m_explosionsManager = new List<FF_ExplosionTypeManager>();
		
		// Types are the enum values 0 to 7 in order. Setting Type must come before
		// SetExplosionAlpha because the setter creates the particle system that the alpha is
		// applied to.
		for( int i = 0; i < (int)FF_ExplosionType.Count; i++ )
		{
			m_explosionsManager.Add( gameObject.AddComponent<FF_ExplosionTypeManager>() );
			
			m_explosionsManager[i].Type = (FF_ExplosionType)i;
			
			m_explosionsManager[i].SetExplosionAlpha( 0.3f );
		}
		
		m_enemyDamagePairArray = new EnemyDamagePair[20];
	}

	public void DamageAllVehiclesInRange( IVehicle selfVehicle, Vector3 explosionPosition, FF_ExplosionPreset preset )
	{
		// A zero or negative range turns off both the range visual and the damage.
		if ( preset.m_fExplosionRange <= 0.0f )
		{
			return;
		}
		if ( preset.m_bIsExplosionVisible && !GameContext.NO_RANGE_EXPLOSION )
		{
			StartCoroutine( ShowDamageRange( explosionPosition, preset ) );
		}
		StartCoroutine( StartComputeDamageExplosion( selfVehicle, explosionPosition, preset ) );
	}
	
	public IEnumerator ShowDamageRange( Vector3 v3Pos, FF_ExplosionPreset preset )
	{
		float fRadius = preset.m_fExplosionRange;
		float fPlayerVulnerability = preset.m_fExplosionPlayerVulnerability;
		
		GameConfig config = GameSingleton.Instance.config;
		// The sphere is scaled to the diameter, so a radius of 5 gives a scale of 10.
		float fScale = fRadius * 2.0f;
		
		// The colour only shows whether the player can be hurt; it does not depend on how much
		// damage is dealt.
		bool bAreDamagesForPlayer = ( fPlayerVulnerability > 0.0f );

		FF_ObjectPool pool = GetPool();
		if ( pool == null )
		{
			Debug.LogError( "No pool for explosion Range !!!" );
			yield break;
		}
		
		GameObject go           = pool.GetInstance();
		if ( go == null )
			yield break;
		go.transform.position   = v3Pos;
		Material mat            = go.renderer.material;
		Transform tr            = go.transform;
		
		Color color = config.explosionNoDamageColor;
		if ( bAreDamagesForPlayer )
		{
			color = config.explosionWithDamageColor;
		}
		float fAlphaMax 		= color.a;
		
		float fTime  = 0.0f;
		float fTimer = preset.m_fExplosionStartDuration;
		// Grow phase: with a start duration of 0.2 s, at t = 0.1 the ratio is 0.5, so scale and
		// alpha are both at half.
		while ( fTime < fTimer )
		{
			float fRatio  = fTime / fTimer;
			tr.localScale = Vector3.one * ( fRatio * fScale );
			color.a       = fAlphaMax * fRatio;
			mat.SetColor( "_Color" , color );
			
			fTime += Time.deltaTime;
			yield return null;
		}
		
		// The loop exits before the ratio reaches 1, so the final size and alpha are set
		// explicitly here.
		tr.localScale = Vector3.one * fScale;
		color.a       = fAlphaMax;
		mat.SetColor( "_Color" , color );
		
		yield return new WaitForSeconds( preset.m_fExplosionContinueDuration );
		
		fTime  = 0.0f;
		fTimer = preset.m_fExplosionEndDuration;
		// Fade phase: only alpha drops, and the sphere keeps its full size until it is returned to
		// the pool.
		while ( fTime < fTimer )
		{
			float fInvRatio = 1.0f - fTime / fTimer;
			
			color.a = fAlphaMax * fInvRatio;
			mat.SetColor( "_Color" , color );
			
			fTime += Time.deltaTime;
			yield return null;
		}
		
		pool.PoolObject( go );
	}
	
	public bool ComputeDamageExplosion( IVehicle selfVehicle, Vector3 explosionPosition, float fRange, float fDamage, float fPlayerVulnerability, FF_ExplosionSource source, FF_ExplosionTarget target )
	{
		bool bPlayerHit = false;
		// Each call runs only the enemy pass or only the player pass, chosen by target, and the
		// result reports only a player hit.
		if( target == FF_ExplosionTarget.ENEMY )
		{
			ComputeDamageExplosionForEnemies( selfVehicle, explosionPosition, fRange, fDamage, source );
		}
		if( target == FF_ExplosionTarget.PLAYER && fPlayerVulnerability > 0.0f )
		{
			bPlayerHit = ComputeDamageExplosionForPlayer( explosionPosition, fRange, fDamage, fPlayerVulnerability, source );
		}
		return bPlayerHit;
	}
	
	public void ComputeDamageExplosionForEnemies( IVehicle selfVehicle, Vector3 explosionPosition, float fRange, float fDamage, FF_ExplosionSource source )
	{
		IList<IVehicle> vehicles = GameSingleton.Instance.trafficManager.GetActiveVehicles();
		int nVehiclesCount = vehicles.Count;
		// Caps the hit count at the smaller of the buffer size and the number of active vehicles.
		if ( nVehiclesCount > m_enemyDamagePairArray.Length )
		{
			nVehiclesCount = m_enemyDamagePairArray.Length;
		}
		
		int nNumEnemy = 0;
		
		float fSqrRadius = ( fRange * fRange );
		foreach ( IVehicle vehicle in vehicles )
		{
			// Only steering AI vehicles with an enemy base count, and the exploding vehicle never
			// hurts itself.
			if ( vehicle is SteeringAI &&
				 ((SteeringAI)vehicle).m_enemyBase is FF_EnemyBase &&
				 vehicle != selfVehicle )
			{
				float fSqrMagnitude = ( explosionPosition - vehicle.gameObject.transform.position ).sqrMagnitude;
				
				FF_EnemyBase enemy = ((SteeringAI)vehicle).m_enemyBase;
				// Hidden, out-of-range or already-dead enemies are skipped.
				if ( enemy.IsVisible() && 
					 fSqrMagnitude <= fSqrRadius &&
					 enemy.m_enemyPreset.m_fHP > 0.0f )
				{
					// Falloff is quadratic in distance. With range 10, damage 100 and an enemy 5
					// units away, 25/100 = 0.25, so the enemy takes 75.
					float fCoef = fSqrMagnitude / fSqrRadius;
					float fInvCoef = 1.0f - fCoef;
					
					float fEnemyDamage = fDamage * fInvCoef;
					
					// Bosses scale only damage from the SHOOT source, using their own missile
					// coefficient.
					if ( enemy is FF_EnemyBoss && source == FF_ExplosionSource.SHOOT )
					{
						fEnemyDamage *= ((FF_BossPreset)enemy.m_enemyPreset).m_boss.m_fMissileDamageCoef;
					}
					
					m_enemyDamagePairArray[nNumEnemy].enemy    = enemy;
					m_enemyDamagePairArray[nNumEnemy].fDamage  = fEnemyDamage;
					nNumEnemy++;
					if ( nNumEnemy >= nVehiclesCount)
					{
						break;
					}
				}
			}
		}
		
		for ( int i = 0 ; i < nNumEnemy ; i++ )
		{
			m_enemyDamagePairArray[i].enemy.ApplyDamages( m_enemyDamagePairArray[i].fDamage );
		}
	}
	
	public bool ComputeDamageExplosionForPlayer( Vector3 explosionPosition, float fRange, float fDamage, float fPlayerVulnerability, FF_ExplosionSource source )
	{
		FF_CarGameplay playerVehicle;
		float fSqrRadius = ( fRange * fRange );
		float fSqrMagnitude;
		
		bool bPlayerHit = false;
		
		playerVehicle = GameSingleton.Instance.gameState.playerObj.GetComponent<FF_CarGameplay>();
		if ( playerVehicle != null )
		{
			fSqrMagnitude = ( explosionPosition - playerVehicle.gameObject.transform.position ).sqrMagnitude;
		
			// A distance of exactly zero counts as no hit. Player damage does not fall off with
			// distance; the falloff value only sets the shiver strength.
			if ( fSqrMagnitude > 0.0f && fSqrMagnitude <= fSqrRadius )
			{
				float fCoef    = fSqrMagnitude / fSqrRadius;
				float fInvCoef = 1.0f - fCoef;
				
				// Example: damage 100, vulnerability 0.5 and a difficulty coefficient of 0.8 give
				// 40. Sources other than these three keep only the vulnerability factor.
				fDamage *= fPlayerVulnerability;
				switch ( source )
				{
					case FF_ExplosionSource.ENEMY :
						fDamage *= playerVehicle.DifficultyPreset.m_fDamageCoefForEnemyExplosion;
						break; 
					case FF_ExplosionSource.SHOOT :
						fDamage *= playerVehicle.DifficultyPreset.m_fDamageCoefForShootExplosion;
						break; 
					case FF_ExplosionSource.OBSTACLE :
						fDamage *= playerVehicle.DifficultyPreset.m_fDamageCoefForObstacleExplosion;
						break; 
				}
				
				playerVehicle.AddDamages( fDamage );
				bPlayerHit     = true;

				StartCoroutine( playerVehicle.LaunchShiver( fInvCoef ) );
				playerVehicle.PlayDamageParticles();
			}
		}
		return bPlayerHit;
	}
	
	public IEnumerator StartComputeDamageExplosion( IVehicle selfVehicle, Vector3 explosionPosition, FF_ExplosionPreset preset )
	{
		FF_ExplosionSource source = preset.m_explosionSource;
		FF_ExplosionTarget target = FF_ExplosionTarget.ENEMY;
		float fRange = preset.m_fExplosionRange;
		float fDamage = preset.m_fExplosionDamage;
		float fPlayerVulnerability = preset.m_fExplosionPlayerVulnerability;
		
		float fTime  = 0.0f;
		// Enemies are damaged once, at the first frame. The player is tested every frame through
		// the start and continue phases.
		float fTimer = preset.m_fExplosionStartDuration + preset.m_fExplosionContinueDuration;
		ComputeDamageExplosion( selfVehicle, explosionPosition, fRange, fDamage, fPlayerVulnerability, source, target );
		target = FF_ExplosionTarget.PLAYER;
		while ( fTime < fTimer )
		{	
			// The first player hit ends the whole coroutine, so one explosion hurts the player at
			// most once.
			if( ComputeDamageExplosion( selfVehicle, explosionPosition, fRange, fDamage, fPlayerVulnerability, source, target ) )
				yield break;
			fTime += Time.deltaTime;
			yield return null;
		}
		
		fTime  = 0.0f;
		fTimer = preset.m_fExplosionEndDuration;
		while ( fTime < fTimer )
		{	
			// End phase: player damage decays linearly. With an end duration of 0.5 s, at t = 0.25
			// a hit deals half damage.
			float fInvRatio = 1.0f - fTime / fTimer; 
			if( ComputeDamageExplosion( selfVehicle, explosionPosition, fRange, fDamage * fInvRatio, fPlayerVulnerability, source, target ) )
				yield break;
			fTime += Time.deltaTime;
			yield return null;
		}
	}
	
	public void SetExplosionAlpha( FF_ExplosionType type, float fAlpha )
	{
		GetExplosionTypeManager( type ).SetExplosionAlpha( fAlpha );
	}
	public void SetExplosionSize( FF_ExplosionType type, float fSize )
	{
		GetExplosionTypeManager( type ).SetExplosionSize( fSize );
	}
	
	public GameObject AddExplosion( FF_ExplosionType type, Vector3 position )
	{
		// A null argument cannot be a Vector3, so this call resolves to the Transform overload and
		// the explosion gets no parent.
		return AddExplosion( type, position, null );
	}
	
	public GameObject AddExplosion( FF_ExplosionType type, Vector3 position, Vector3 v3Velocity )
	{
		return GetExplosionTypeManager( type ).AddExplosion( position, null, v3Velocity );
	}
	
	public GameObject AddExplosion( FF_ExplosionType type, Vector3 position, Transform parentTr )
	{
		return GetExplosionTypeManager( type ).AddExplosion( position, parentTr );
	}
	
	/// <summary>
	/// Linear search over the eight managers; returns null when no manager has that type.
	/// </summary>
	FF_ExplosionTypeManager GetExplosionTypeManager( FF_ExplosionType type )
	{
		foreach ( FF_ExplosionTypeManager typeManager in m_explosionsManager )
		{
			if ( typeManager.Type == type )
			{
				return typeManager;
			}
		}
		
		return null;
	}
}
