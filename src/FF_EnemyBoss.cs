/*
 * The boss of a conflict. It appears ahead of the player when he crosses the finish line (the distance to the boss
 * reaches 0), made by FF_EnemyFactory as an FF_EnemyType.BOSS. Its preset is the FF_BossPreset of the
 * conflict and difficulty (conflict * 3 + difficulty). It holds its height over the road and keeps a little ahead
 * of the player. Once the player is within its detect range it fights for m_fStateDuration seconds, running its
 * patterns one after the other, each drawn from the preset's actions weighted by their frequencies: a sweep across
 * the road, mines dropped behind it, a wave of missiles, bombs dropped, enemies called in. When the fight time is
 * over, or when its life runs out (AICollider), it escapes: it climbs away for GameConfig.bossDelayBeforeEscape
 * seconds, then the race ends with the boss escaped.
 */
using UnityEngine;
using System.Collections;

public class FF_EnemyBoss : FF_EnemyBase
{
	public enum EnemyBossAction
	{
		SWEEP,
		MINE_DROP,
		MISSILE_WAVE,
		BOMB_DROP,
		ENEMY_SPAWN,
		Count
	};

	const float DISTANCE_AHEAD = 30f;	// metres kept ahead of the player

	public FF_BossPreset m_bossPreset = null;
	FF_ShootsBase m_bombs = null;
	bool m_bIsEscaping = false;

	//-------------------------------------------------------------------------
	// The finish line is the boss's place: when the player crosses it, the boss appears ahead of him.
	public static void OnFinishLine(int nID)
	{
		GameState gameState = GameSingleton.Instance.gameState;
		if (nID != 0 || gameState.m_bBossSpawned)
			return;
		Debug.Log("Boss appears at the finish line");
		FF_CarGameplay playerCar = gameState.playerObj.GetComponent<FF_CarGameplay>();
		Transform tr = playerCar.m_interpolateRoot;
		FF_EnemyData data = new FF_EnemyData();
		data.m_type = FF_EnemyType.BOSS;
		float fPathIndex = playerCar.GetComponent<VehicleAdapter>().Position.z + DISTANCE_AHEAD * GameSingleton.Instance.pathAdapter.meter2VisualPathIndex;
		FF_EnemyFactory.CreateEnemy(data, playerCar, null, fPathIndex, tr.position + tr.forward * DISTANCE_AHEAD, tr.rotation, "Boss");
	}
	//-------------------------------------------------------------------------
	public override void SetPreset(int nNumPreset)
	{
		if (m_aiInstance == null)
			return;
		FF_BossPreset bossPreset = AssetHolder.get().GetBossPreset(nNumPreset);
		if (bossPreset != null) {
			m_bossPreset = m_aiInstance.AddComponent<FF_BossPreset>();
			m_bossPreset.CopyPreset(bossPreset);
			m_enemyPreset = m_bossPreset;
			m_fHeightOnRoad = m_bossPreset.m_boss.m_fDefaultHeight;
		}
		// the boss presets go by conflict and difficulty, its shoot preset by type
		FF_ShootPreset shootPreset = AssetHolder.get().GetShootPreset((int)FF_EnemyType.BOSS);
		if (shootPreset != null) {
			m_shootPreset = m_aiInstance.AddComponent<FF_ShootPreset>();
			m_shootPreset.CopyPreset(shootPreset);
		}
	}
	//-------------------------------------------------------------------------
	public override void CreateAIBrain()
	{
		base.CreateAIBrain();
		SetSkirtObstacles(false);
		m_shoots = AddShoots(FF_ShootType.MISSILE, 10);
		m_bombs = AddShoots(FF_ShootType.BOMB, 5);
		GameSingleton.Instance.gameState.m_bBossSpawned = true;
	}

