/*
 * Holds tuning values that other code reads; its only logic is GetPropIndices, which picks the
 * prop list for a track environment. Many of the arrays are indexed by another value: star counts
 * by garage element, the track and conflict arrays by race and by conflict, and the AI levels by
 * DifficultyLevel.
 */
using UnityEngine;

// Game tuning; a Resources asset named "GameConfig"
public class GameConfig : ScriptableObject
{
	// Stars needed to unlock each garage element
	public int[] BrakeLightsStarToUnlock = { 0, 2, 5, 9, 14, 20 };
	/// <summary>
	/// Each value is the star total at which the element of that index unlocks; 0 means it is open
	/// from the start.
	/// </summary>
	public int[] UpgradeStarToUnlock = { 1, 4, 8, 12 };
	public int[] StickerStarToUnlock = { 0, 3, 7, 11, 16 };

	// race -> conflict, and conflict -> race
	public int[] trackOrderArray = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 };
	/// <summary>
	/// The two maps have to stay inverse of each other, so that
	/// conflictToTrackArray[trackOrderArray[r]] gives r back; with the defaults, race 3 is conflict
	/// 3.
	/// </summary>
	public int[] conflictToTrackArray = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 };

	// Names of the default high scores
	public string[] m_sScoreNameArray = { "Ace", "Blaze", "Cobra", "Dusty", "Eagle", "Fury", "Ghost", "Hawk", "Iron", "Jinx", "Kilo", "Lynx" };

	public Color m_userScoreColor = new Color(1.0f, 0.8f, 0.0f, 1.0f);
	public Color m_aiScoreColor = Color.white;
	public Color m_difficultyColor = new Color(1.0f, 0.5f, 0.0f, 1.0f);
	public Color m_warningColor = Color.red;
	// alpha is the maximum alpha of the range explosion sphere
	public Color explosionNoDamageColor = new Color(0.3f, 0.6f, 1.0f, 0.3f);
	public Color explosionWithDamageColor = new Color(1.0f, 0.2f, 0.0f, 0.5f);

	// Road props
	public int visiblePropsSegmentCount = 3;
	public int propsCountPerSegment = 30;
	/// <summary>
	/// The iOS pair keeps the same three visible segments but halves the props per segment, 15
	/// instead of 30.
	/// </summary>
	public int visiblePropsSegmentCountiOS = 3;
	public int propsCountPerSegmentiOS = 15;
	public Props[] m_beachProps = { Props.Palm01, Props.Palm02, Props.Palm03, Props.Bush01 };
	public Props[] m_cityProps = { Props.Tree01, Props.Tree02, Props.Bush01 };
	public Props[] m_countryProps = { Props.Tree01, Props.Tree02, Props.Tree03, Props.Tree04, Props.Bush01 };
	public Props[] m_desertProps = { Props.Cactus01, Props.Cactus02, Props.Cactus03, Props.Bush01 };
	public Props[] m_mountainProps = { Props.Tree03, Props.Tree04, Props.Bush01 };

	public float truckCash = 1000.0f;
	public float m_fTextEffectSizeFactor = 1.0f;
	public float bossDelayBeforeEscape = 3.0f;
	public float bossDelayAfterEscape = 5.0f;

	// Car
	public float flyingHeightMax = 12.0f;
	public float flyingHeightMaxInTunnel = 5.0f;
	public float driftSmokeMinAngle = 15.0f;
	public float driftSmokeMaxTime = 2.0f;
	public float driftSmokeAmountThreshold = 0.3f;

	public LayerMask playerLayerMask = LayerMask.GetMask("PlayerTrigger", "PlayerCarRenderer");
	public LayerMask obstaclesLayerMask = LayerMask.GetMask("Decor");	// the obstacle factory's layer

	// AI levels, indexed by DifficultyLevel, and the data of each level
	public int[] AIDifficultyStartLevel = { 0, 1, 2 };
	/// <summary>
	/// Each start and end level indexes AIBrainLevels, so each one must stay below its length of
	/// four; by default the third difficulty goes from level 2 to level 3.
	/// </summary>
	public int[] AIDifficultyEndLevel = { 1, 2, 3 };
	public AIBrainLevelData[] AIBrainLevels = { new AIBrainLevelData(), new AIBrainLevelData(), new AIBrainLevelData(), new AIBrainLevelData() };
	//----------------------------------------------
	public Props[] GetPropIndices(TrackEnvironment environment)
	{
		switch (environment)
		{
			case TrackEnvironment.Beach: return m_beachProps;
			case TrackEnvironment.City: return m_cityProps;
			case TrackEnvironment.Desert: return m_desertProps;
			case TrackEnvironment.Mountain: return m_mountainProps;
			// Any environment without its own case gets m_countryProps.
			default: return m_countryProps;
		}
	}
}
