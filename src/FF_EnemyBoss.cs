/*
 * The boss of a conflict: it holds its height above the road and keeps running its attack patterns,
 * each chosen at random from the preset's actions weighted by their frequencies: a sweep across the
 * road, a drop of mines behind it, a wave of missiles or a drop of bombs on the player. When its life
 * runs out (AICollider) it escapes: it climbs away, the race ends and the escape counts for the
 * conflict's win. Its preset is an FF_BossPreset chosen by conflict and difficulty.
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

	public FF_BossPreset m_bossPreset = null;
	bool m_bIsEscaping = false;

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
		// the boss presets are indexed by conflict and difficulty, its shots by type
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

		m_shoots = m_interpolateRoot.gameObject.AddComponent<FF_ShootsBase>();
		m_shoots.m_type					= FF_ShootType.MISSILE;
		m_shoots.m_nShootCountMax		= 10;
		m_shoots.m_sShootLayerName		= "EnemyShoot";
		m_shoots.m_v3ShootOffset		= Vector3.up;
		m_shoots.m_shootPreset			= m_shootPreset;
		m_shoots.m_shootPrefab			= FF_ShootPrefab.MISSILE;
		m_shoots.m_shootSource			= FF_ShootSource.ENEMY;
		m_shoots.m_ownerObj				= gameObject;
		if (m_shootPreset != null) {
			m_shoots.m_fShootDamage		= m_shootPreset.m_fFireDamage;
			m_shoots.m_fShootDelay		= m_shootPreset.m_fFireDelay;
			m_shoots.m_fShootSpeed		= m_shootPreset.m_fFireSpeed;
			m_shoots.m_fShootPrecision	= m_shootPreset.m_fFirePrecision;
		}
		GameSingleton.Instance.gameState.m_bBossSpawned = true;
		StartCoroutine(PatternLoop());
	}
	//-------------------------------------------------------------------------
	IEnumerator PatternLoop()
	{
		yield return new WaitForSeconds(1f);
		while (!m_bIsEscaping && m_bossPreset != null && m_playerCar != null) {
			switch (ChooseAction()) {
			case EnemyBossAction.SWEEP:			yield return StartCoroutine(Sweep()); break;
			case EnemyBossAction.MINE_DROP:		yield return StartCoroutine(MineDrop()); break;
			case EnemyBossAction.MISSILE_WAVE:	yield return StartCoroutine(Fire(FF_ShootType.MISSILE, m_bossPreset.m_boss.m_missileWave.m_nMissiles)); break;
			case EnemyBossAction.BOMB_DROP:		yield return StartCoroutine(Fire(FF_ShootType.BOMB, m_bossPreset.m_boss.m_bombDrop.m_nBombsToDrop)); break;
			default:							yield return new WaitForSeconds(1f); break;
			}
		}
	}
	//-------------------------------------------------------------------------
	EnemyBossAction ChooseAction()
	{
		FF_BossPreset.Boss boss = m_bossPreset.m_boss;
		if (boss.m_actions == null || boss.m_actions.Length == 0)
			return EnemyBossAction.MISSILE_WAVE;
		int nTotal = 0;
		for (int i = 0; i < boss.m_actions.Length; ++i)
			nTotal += Frequency(i);
		int nDraw = Random.Range(0, Mathf.Max(1, nTotal));
		for (int i = 0; i < boss.m_actions.Length; ++i) {
			nDraw -= Frequency(i);
			if (nDraw < 0)
				return boss.m_actions[i];
		}
		return boss.m_actions[0];
	}

	int Frequency(int i)
	{
		int[] freq = m_bossPreset.m_boss.m_actionsFrequency;
		return (freq != null && i < freq.Length) ? Mathf.Max(0, freq[i]) : 1;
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
	}
	//-------------------------------------------------------------------------
	IEnumerator MineDrop()
	{
		FF_BossPreset.Boss.MineDrop mine = m_bossPreset.m_boss.m_mineDrop;
		yield return new WaitForSeconds(mine.m_fFirstMineDropDelay);
		float fEnd = Time.time + mine.m_fMineDropDuration;
		while (Time.time < fEnd && !m_bIsEscaping) {
			Vector3 v3Pos = m_interpolateRoot.position + m_v3RoadRightDir * Random.Range(-mine.m_fMineLateralOffset, mine.m_fMineLateralOffset);
			FF_BossMineObstacle mineObj = FF_ObstacleFactory.CreateObstacle(FF_ObstacleType.BOSSMINE, v3Pos) as FF_BossMineObstacle;
			if (mineObj != null) {
				mineObj.Init(m_v3RoadRightDir, mine.m_fMineLateralForce);
				mineObj.SetRotation(Random.rotation);
			}
			yield return new WaitForSeconds(Mathf.Max(0.1f, mine.m_fMineDropDelay));
		}
	}
	//-------------------------------------------------------------------------
	IEnumerator Fire(FF_ShootType type, int nCount)
	{
		if (m_shoots == null)
			yield break;
		m_shoots.m_type = type;
		for (int i = 0; i < nCount && !m_bIsEscaping; ++i) {
			m_shoots.m_v3ShootTarget = (type == FF_ShootType.BOMB) ? m_interpolateRoot.position + Vector3.down : m_playerCar.m_interpolateRoot.position;
			if (m_shoots.CanShoot())
				m_shoots.Shoot();
			yield return new WaitForSeconds(Mathf.Max(0.2f, m_shoots.m_fShootDelay));
		}
	}
	//-------------------------------------------------------------------------
	public IEnumerator Escape()
	{
		if (m_bIsEscaping)
			yield break;
		m_bIsEscaping = true;
		GameSingleton.Instance.context.isBossEscaped = true;
		if (m_shoots != null)
			m_shoots.SetActive(false);
		float fEnd = Time.time + 3f;
		while (Time.time < fEnd && m_aiBrain != null) {
			m_aiBrain.Steering.m_fTargetHeight += 20f * Time.deltaTime;
			yield return null;
		}
		GameSingleton.Instance.gameState.m_bEndOfRace = true;
		Destroy();
	}
}