	FF_ShootsBase AddShoots(FF_ShootType type, int nCount)
	{
		FF_ShootsBase shoots = m_interpolateRoot.gameObject.AddComponent<FF_ShootsBase>();
		shoots.m_type				= type;
		shoots.m_nShootCountMax		= nCount;
		shoots.m_sShootLayerName	= "EnemyShoot";
		shoots.m_v3ShootOffset		= Vector3.up;
		shoots.m_shootPreset		= m_shootPreset;
		shoots.m_shootPrefab		= FF_ShootPrefab.MISSILE;
		shoots.m_shootSource		= FF_ShootSource.ENEMY;
		shoots.m_ownerObj			= gameObject;
		if (m_shootPreset != null) {
			shoots.m_fShootDamage			= m_shootPreset.m_fFireDamage;
			shoots.m_fShootDelay			= m_shootPreset.m_fFireDelay;
			shoots.m_fShootSpeed			= m_shootPreset.m_fFireSpeed;
			shoots.m_fShootMagnetization	= m_shootPreset.m_fFireMagnetization;
			shoots.m_fShootPrecision		= m_shootPreset.m_fFirePrecision;
		}
		return shoots;
	}
	//-------------------------------------------------------------------------
	protected override void Start()
	{
		base.Start();
		StartCoroutine(Fight());
	}
	//-------------------------------------------------------------------------
	protected override void Update()
	{
		base.Update();
		if (m_visualTransform == null || m_aiBrain == null)
			return;
		// keep ahead of the player at its speed; escaping, climb and speed away
		float fMeter2Path = GameSingleton.Instance.pathAdapter.meter2VisualPathIndex;
		float fSpeed = m_enemyPreset.m_fMaxSpeed * 2f;
		if (m_bIsEscaping) {
			m_aiBrain.Steering.m_fTargetHeight += 10f * Time.deltaTime;
		} else {
			float fAhead = -m_aiBrain.GetPlayerDistance2D() / fMeter2Path;
			fSpeed = Mathf.Clamp(GetPlayerSpeed() / fMeter2Path + DISTANCE_AHEAD - fAhead, m_enemyPreset.m_fMinSpeed, m_enemyPreset.m_fMaxSpeed);
		}
		m_aiBrain.SetMaxSpeed(fSpeed * fMeter2Path);
	}
	//-------------------------------------------------------------------------
	IEnumerator Fight()
	{
		yield return null;
		while (m_playerCar != null && m_fDistanceToPlayerCar > m_enemyPreset.m_fDetectRange)
			yield return null;
		float fEnd = Time.time + m_enemyPreset.m_fStateDuration;
		while (!m_bIsEscaping && Time.time < fEnd) {
			FF_BossPreset.Boss boss = m_bossPreset.m_boss;
			switch (ChooseAction()) {
			case EnemyBossAction.SWEEP:			yield return StartCoroutine(Sweep()); break;
			case EnemyBossAction.MINE_DROP:		yield return StartCoroutine(MineDrop()); break;
			case EnemyBossAction.MISSILE_WAVE:	yield return StartCoroutine(Fire(m_shoots, boss.m_missileWave.m_nMissiles)); break;
			case EnemyBossAction.BOMB_DROP:		yield return StartCoroutine(Fire(m_bombs, boss.m_bombDrop.m_nBombsToDrop)); break;
			case EnemyBossAction.ENEMY_SPAWN:	yield return StartCoroutine(SpawnEnemies()); break;
			default:							yield return new WaitForSeconds(1f); break;
			}
		}
		StartCoroutine(Escape());
	}
	//-------------------------------------------------------------------------
	EnemyBossAction ChooseAction()
	{
		FF_BossPreset.Boss boss = m_bossPreset.m_boss;
		int nTotal = 0;
		for (int i = 0; i < boss.m_actions.Length; ++i)
			nTotal += boss.m_actionsFrequency[i];
		int nDraw = Random.Range(0, nTotal);
		for (int i = 0; i < boss.m_actions.Length; ++i) {
			nDraw -= boss.m_actionsFrequency[i];
			if (nDraw < 0)
				return boss.m_actions[i];
		}
		return EnemyBossAction.Count;
	}
	//-------------------------------------------------------------------------
	IEnumerator Sweep()
	{
		yield return new WaitForSeconds(m_bossPreset.m_boss.m_sweep.m_fDelayBeforeSweep);
		float fSide = (GetPlayerLaneIndex() < m_fLaneIndex) ? -1f : 1f;
		ChangeLaneIndex(fSide * GetMaxOffsetLaneIndex(), 0.5f);
		yield return new WaitForSeconds(2f);
		ChangeLaneIndex(-fSide * GetMaxOffsetLaneIndex(), 0.5f);
		yield return new WaitForSeconds(2f);
		ChangeLaneIndex(0f, 0.5f);
	}
	//-------------------------------------------------------------------------
	IEnumerator MineDrop()
	{
		FF_BossPreset.Boss.MineDrop mine = m_bossPreset.m_boss.m_mineDrop;
		yield return new WaitForSeconds(mine.m_fFirstMineDropDelay);
		float fEnd = Time.time + mine.m_fMineDropDuration;
		while (Time.time < fEnd && !m_bIsEscaping) {
			Vector3 v3Pos = m_interpolateRoot.position + m_interpolateRoot.right * Random.Range(-mine.m_fMineLateralOffset, mine.m_fMineLateralOffset);
			FF_BossMineObstacle mineObj = FF_ObstacleFactory.CreateObstacle(FF_ObstacleType.BOSSMINE, v3Pos) as FF_BossMineObstacle;
			if (mineObj != null) {
				mineObj.Init(m_interpolateRoot.right, mine.m_fMineLateralForce);
				mineObj.SetRotation(Random.rotation);
			}
			yield return new WaitForSeconds(mine.m_fMineDropDelay);
		}
	}
	//-------------------------------------------------------------------------
	IEnumerator Fire(FF_ShootsBase shoots, int nCount)
	{
		for (int i = 0; i < nCount && !m_bIsEscaping; ++i) {
			shoots.m_v3ShootTarget = (shoots == m_bombs) ? m_interpolateRoot.position + Vector3.down : ComputePlayerTarget();
			shoots.Shoot();
			PlaySFX(shoots == m_bombs ? CLIP.SHOOT_BOMB : CLIP.SHOOT_MISSILE, 1f);
			yield return new WaitForSeconds(shoots.m_fShootDelay);
		}
	}
	//-------------------------------------------------------------------------
	IEnumerator SpawnEnemies()
	{
		foreach (float fDelay in m_bossPreset.m_boss.m_enemySpawn.m_fDelayBetweenEnemiesSpawn) {
			yield return new WaitForSeconds(fDelay);
			if (m_bIsEscaping)
				yield break;
			FF_EnemyData data = new FF_EnemyData();
			data.m_type = (FF_EnemyType)Random.Range(0, (int)FF_EnemyType.BOSS);
			data.m_fRoadPos = Random.Range(-GetMaxOffsetLaneIndex(), GetMaxOffsetLaneIndex());
			data.m_fHeightPos = 2f;
			FF_EnemyFactory.CreateEnemy(data, m_playerCar, m_aiInstance.transform.parent, m_aiBrain.Steering.Position.z,
				m_interpolateRoot.position, m_interpolateRoot.rotation, "BossMinion");
		}
	}
	//-------------------------------------------------------------------------
	public IEnumerator Escape()
	{
		if (m_bIsEscaping)
			yield break;
		m_bIsEscaping = true;
		Debug.Log("Boss escapes");
		GameSingleton.Instance.context.isBossEscaped = true;
		yield return new WaitForSeconds(GameSingleton.Instance.config.bossDelayBeforeEscape);
		GameSingleton.Instance.gameState.m_bEndOfRace = true;
		Destroy();
	}
	//-------------------------------------------------------------------------
	public override void Destroy()
	{
		// not dropped when left behind (FF_EnemyBase): it catches up, and goes once the race is over (Escape ends it)
		if (!GameSingleton.Instance.gameState.m_bEndOfRace)
			return;
		if (m_bombs != null)
			Destroy(m_bombs);
		base.Destroy();
	}
}
