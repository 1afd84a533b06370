/*
 * A single AssetHolder asset is loaded from Resources on the first get() call and cached in a
 * static field, so every later call returns the same object. Its getters hand out the prefabs,
 * presets, materials and clips assigned to its public fields. Most getters index an array
 * directly, either by an int or by an enum cast to int, and perform no bounds checks of their own.
 * An index outside an array throws IndexOutOfRangeException.
 */
using UnityEngine;

// The prefabs, presets and assets the game hands out; a Resources asset named "AssetHolder"
public class AssetHolder : ScriptableObject
{
	/// <summary>
	/// Shared by all callers of get(); it stays null until a load succeeds.
	/// </summary>
	private static AssetHolder s_instance = null;

	// Cars, indexed by car
	public GameObject[] m_playableCarArray;
	public GameObject[] m_menuCarArray;
	public StickerSet[] m_stickerSetArray;		// car * m_nStickerCountPerCar + sticker
	/// <summary>
	/// Stride of m_stickerSetArray, so each car owns this many consecutive entries; with 5, car 2
	/// sticker 3 reads entry 2 * 5 + 3 = 13.
	/// </summary>
	public int m_nStickerCountPerCar = 5;
	public Clips[] m_carClipsArray;

	// Races and tracks
	public FF_TrackPreset[] m_trackPresetArray;	// indexed by conflict
	public RaceConfig[] m_freeRunConfigArray;	// indexed by race
	public CupConfig[] m_cupConfigArray;
	public GameObject[] m_trackConfigArray;		// indexed by TrackID, each holds a TrackConfig
	public FF_DifficultyPreset[] m_difficultyPresetArray;
	public AudioClip[] m_ambianceSoundArray;		// indexed by CLIP_AMBIANCE
	public Material[] m_trackMaterialArray;		// 0 sand, 1 concrete, 2 desert sand, 3 grass, 4 mountain, 5 snow, 6 road, 7 tunnel, 8 invisible wall, 9 slide wall
	public PhysicMaterial m_wallMaterial;
	public GameObject[] m_borderPropsArray;		// indexed by Props

	// Race scene
	public GameObject Camera_Prefab;
	public GameObject Hud_Prefab;
	public GameObject m_soundBox;				// holds a SoundBox
	public GameObject m_finishLine;
	public GameObject m_hardShadowPrefab;
	public GameObject m_projShadowPrefab;
	public GameObject m_softShadowPrefab;
	public GameObject m_skidmarksPrefab;
	public GameObject m_splinterPrefab;
	public GameObject[] m_textEffectPrefabArray;	// indexed by FF_TextEffectType

	// Enemies, obstacles, shoots, explosions
	public GameObject[] m_enemyArray;			// indexed by FF_EnemyType
	public GameObject m_aiPrefab;
	public FF_EnemyPreset[] m_enemyPresetArray;	// indexed by FF_EnemyType
	public FF_ShootPreset[] m_shootPresetArray;	// indexed by FF_EnemyType
	/// <summary>
	/// Three entries per conflict, for example conflict 4 at difficulty 2 reads entry 14.
	/// </summary>
	public FF_BossPreset[] m_bossPresetArray;	// conflict * 3 + difficulty
	public GameObject[] m_obstacleArray;		// indexed by FF_ObstacleType
	public FF_ObstaclePreset[] m_obstaclePresetArray;
	public Material m_tankTruckBurnedMat;
	public GameObject[] m_shootPrefabArray;		// indexed by FF_ShootPrefab
	public GameObject m_smokeParticlesPrefab;
	public GameObject[] m_explosionArray;		// indexed by FF_ExplosionType
	//----------------------------------------------
	public static AssetHolder get()
	{
		// Unity's overloaded == also treats a destroyed asset as null. If the asset is not found,
		// Resources.Load gives null and the load is tried again on the next call.
		if (s_instance == null)
		{
			// The as cast gives null rather than throwing if the loaded object is not an
			// AssetHolder.
			s_instance = Resources.Load("AssetHolder", typeof(AssetHolder)) as AssetHolder;
		}
		return s_instance;
	}
	//----------------------------------------------
	public int GetCarCount() { return m_playableCarArray.Length; }
	public GameObject GetPlayable_Car(int nCar) { return m_playableCarArray[nCar]; }
	public GameObject GetMenu_Car(int nCar) { return m_menuCarArray[nCar]; }
	/// <summary>
	/// Combines car and sticker into one flat index using m_nStickerCountPerCar as the stride.
	/// </summary>
	public StickerSet GetStickerSet(int nCar, int nSticker) { return m_stickerSetArray[nCar * m_nStickerCountPerCar + nSticker]; }
	public int GetCarClipsArrayLength() { return m_carClipsArray.Length; }
	public Clips GetCarClipsArray(int nCar) { return m_carClipsArray[nCar]; }

