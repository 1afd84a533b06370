/*
 * Holds difficulty values set in the inspector: the starting missile count, score rewards, damage
 * coefficients for each collision type and fixed damage amounts. CopyPreset overwrites all of them
 * from another preset.
 */
using UnityEngine;
/// <summary>
/// This attribute applies to FF_DifficultyPreset below; the blank line in between does not detach
/// it.
/// </summary>
[System.Serializable]

public class FF_DifficultyPreset : MonoBehaviour
{
	// Player settings
	// ------------------------------------------
	public int m_nStartingMissileCount;

	// Score settings
	// ------------------------------------------
	public int m_nScoreByLifePercent;
	public int m_nScoreByTimeBonusInSecond;
	public int m_nScoreMaxForBonusTime;
	public int m_nScoreByRemainingMissiles;
	public int m_nScoreForDistanceToBossReached;
	public int m_nScoreBonusPrecisionPercent;

	// Damages settings
	// ------------------------------------------
	// Coefficient régissant les dégâts suivant le type de collision
	public float m_fDamageCoefForEnemyContact;
	public float m_fDamageCoefForEnemyExplosion;
	public float m_fDamageCoefForShootContact;
	public float m_fDamageCoefForShootExplosion;	
	public float m_fDamageCoefForObstacleContact;
	public float m_fDamageCoefForObstacleExplosion;

	// Crash ou Esquive patrouille
	public float m_fCrashDamages;
	public float m_fDodgeDamages;
	public float m_fDodgeDamagesDelayMin;
	
	// Contact avec un enemi
	public float m_fEnemyContactDamages;
	
	/// <summary>
	/// Copies each of the sixteen fields one by one, and all of them are value types, so the two
	/// presets stay independent afterwards. A field added to the class needs its own line here, or
	/// it keeps its old value after a copy.
	/// </summary>
	public void CopyPreset ( FF_DifficultyPreset preset )
	{
		m_nStartingMissileCount = preset.m_nStartingMissileCount;
		
		m_nScoreByLifePercent = preset.m_nScoreByLifePercent;
		m_nScoreByTimeBonusInSecond = preset.m_nScoreByTimeBonusInSecond;
		m_nScoreMaxForBonusTime = preset.m_nScoreMaxForBonusTime;
		m_nScoreByRemainingMissiles = preset.m_nScoreByRemainingMissiles;
		m_nScoreForDistanceToBossReached = preset.m_nScoreForDistanceToBossReached;
		m_nScoreBonusPrecisionPercent = preset.m_nScoreBonusPrecisionPercent;
		
		// The coefficients are copied in their declared order, contact and then explosion for each
		// source.
		m_fDamageCoefForEnemyContact = preset.m_fDamageCoefForEnemyContact;
		m_fDamageCoefForEnemyExplosion = preset.m_fDamageCoefForEnemyExplosion;
		m_fDamageCoefForShootContact = preset.m_fDamageCoefForShootContact;
		m_fDamageCoefForShootExplosion = preset.m_fDamageCoefForShootExplosion;
		m_fDamageCoefForObstacleContact = preset.m_fDamageCoefForObstacleContact;
		m_fDamageCoefForObstacleExplosion = preset.m_fDamageCoefForObstacleExplosion;
		
		m_fCrashDamages = preset.m_fCrashDamages;
		
		m_fDodgeDamages = preset.m_fDodgeDamages;
		m_fDodgeDamagesDelayMin = preset.m_fDodgeDamagesDelayMin;
		
		m_fEnemyContactDamages = preset.m_fEnemyContactDamages;
		
	}
}
