/*
 * Extends the enemy preset with boss tuning, grouped per attack pattern in serializable nested
 * classes so each group shows as its own section in the Unity inspector. CopyPreset copies the
 * base preset first, then each boss value into this instance's existing nested objects.
 */
using UnityEngine;

[System.Serializable]
public class FF_BossPreset : FF_EnemyPreset
{
	// Boss settings
	// ------------------------------------------
	public Boss m_boss = new Boss();
	
	[System.Serializable]
	public class Boss
	{
		public float m_fMissileDamageCoef;
		
		public float m_fDefaultHeight;
		
		public FF_EnemyBoss.EnemyBossAction[] m_actions;
		public int[] m_actionsFrequency;

		[System.Serializable]
		public class Sweep
		{
			public float m_fDelayBeforeSweep;
		}
		
		[System.Serializable]
		public class MineDrop
		{
			public float m_fFirstMineDropDelay;
			public float m_fMineDropDelay;
			public float m_fMineDropDuration;
			public float m_fMineLateralForce;
			public float m_fMineLateralOffset;
		}
		
		[System.Serializable]
		public class MissileWave
		{
			public int m_nMissiles;
		}



		[System.Serializable]
		public class BombDrop
		{
			public int m_nBombsToDrop;
		}

		[System.Serializable]
		public class EnemySpawn
		{
			public float[] m_fDelayBetweenEnemiesSpawn;
			
		}
		
		/// <summary>
		/// Each group is created together with the preset, so CopyPreset can write into it without
		/// a null check.
		/// </summary>
		public Sweep m_sweep = new Sweep();
		public MineDrop m_mineDrop = new MineDrop();
		public MissileWave m_missileWave = new MissileWave();
		public BombDrop m_bombDrop = new BombDrop();
		public EnemySpawn m_enemySpawn = new EnemySpawn();

	}
	
	/// <summary>
	/// The nested objects are kept and only their fields are overwritten, so references already
	/// held to m_boss or its groups stay valid.
	/// </summary>
	public void CopyPreset ( FF_BossPreset preset )
	{
		base.CopyPreset (preset);
		
		m_boss.m_fMissileDamageCoef = preset.m_boss.m_fMissileDamageCoef;
		
		m_boss.m_fDefaultHeight = preset.m_boss.m_fDefaultHeight;
		
		// Arrays are assigned by reference, so both presets share the same action and frequency
		// arrays and a change to an element in one shows in the other; m_fDelayBetweenEnemiesSpawn
		// below is shared the same way.
		m_boss.m_actions = preset.m_boss.m_actions;
		m_boss.m_actionsFrequency = preset.m_boss.m_actionsFrequency;

		// Mine Drop pattern
		m_boss.m_mineDrop.m_fFirstMineDropDelay = preset.m_boss.m_mineDrop.m_fFirstMineDropDelay;
		m_boss.m_mineDrop.m_fMineDropDelay = preset.m_boss.m_mineDrop.m_fMineDropDelay;
		m_boss.m_mineDrop.m_fMineDropDuration = preset.m_boss.m_mineDrop.m_fMineDropDuration;
		m_boss.m_mineDrop.m_fMineLateralForce = preset.m_boss.m_mineDrop.m_fMineLateralForce;
		m_boss.m_mineDrop.m_fMineLateralOffset = preset.m_boss.m_mineDrop.m_fMineLateralOffset;
		
		// Sweep pattern
		m_boss.m_sweep.m_fDelayBeforeSweep = preset.m_boss.m_sweep.m_fDelayBeforeSweep;

		m_boss.m_missileWave.m_nMissiles = preset.m_boss.m_missileWave.m_nMissiles;

		m_boss.m_bombDrop.m_nBombsToDrop = preset.m_boss.m_bombDrop.m_nBombsToDrop;

		m_boss.m_enemySpawn.m_fDelayBetweenEnemiesSpawn = preset.m_boss.m_enemySpawn.m_fDelayBetweenEnemiesSpawn;

	}
}