	public FF_TrackPreset GetTrackPreset(int nConflict) { return m_trackPresetArray[nConflict]; }
	/// <summary>
	/// The track count is the number of free-run configs, not the length of m_trackPresetArray.
	/// </summary>
	public int GetTrackCount() { return m_freeRunConfigArray.Length; }
	public RaceConfig GetFreeRunConfig(int nRace) { return m_freeRunConfigArray[nRace]; }
	public int GetCupCount() { return m_cupConfigArray.Length; }
	public CupConfig GetCupConfig(int nCup) { return m_cupConfigArray[nCup]; }
	/// <summary>
	/// The enum's underlying value is used directly as the array index.
	/// </summary>
	public GameObject GetTrackConfig(TrackID trackId) { return m_trackConfigArray[(int)trackId]; }
	public FF_DifficultyPreset GetDifficultyPreset(int nDifficulty) { return m_difficultyPresetArray[nDifficulty]; }
	public AudioClip GetAmbianceSound(int nAmbiance) { return m_ambianceSoundArray[nAmbiance]; }
	public Material GetMaterialTrack(int nIdx) { return m_trackMaterialArray[nIdx]; }
	public PhysicMaterial GetWallMaterial() { return m_wallMaterial; }
	public GameObject GetBorder_Props(int nProps) { return m_borderPropsArray[nProps]; }

	public GameObject GetSoundBox() { return m_soundBox; }
	public GameObject GetFinishLine() { return m_finishLine; }
	public GameObject GetHardShadowPrefab() { return m_hardShadowPrefab; }
	public GameObject GetProjShadowPrefab() { return m_projShadowPrefab; }
	public GameObject GetSoftShadowPrefab() { return m_softShadowPrefab; }
	public GameObject GetSkidmarksPrefab() { return m_skidmarksPrefab; }
	public GameObject GetSplinterPrefab() { return m_splinterPrefab; }
	public GameObject GetTextEffectPrefab(int nType) { return m_textEffectPrefabArray[nType]; }

	public GameObject GetEnemy(FF_EnemyType type) { return m_enemyArray[(int)type]; }
	public GameObject GetAIPrefab() { return m_aiPrefab; }
	/// <summary>
	/// Takes a plain int, so callers holding an FF_EnemyType must cast it themselves.
	/// </summary>
	public FF_EnemyPreset GetEnemyPreset(int nPreset) { return m_enemyPresetArray[nPreset]; }
	public FF_ShootPreset GetShootPreset(int nPreset) { return m_shootPresetArray[nPreset]; }
	/// <summary>
	/// Expects the already combined conflict * 3 + difficulty index described at m_bossPresetArray.
	/// </summary>
	public FF_BossPreset GetBossPreset(int nPreset) { return m_bossPresetArray[nPreset]; }
	public GameObject GetObstacle(int nType) { return m_obstacleArray[nType]; }
	public FF_ObstaclePreset GetObstaclePreset(int nType) { return m_obstaclePresetArray[nType]; }
	public Material GetTankTruckBurnedMat() { return m_tankTruckBurnedMat; }
	public GameObject GetShootPrefab(FF_ShootPrefab type) { return m_shootPrefabArray[(int)type]; }
	public GameObject GetSmokeParticlesPrefab() { return m_smokeParticlesPrefab; }
	/// <summary>
	/// Indexed by the enum's numeric value, like the other enum getters.
	/// </summary>
	public GameObject GetExplosion(FF_ExplosionType type) { return m_explosionArray[(int)type]; }
}
