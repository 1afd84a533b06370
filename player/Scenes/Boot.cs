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

		// The Loading screen: gauge, percent, tip, title, click text, and the race info boxes (label parents).
		static Loading BuildLoadingScreen(Transform parent)
		{
			GameObject go = Obj("Loading", parent);
			Loading loading = go.AddComponent<Loading>();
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
			FillMenuAssets(holder);
			FillRaceAssets(holder);
			FillCombatAssets(holder);
			FillBossAssets(holder);
			return holder;
		}

		// The other parts add their prefabs and presets to the holder.
		static partial void FillMenuAssets(AssetHolder holder);
		static partial void FillRaceAssets(AssetHolder holder);
		static partial void FillCombatAssets(AssetHolder holder);
		static partial void FillBossAssets(AssetHolder holder);
	}
}
