// Content of the end of a race: the boss presets (30, conflict * 3 + difficulty), the boss's visual and shoot
// preset, the boss popup (Resources "GUI/BossPopup"), the reward popup ("GUI/RewardPopup") and the HUD's end boxes.
using UnityEngine;

namespace Player
{
	public static partial class Content
	{
		static partial void RegisterBoss()
		{
			Runtime.RegisterResource("GUI/BossPopup", BuildBossPopup);
			Runtime.RegisterResource("GUI/RewardPopup", BuildRewardPopup);
		}

		// A boss per conflict and difficulty: tougher, longer and richer further on.
		static partial void FillBossAssets(AssetHolder holder)
		{
			holder.m_bossPresetArray = new FF_BossPreset[30];
			for (int i = 0; i < 30; ++i)
			{
				int nConflict = i / 3, nDifficulty = i % 3;
				FF_BossPreset p = Obj("BossPreset_" + (i + 1).ToString("00")).AddComponent<FF_BossPreset>();
				p.m_fHP = 0.8f + 0.01f * nConflict + 0.05f * nDifficulty;	// on the life slider's 0..1, over the toughest enemy's
				p.m_nScore = 3000 + 500 * nConflict + 1000 * nDifficulty;
				p.m_fSizeCoeff = 1f;
				p.m_fMinSpeed = 5f;
				p.m_fMaxSpeed = 80f;
				p.m_fDetectRange = 80f;
				p.m_fStateDuration = 10f + 2f * nConflict + 5f * nDifficulty;	// fight time before it escapes
				p.m_fExplosionRange = 10f;
				p.m_fExplosionDamage = 0.3f;
				p.m_fExplosionPlayerVulnerability = 1f;
				FF_BossPreset.Boss boss = p.m_boss;
				boss.m_fMissileDamageCoef = 2f;
				boss.m_fDefaultHeight = 6f;
				boss.m_actions = new FF_EnemyBoss.EnemyBossAction[] { FF_EnemyBoss.EnemyBossAction.SWEEP, FF_EnemyBoss.EnemyBossAction.MINE_DROP,
					FF_EnemyBoss.EnemyBossAction.MISSILE_WAVE, FF_EnemyBoss.EnemyBossAction.BOMB_DROP, FF_EnemyBoss.EnemyBossAction.ENEMY_SPAWN };
				boss.m_actionsFrequency = new int[] { 2, 2, 3, 2, 1 };
				boss.m_sweep.m_fDelayBeforeSweep = 0.5f;
				boss.m_mineDrop.m_fFirstMineDropDelay = 0.5f;
				boss.m_mineDrop.m_fMineDropDelay = 0.6f - 0.1f * nDifficulty;
				boss.m_mineDrop.m_fMineDropDuration = 3f;
				boss.m_mineDrop.m_fMineLateralForce = 5f;
				boss.m_mineDrop.m_fMineLateralOffset = 4f;
				boss.m_missileWave.m_nMissiles = 3 + nConflict / 3 + nDifficulty;
				boss.m_bombDrop.m_nBombsToDrop = 2 + nDifficulty;
				boss.m_enemySpawn.m_fDelayBetweenEnemiesSpawn = new float[] { 1f, 1.5f };
				holder.m_bossPresetArray[i] = p;
			}
			// the boss's visual (VisualRoot is its moving part) and its shots, at index FF_EnemyType.BOSS
			int nBoss = (int)FF_EnemyType.BOSS;
			if (holder.m_enemyArray == null || holder.m_enemyArray.Length <= nBoss)
				System.Array.Resize(ref holder.m_enemyArray, nBoss + 1);
			GameObject visual = Obj("Enemy_BOSS");
			visual.AddComponent<BoxCollider>().size = new Vector3(2f, 1f, 3f);
			GameObject root = Obj("VisualRoot", visual.transform);
			root.AddComponent<MeshFilter>().sharedMesh = new Mesh();
			root.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse"));
			holder.m_enemyArray[nBoss] = visual;
			if (holder.m_shootPresetArray == null || holder.m_shootPresetArray.Length <= nBoss)
				System.Array.Resize(ref holder.m_shootPresetArray, nBoss + 1);
			holder.m_shootPresetArray[nBoss] = ShootPreset(Obj("ShootPreset_Boss"), FF_ShootType.MISSILE, 0.08f, 0.5f, 60f, 6f, 0.8f, 0.9f, 1f, 1f);
		}

