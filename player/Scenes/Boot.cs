// Scene content: the first scene (GameSingleton with its Loading screen, the logos), the "Loading" scene,
// and the Resources assets "AssetHolder" and "GameConfig" with the sound box.
using UnityEngine;

namespace Player
{
	public static partial class Content
	{
		static partial void RegisterBoot()
		{
			Runtime.RegisterScene(FIRST_SCENE, BuildLogos);
			Runtime.RegisterScene("Loading", () => { });
			Runtime.RegisterResource("AssetHolder", BuildAssetHolder);
			Runtime.RegisterResource("GameConfig", () => ScriptableObject.CreateInstance<GameConfig>());
		}

		static void BuildLogos()
		{
			GameObject singleton = Obj("GameSingleton");
			singleton.AddComponent<GameSingleton>().loading = BuildLoadingScreen(singleton.transform);

			GameObject logos = Obj("Logos");
			Logos script = logos.AddComponent<Logos>();
			script.m_sNextScene = "menu";
			script.m_sNextScene_iOS = "menu";
			script.m_sprites = new Sprite[] { Sprite<Sprite>("Logo_Studio", logos.transform), Sprite<Sprite>("Logo_Publisher", logos.transform) };
		}

		// The Loading screen: its own GUI camera (it outlives the scenes), gauge, percent, tip, title, click text, and
		// the race info boxes (label parents).
		static Loading BuildLoadingScreen(Transform parent)
		{
			GameObject go = Obj("Loading", parent);
			Loading loading = go.AddComponent<Loading>();
			GuiCamera("LoadingCamera", go.transform);
			loading.m_slider = Sprite<UISlider>("Gauge", go.transform);
			loading.m_loadingText = Text("Title", go.transform);
			loading.m_percentText = Text("Percent", go.transform);
			loading.m_tipText = Text("Tip", go.transform);
			loading.m_clickText = Text("Click", go.transform);
			loading.m_conflictText = Text("Value", Obj("ConflictBox", go.transform).transform);
			loading.m_highScoreText = Text("Value", Obj("HighScoreBox", go.transform).transform);
			loading.m_startScoreText = Text("Value", Obj("StarScoreBox", go.transform).transform);
			loading.m_faderSprite = Sprite<Sprite>("Fader", go.transform);
			return loading;
		}

		static Object BuildAssetHolder()
		{
			AssetHolder holder = ScriptableObject.CreateInstance<AssetHolder>();
			holder.name = "AssetHolder";
			GameObject soundBox = Obj("SoundBox");
			SoundBox box = soundBox.AddComponent<SoundBox>();
			box.acSFX = new AudioClip[(int)SFX.Count];
			for (int i = 0; i < box.acSFX.Length; ++i)
			{
				box.acSFX[i] = new AudioClip();
				box.acSFX[i].name = ((SFX)i).ToString();
			}
			holder.m_soundBox = soundBox;
			FillBootAssets(holder);
			FillMenuAssets(holder);
			FillRaceAssets(holder);
			FillCombatAssets(holder);
			FillBossAssets(holder);
			return holder;
		}

		// Per conflict: the score for a star at each difficulty (the high-score tables are seeded from GameConfig's names).
		static readonly int[][] s_starScores =
		{
			new int[] { 6000, 8000, 10000 }, new int[] { 6500, 8500, 10500 }, new int[] { 7000, 9000, 11000 },
			new int[] { 7500, 9500, 11500 }, new int[] { 8000, 10000, 12000 }, new int[] { 8500, 10500, 12500 },
			new int[] { 9000, 11000, 13000 }, new int[] { 9500, 11500, 13500 }, new int[] { 10000, 12000, 14000 },
			new int[] { 10500, 12500, 14500 },
		};

		// The save's assets: a track preset per conflict, a free-run race per track, a preset per difficulty.
		static void FillBootAssets(AssetHolder holder)
		{
			holder.m_trackPresetArray = new FF_TrackPreset[s_starScores.Length];
			holder.m_freeRunConfigArray = new RaceConfig[s_starScores.Length];
			for (int i = 0; i < s_starScores.Length; ++i)
			{
				holder.m_trackPresetArray[i] = Obj("TrackPreset_" + (i + 1).ToString("00")).AddComponent<FF_TrackPreset>();
				holder.m_trackPresetArray[i].m_nScoreToObtainStar = s_starScores[i];
				RaceConfig race = Obj("FreeRun_" + (i + 1).ToString("00")).AddComponent<RaceConfig>();
				race.tracks = new TrackID[] { (TrackID)i };
				race.level = i;
				holder.m_freeRunConfigArray[i] = race;
			}
			holder.m_difficultyPresetArray = new FF_DifficultyPreset[]
			{
				Difficulty("Easy", 30, 0.5f, 0.2f), Difficulty("Normal", 20, 0.75f, 0.3f), Difficulty("Hard", 12, 1.0f, 0.4f),
			};
		}

		// Harder: fewer missiles, higher damage coefficients and crash damages (life runs 0..1), the same scoring.
		static FF_DifficultyPreset Difficulty(string sName, int nMissiles, float fCoef, float fCrash)
		{
			FF_DifficultyPreset p = Obj("Difficulty_" + sName).AddComponent<FF_DifficultyPreset>();
			p.m_nStartingMissileCount = nMissiles;
			p.m_nScoreByLifePercent = 50;
			p.m_nScoreByTimeBonusInSecond = 100;
			p.m_nScoreMaxForBonusTime = 3000;
			p.m_nScoreByRemainingMissiles = 100;
			p.m_nScoreForDistanceToBossReached = 5000;
			p.m_nScoreBonusPrecisionPercent = 20;
			p.m_fDamageCoefForEnemyContact = p.m_fDamageCoefForEnemyExplosion = p.m_fDamageCoefForShootContact = fCoef;
			p.m_fDamageCoefForShootExplosion = p.m_fDamageCoefForObstacleContact = p.m_fDamageCoefForObstacleExplosion = fCoef;
			p.m_fCrashDamages = fCrash;
			p.m_fDodgeDamages = fCrash * 0.25f;
			p.m_fDodgeDamagesDelayMin = 1.0f;
			p.m_fEnemyContactDamages = fCrash * 0.5f;
			return p;
		}

		// The other parts add their prefabs and presets to the holder.
		static partial void FillMenuAssets(AssetHolder holder);
		static partial void FillRaceAssets(AssetHolder holder);
		static partial void FillCombatAssets(AssetHolder holder);
		static partial void FillBossAssets(AssetHolder holder);
	}
}