		// The HUD's end boxes (solo, and multi with the other player's column) and the end buttons, under the solo box.
		static partial void BuildEndBox(Transform hudRoot)
		{
			FF_Hud hud = hudRoot.GetComponent<FF_Hud>();
			EndBoxTexts box = EndScores("EndBox", hudRoot);
			Transform tr = box.transform;
			box.m_conflictNameText = Text("ConflictName", tr);
			box.m_starScore = Text("StarScore", Obj("StarBox", tr).transform);
			box.m_bestScore = Text("BestScore", Obj("BestBox", tr).transform);
			box.m_endCommentText = Text("Comment", tr);
			box.m_keyText = Text("Key", tr);
			box.m_medalWonSprite = Sprite<PackedSprite>("Medal", tr);
			hud.m_EndingPanel = box;
			hud.ContinueButtonEndMenu = EndButton("Continue", tr);
			hud.ContinueButtonEndMenu.transform.localPosition = new Vector3(120f, -40f, 0f);
			hud.RestartButtonEndMenu = EndButton("RestartEnd", tr);
			hud.NextButtonEndMenu = EndButton("Next", tr);
			hud.QuitButtonEndMenu = EndButton("QuitEnd", tr);
			hud.SelectConflictButton = EndButton("SelectConflict", tr);

			EndBoxTexts multi = EndScores("EndBoxMulti", hudRoot);
			tr = multi.transform;
			multi.m_otherScoresValuesGo = Obj("Other", tr);
			multi.m_otherValueTextArray = ScoreColumn("OtherValue_", multi.m_otherScoresValuesGo.transform);
			multi.m_otherScoreTextArray = ScoreColumn("OtherScore_", multi.m_otherScoresValuesGo.transform);
			multi.m_otherTotal = Text("OtherTotal", tr);
			multi.m_bossKillerText = Text("BossKiller", tr);
			multi.m_nickNameArray = new SpriteText[] { Text("Nick", tr), Text("OtherNick", tr) };
			multi.m_winTextArray = new SpriteText[] { Text("Win", tr, "WIN"), Text("OtherWin", tr, "WIN") };
			multi.m_medalSpriteArray = new PackedSprite[] { Sprite<PackedSprite>("Medal", tr), Sprite<PackedSprite>("OtherMedal", tr) };
			foreach (PackedSprite medal in multi.m_medalSpriteArray)
				medal.textureAnimations = new TextureAnim[] { new TextureAnim("Win"), new TextureAnim("Lose") };
			hud.m_EndingPanelMulti = multi;
		}

		// An end box with a value and a score per EndScoreType, and the total.
		static EndBoxTexts EndScores(string sName, Transform parent)
		{
			EndBoxTexts box = Obj(sName, parent).AddComponent<EndBoxTexts>();
			box.m_valueTextArray = ScoreColumn("Value_", box.transform);
			box.m_scoreTextArray = ScoreColumn("Score_", box.transform);
			box.m_total = Text("Total", box.transform);
			return box;
		}

		static SpriteText[] ScoreColumn(string sPrefix, Transform parent)
		{
			SpriteText[] texts = new SpriteText[(int)EndScoreType.Count];
			for (int i = 0; i < texts.Length; ++i)
				texts[i] = Text(sPrefix + (EndScoreType)i, parent);
			return texts;
		}

		// The boss's words: a panel and an avatar box (nine-slice), the title and the typed message.
		static Object BuildBossPopup()
		{
			GameObject go = Obj("BossPopup");
			FF_BossPopup popup = go.AddComponent<FF_BossPopup>();
			popup.m_panelBkg = NineBox("Panel", go.transform);
			popup.m_avatarBkg = NineBox("Avatar", go.transform);
			popup.m_titleText = Text("Title", go.transform, "BOSS");
			popup.m_messageText = Text("Message", go.transform);
			popup.m_textAppearance = popup.m_messageText.gameObject.AddComponent<TextAppearance>();
			popup.m_textAppearance.m_label = popup.m_messageText;
			popup.m_textAppearance.m_fSpeed = popup.m_textAppearance.m_fSpeedIfTouched = 2000f;
			popup.m_badGuySprite = Sprite<PackedSprite>("BadGuy", go.transform);
			return go;
		}

		static GUI9Box NineBox(string sName, Transform parent)
		{
			GUI9Box box = Obj(sName, parent).AddComponent<GUI9Box>();
			box.m_nineparts = new PackedSprite[9];
			for (int i = 0; i < 9; ++i)
				box.m_nineparts[i] = Sprite<PackedSprite>("Part" + i, box.transform);
			return box;
		}

		// The reward of a new star: the element's text, Equip and Later.
		static Object BuildRewardPopup()
		{
			GameObject go = Obj("RewardPopup");
			FF_RewardPopup popup = go.AddComponent<FF_RewardPopup>();
			popup.m_rewardText = Text("Reward", go.transform);
			popup.m_equipButton = EndButton("Equip", go.transform);
			popup.m_laterButton = EndButton("Later", go.transform);
			return go;
		}

		// A clickable EZ GUI button (with its collider).
		static UIButton EndButton(string sName, Transform parent)
		{
			UIButton button = Sprite<UIButton>(sName, parent);
			button.gameObject.AddComponent<BoxCollider>();
			return button;
		}
	}
}
