/*
 * Drives the in-race heads-up display for the player's car: Start and InitValues hide or wire
 * widgets and seed every readout, then UpdateHUD runs each frame to read on-screen button states,
 * refresh score, missile, distance, flight, overheat and damage readouts, and pulse warning
 * sprites. UpdateHUD does nothing past the button checks until InitValues has cached m_playerCar,
 * so InitValues must run once the player object exists. Gameplay code calls the public Show, Set
 * and Start methods to place reticles, flash collectible and damage effects and toggle the
 * overheating logo. ShowEndingMessage then runs the end-of-race sequence, choosing end-menu
 * buttons and, when a new star unlocks an item, handing over to Next, ShowLockedEquipement and
 * OnRewardValidation for the reward popup.
 */
using System.Collections;
using UnityEngine;

public class FF_Hud : Hud
{
	/// <summary>
	/// Set each frame by UpdateHUD from the on-screen buttons, and only while iOSButtons is active;
	/// IsIOsTouchEnterInPause ignores taps while any of the three is held.
	/// </summary>
	[HideInInspector]
	public bool m_bIsUsingGunButton;
	[HideInInspector]
	public bool m_bIsUsingMissileButton;
	[HideInInspector]
	public bool m_bIsUsingFlyButton;
	/// <summary>
	/// True only on the frame the fly button goes from released to held.
	/// </summary>
	[HideInInspector]
	public bool m_bIsFlyButtonPushed;
	/// <summary>
	/// Count and -1 mean no reward; ShowEndingMessage fills them in when a new star unlocks an
	/// element, and Next and OnRewardValidation read them.
	/// </summary>
	private GarageCategory m_rewardCat = GarageCategory.Count;
	private int m_nRewardElem = -1;
	/// <summary>
	/// Index that was equipped before the reward popup opened, so declining the reward can put it
	/// back.
	/// </summary>
	private int m_nRewardOldElem = -1;
	/// <summary>
	/// Damage ratio at which the corner blood stops fading per hit (ShowDamagesOnCorners) and
	/// starts pulsing every frame in UpdateHUD.
	/// </summary>
	private const float m_fBloodStartBlinkCoef = 0.8f;
	public SpriteText ScoreText;
	public SpriteText PreviousScoreText;
	public SpriteText OtherScoreText;
	public SpriteText OtherPreviousScoreText;
	public SpriteText MissilesText;
	public SpriteText FlightTimeText;
	public SpriteText DistanceToBossText;
	public SpriteText DamagesText;
	public SpriteText DamagesPreviousText;
	public UISlider FlightTimeSlider;
	public UISlider OverheatSlider;
	public UISlider DamagesSlider;
	public UISlider BossLifeSlider;
	public PackedSprite AltitudeSprite;
	public PackedSprite AltitudeBkgSprite;
	public PackedSprite SpeedSprite;
	public PackedSprite DamagesSprite;
	public PackedSprite KamikazeSprite;
	public FF_CollectibleVisual[] m_colVisualArray;
	public PackedSprite BonusEffect;
	public SpriteText m_pauseHighScoreText;
	public SpriteText m_pauseStarScoreText;
	public SpriteText m_gameOverSkipText;
	private FF_CarGameplay m_playerCar;
	/// <summary>
	/// Last values written to the texts, compared each update so text is only rebuilt and effects
	/// only played when the value changes.
	/// </summary>
	private int m_nLastScore;
	private int m_nLastOtherScore;
	private int m_nLastMissileCount;
	private int m_nLastDmgValue;
	public PackedSprite m_reticleSprite;
	public PackedSprite m_reticle2Sprite;
	public PackedSprite m_enemyLockSprite;
	public PackedSprite[] m_bloodSpriteArray;
	/// <summary>
	/// Cleared by ShowDamagesOnCorners and read by StartShowDamagesOnCorners; its loop ends early
	/// once it is false.
	/// </summary>
	private bool m_bPlayBloodCornerEffect;
	public PackedSprite m_gameOverSprite;
	public PackedSprite m_overheatingSprite;
	public PackedSprite m_collectibleSprite;
	public GameObject m_targetReachedGo;
	/// <summary>
	/// Keeps ShowOverheatingLogo running; StopShowOverheatingLogo clears it to end the loop.
	/// </summary>
	private bool m_bIsOverheatingStarted;
	public UIButton m_gunButton;
	public UIButton m_missileButton;
	public UIButton m_flyUpButton;
	public UIButton m_flyDownButton;
	protected override void Start()
	{
		base.Start();
		SetReticleVisible(false);
		SetEnemyLockVisible(false);
		// In multiplayer the abort button takes the menu callback and the menu button is moved to
		// the Ignore Raycast layer so it no longer receives clicks; solo play does the reverse.
		if (m_context.raceMode == RaceMode.Multi)
		{
			if (MenuButton != null)
			{
				lwUtils.SetLayerRecursively(MenuButton.transform, LayerMask.NameToLayer("Ignore Raycast"));
			}
			if (AbortButton != null)
			{
				AbortButton.SetValueChangedDelegate(BackToMenu);
			}
		}
		else
		{
			if (MenuButton != null)
			{
				MenuButton.SetValueChangedDelegate(BackToMenu);
			}
			if (AbortButton != null)
			{
				lwUtils.SetLayerRecursively(AbortButton.transform, LayerMask.NameToLayer("Ignore Raycast"));
			}
		}
		if (m_gameOverSkipText != null)
		{
			m_gameOverSkipText.GetComponent<Renderer>().enabled = false;
		}
		if (ControlsButton != null)
		{
			// Mobile builds disable the controls button and take it off the raycast layer; other
			// builds open the controls popup from it.
			if (GameContext.MOBILE_VERSION)
			{
				ControlsButton.SetControlState(UIButton.CONTROL_STATE.DISABLED);
				lwUtils.SetLayerRecursively(ControlsButton.transform, LayerMask.NameToLayer("Ignore Raycast"));
			}
			else
			{
				ControlsButton.SetValueChangedDelegate(OnControlsClicked);
			}
		}
		if (RestartButton != null && GameContext.MOBILE_VERSION)
		{
			RestartButton.transform.localPosition += Vector3.down * 12.5f;
		}
		foreach (FF_CollectibleVisual colVisual in m_colVisualArray)
		{
			colVisual.ShowHide(false);
		}
		ShowCollectibleBonusEffect(false);
		// Cheat codes stay off for the race and are switched back on when ShowEndingMessage
		// starts.
		m_context.m_cheatCodes.m_bIsEnabled = false;
		if (m_gameOverSprite != null)
		{
			m_gameOverSprite.GetComponent<Renderer>().enabled = false;
		}
		if (m_overheatingSprite != null)
		{
			m_overheatingSprite.GetComponent<Renderer>().enabled = false;
		}
		if (m_collectibleSprite != null)
		{
			m_collectibleSprite.GetComponent<Renderer>().enabled = false;
			if (GameContext.MOBILE_VERSION)
			{
				m_collectibleSprite.transform.localPosition -= Vector3.right * 10f;
			}
		}
		if (m_targetReachedGo != null)
		{
			m_targetReachedGo.SetActiveRecursively(false);
		}
		// A negative selected conflict means none was picked from the menu, so the track level of
		// any TrackGenerator in the scene is used and written back; with no generator it logs an
		// error and falls back to 0.
		int nNumTrack = m_context.selectedConflict;
		if (nNumTrack < 0)
		{
			TrackGenerator trackGenerator = (TrackGenerator)Object.FindObjectOfType(typeof(TrackGenerator));
			if (trackGenerator != null)
			{
				nNumTrack = (int)trackGenerator.m_trackLevel;
			}
			else
			{
				Debug.LogError("nNumTrack not defined !!!");
				nNumTrack = 0;
			}
			m_context.selectedConflict = nNumTrack;
		}
		// Pause-menu high score and star target only apply to solo play; in multiplayer their
		// panels are taken off the raycast layer, and in solo play the opponent score block is
		// hidden instead.
		if (m_context.raceMode == RaceMode.Multi)
		{
			if (m_pauseHighScoreText != null)
			{
				lwUtils.SetLayerRecursively(m_pauseHighScoreText.transform.parent, LayerMask.NameToLayer("Ignore Raycast"));
			}
			if (m_pauseStarScoreText != null)
			{
				lwUtils.SetLayerRecursively(m_pauseStarScoreText.transform.parent, LayerMask.NameToLayer("Ignore Raycast"));
			}
		}
		else
		{
			int highScoreConflict = m_context.GetHighScoreConflict((int)m_context.m_difficulty, m_context.selectedConflict);
			int scoreToObtainStar = m_context.GetScoreToObtainStar(m_context.selectedConflict, (int)m_context.m_difficulty);
			if (m_pauseHighScoreText != null)
			{
				m_pauseHighScoreText.Text = GameContext.ValToScore(highScoreConflict);
			}
			if (m_pauseStarScoreText != null)
			{
				m_pauseStarScoreText.Text = GameContext.ValToScore(scoreToObtainStar);
			}
			if (OtherScoreText != null)
			{
				OtherScoreText.transform.parent.gameObject.SetActiveRecursively(false);
			}
		}
		// Mobile starts with the car treated as grounded, so the fly-up button is shown and
		// fly-down hidden.
		if (GameContext.MOBILE_VERSION)
		{
			ChangeFlyButtonState(true);
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		ScoreText = null;
		PreviousScoreText = null;
		OtherScoreText = null;
		OtherPreviousScoreText = null;
		MissilesText = null;
		DistanceToBossText = null;
		FlightTimeText = null;
		DamagesSlider = null;
		BossLifeSlider = null;
		FlightTimeSlider = null;
		OverheatSlider = null;
		AltitudeSprite = null;
		AltitudeBkgSprite = null;
		SpeedSprite = null;
		DamagesSprite = null;
	}

	public override void InitValues()
	{
		base.InitValues();
		m_playerCar = GameSingleton.Instance.gameState.playerObj.GetComponent<FF_CarGameplay>();
		Color color = Color.white;
		color.a = 0f;
		if (ScoreText != null && PreviousScoreText != null)
		{
			PreviousScoreText.SetColor(color);
			PreviousScoreText.Text = "0";
			ScoreText.Text = "0";
		}
		if (OtherScoreText != null && OtherPreviousScoreText != null)
		{
			OtherPreviousScoreText.SetColor(color);
			OtherPreviousScoreText.Text = "0";
			OtherScoreText.Text = "0";
		}
		if (MissilesText && m_playerCar != null)
		{
			MissilesText.Text = "x" + m_playerCar.m_nMissileCount;
		}
		if (DistanceToBossText)
		{
			GameState gameState = GameSingleton.Instance.gameState;
			VehicleAdapter vehicle = gameState.playerObj.GetComponent<VehicleAdapter>();
			if (vehicle != null)
			{
				// Remaining distance is race length minus the car's z position, clamped at 0; for
				// example length 1200 and z 300 show 900. The boss life slider stays hidden until
				// that distance reaches 0 in UpdateHUD.
				float z = vehicle.Position.z;
				float raceLength = gameState.RaceLength;
				float fDistance = Mathf.Max(raceLength - z, 0f);
				DistanceToBossText.Text = ConvertDistanceInPathIndexToString(fDistance);
				BossLifeSlider.gameObject.SetActiveRecursively(false);
			}
		}
		if (FlightTimeText && m_playerCar != null)
		{
			FlightTimeText.Text = m_playerCar.FlyingTime.ToString("#0") + "s";
		}
		if (FlightTimeSlider != null)
		{
			FlightTimeSlider.Value = 1f;
		}
		if (OverheatSlider != null)
		{
			// 0.1 matches the lower end of the Lerp used in UpdateHUD, so an empty gauge keeps a
			// small visible sliver.
			OverheatSlider.Value = 0.1f;
		}
		if (DamagesText && m_playerCar != null)
		{
			DamagesPreviousText.color.a = 0f;
			DamagesPreviousText.Text = m_playerCar.DamagesPercent.ToString("#0") + "%";
			DamagesText.Text = m_playerCar.DamagesPercent.ToString("#0") + "%";
		}
		if (DamagesSlider && m_playerCar != null)
		{
			DamagesSlider.Value = m_playerCar.DamagesValue;
		}
		if (DamagesSprite)
		{
			DamagesSprite.PlayAnim(0);
		}
		// Blood corner sprites start hidden; ShowDamagesOnCorners turns them on at the first
		// recorded damage.
		if (m_bloodSpriteArray != null)
		{
			foreach (PackedSprite packedSprite in m_bloodSpriteArray)
			{
				packedSprite.GetComponent<Renderer>().enabled = false;
			}
		}
		if (KamikazeSprite != null)
		{
			KamikazeSprite.GetComponent<Renderer>().enabled = false;
		}
		if (AltitudeSprite && AltitudeBkgSprite)
		{
			AltitudeSprite.transform.parent.gameObject.SetActiveRecursively(false);
		}
		if (SpeedSprite)
		{
			SpeedSprite.transform.parent.gameObject.SetActiveRecursively(false);
		}
	}

	/// <summary>
	/// Shows exactly one of the two fly buttons: fly-up while grounded, fly-down while airborne.
	/// Both must be assigned, otherwise nothing changes.
	/// </summary>
	public void ChangeFlyButtonState(bool bIsCarGrounded)
	{
		if (m_flyUpButton != null && m_flyDownButton != null)
		{
			m_flyUpButton.gameObject.SetActiveRecursively(bIsCarGrounded);
			m_flyDownButton.gameObject.SetActiveRecursively(!bIsCarGrounded);
		}
	}

	protected override bool IsIOsTouchEnterInPause()
	{
		// A tap counts as a pause request only if no game button is held, the game is not already
		// paused, and more than 0.3 s have passed since the last pause ended, so the tap that
		// closes the pause does not reopen it.
		if (Input.GetMouseButtonDown(0) && !GameContext.isPaused && !m_bIsUsingFlyButton && !m_bIsUsingGunButton && !m_bIsUsingMissileButton && Time.time - GameContext.m_fQuitPauseTimer > 0.3f)
		{
			Vector3 mousePosition = Input.mousePosition;
			// The tap must land in the middle 80% of the screen on both axes; with a
			// 1000-pixel-wide screen x must lie strictly between 100 and 900, leaving the edges
			// free for the control buttons.
			if (Mathf.Abs(mousePosition.x - Screen.width * 0.5f) < Screen.width * 0.4f && Mathf.Abs(mousePosition.y - Screen.height * 0.5f) < Screen.height * 0.4f)
			{
				return true;
			}
		}
		return false;
	}

	protected override void UpdateHUD()
	{
		m_context.BackAndroidButton(null, this);
		if (Input.GetButtonDown("Back") && FF_ControlsPopup.IsPopupOpened())
		{
			FF_ControlsPopup controlsPopup = FF_ControlsPopup.GetInstance();
			controlsPopup.OnValidation();
		}
		if (iOSButtons != null && iOSButtons.active)
		{
			if (m_gunButton != null && m_gunButton.controlState == UIButton.CONTROL_STATE.ACTIVE)
			{
				m_bIsUsingGunButton = true;
			}
			else
			{
				m_bIsUsingGunButton = false;
			}
			if (m_missileButton != null && m_missileButton.controlState == UIButton.CONTROL_STATE.ACTIVE)
			{
				m_bIsUsingMissileButton = true;
			}
			else
			{
				m_bIsUsingMissileButton = false;
			}
			// Remembers last frame's fly state so presses and releases can be detected below.
			bool bIsUsingFlyButton = m_bIsUsingFlyButton;
			if (m_flyUpButton != null && m_flyUpButton.gameObject.active)
			{
				// Whichever fly button is visible is the one read; releasing fly-up swaps to
				// fly-down and releasing fly-down swaps back, so each full press toggles the
				// button shown.
				m_bIsUsingFlyButton = m_flyUpButton.controlState == UIButton.CONTROL_STATE.ACTIVE;
				if (bIsUsingFlyButton && !m_bIsUsingFlyButton)
				{
					ChangeFlyButtonState(false);
				}
			}
			else if (m_flyDownButton != null && m_flyDownButton.gameObject.active)
			{
				m_bIsUsingFlyButton = m_flyDownButton.controlState == UIButton.CONTROL_STATE.ACTIVE;
				if (bIsUsingFlyButton && !m_bIsUsingFlyButton)
				{
					ChangeFlyButtonState(true);
				}
			}
			m_bIsFlyButtonPushed = !bIsUsingFlyButton && m_bIsUsingFlyButton;
		}
		GameState gameState = GameSingleton.Instance.gameState;
		if (m_playerCar == null)
		{
			return;
		}
		// Readout texts are spread over frames: each block runs only when
		// m_nFrameCountAfterTextUpdate equals its own value (0, 1, 2, 4 or 5), while sliders and
		// sprite effects update every frame.
		if (ScoreText != null && m_nFrameCountAfterTextUpdate == 0)
		{
			bool bIsMulti = m_context.raceMode == RaceMode.Multi;
			int totalScore = m_playerCar.TotalScore;
			if (totalScore != m_nLastScore)
			{
				// On a score change the old value goes into PreviousScoreText and its panel
				// animation plays, then the main text takes the new total; in multiplayer the new
				// total is also sent to the other player.
				PreviousScoreText.color.a = 255f;
				PreviousScoreText.Text = GameContext.ValToScore(m_nLastScore);
				ScoreTextEffect(PreviousScoreText);
				m_nLastScore = totalScore;
				ScoreText.Text = GameContext.ValToScore(m_nLastScore);
				if (bIsMulti)
				{
					m_context.netRcpMsg.SendRcpMsgScore(totalScore);
				}
			}
			if (bIsMulti && !GameContext.NET_USE_SINGLE_TEST)
			{
				// The opponent's score is read from the first entry of others and animated the
				// same way as the player's.
				totalScore = m_context.others[0].nScore;
				if (totalScore != m_nLastOtherScore)
				{
					OtherPreviousScoreText.color.a = 255f;
					OtherPreviousScoreText.Text = GameContext.ValToScore(m_nLastOtherScore);
					ScoreTextEffect(OtherPreviousScoreText);
					m_nLastOtherScore = totalScore;
					OtherScoreText.Text = GameContext.ValToScore(m_nLastOtherScore);
				}
			}
		}
		if (MissilesText != null && m_nFrameCountAfterTextUpdate == 1 && m_playerCar.m_nMissileCount != m_nLastMissileCount)
		{
			m_nLastMissileCount = m_playerCar.m_nMissileCount;
			MissilesText.Text = "x" + m_nLastMissileCount;
		}
		if (DistanceToBossText != null && m_nFrameCountAfterTextUpdate == 2)
		{
			float z = gameState.playerObj.GetComponent<VehicleAdapter>().Position.z;
			float raceLength = gameState.RaceLength;
			float fDistance = Mathf.Max(raceLength - z, 0f);
			// Zero distance means the boss is reached. All children of the distance block are
			// deactivated, including DistanceToBossText itself, so the active check above keeps
			// this branch from running again; only the title is reactivated to show the
			// boss-spotted string.
			if (fDistance == 0f)
			{
				if (DistanceToBossText.gameObject.active)
				{
					Transform parent = DistanceToBossText.transform.parent;
					SpriteText titleText = parent.Find("DistanceTitle").GetComponent<SpriteText>();
					foreach (Transform child in parent)
					{
						child.gameObject.SetActiveRecursively(false);
					}
					titleText.gameObject.active = true;
					titleText.Text = lwLangManager.GetInstance().GetString("str_hud_bossSpotted").ToUpper();
					gameState.m_fDistanceToBossRatio = 1f;
					if (GameContext.USE_BIG_BOSS_SLIDER)
					{
						BossLifeSlider.Value = 1f;
						BossLifeSlider.gameObject.SetActiveRecursively(true);
					}
					StartCoroutine(ShowTargetReached());
				}
			}
			else
			{
				// With the FPS option on, the distance text shows the smoothed frame rate instead
				// of the distance.
				if (GameContext.SHOW_FPS)
				{
					DistanceToBossText.Text = m_fps.smoothFps.ToString("f2");
				}
				else
				{
					DistanceToBossText.Text = ConvertDistanceInPathIndexToString(fDistance);
				}
				// Fraction of the race covered, later stored in slot 5 of the end score; z 300 of
				// 1200 gives 0.25.
				gameState.m_fDistanceToBossRatio = Mathf.Clamp01(z / raceLength);
			}
		}
		if (FlightTimeText != null && m_nFrameCountAfterTextUpdate == 4)
		{
			FlightTimeText.Text = m_playerCar.FlyingTime.ToString("#0") + "s";
		}
		if (FlightTimeSlider != null)
		{
			FlightTimeSlider.Value = m_playerCar.FlyingValue;
		}
		if (OverheatSlider != null)
		{
			// Maps overheating 0..1 onto 0.1..1, so 0.5 gives 0.55.
			OverheatSlider.Value = Mathf.Lerp(0.1f, 1f, m_playerCar.m_fOverheating);
		}
		if (DamagesText != null && m_nFrameCountAfterTextUpdate == 5)
		{
			int nDamages = Mathf.FloorToInt(m_playerCar.DamagesPercent);
			if (nDamages != m_nLastDmgValue)
			{
				// Only damage increases trigger the flash and floating text; a drop in damage just
				// updates the readout. The floating text grows with the increase: a jump of 5
				// points gives size 10 + 10 times the configured size factor.
				int nDamageDelta = nDamages - m_nLastDmgValue;
				if (nDamageDelta > 0)
				{
					DamagesPreviousText.color.a = 255f;
					DamageTextEffect(nDamageDelta);
					string text = "-" + nDamageDelta + "%";
					float textSize = 10f + nDamageDelta * 2f * GameSingleton.Instance.config.m_fTextEffectSizeFactor;
					GameObject effectGo = FF_TextEffects.StartInstance(FF_TextEffectType.DAMAGES, text, textSize, Vector3.forward * 10f, 1f);
					if (effectGo != null)
					{
						ApplyWorldTargetToScreenPos(m_playerCar.VisualRoot.position, effectGo.transform, 1f);
					}
				}
				DamagesText.Text = nDamages + "%";
				if (DamagesSprite != null)
				{
					// Picks one of ten damage frames: for example a damage value of 0.55 gives
					// round(4.95) = 5, clamped to 0..9.
					DamagesSprite.PlayAnim(Mathf.Clamp(Mathf.RoundToInt(m_playerCar.DamagesValue * 9f), 0, 9));
				}
				if (DamagesSlider != null)
				{
					DamagesSlider.Value = m_playerCar.DamagesValue;
				}
				m_nLastDmgValue = nDamages;
			}
		}
		if (m_bloodSpriteArray != null && m_playerCar.DamagesValue >= m_fBloodStartBlinkCoef)
		{
			Color color = Color.red;
			// At or above the 0.8 threshold the corners pulse: the alpha swings 0.4 either side of
			// 0.6 times the damage, so at damage 0.8 it moves between 0.08 and 0.88.
			color.a = m_playerCar.DamagesValue * 0.6f + 0.4f * Mathf.Sin(Time.time * 10f);
			foreach (PackedSprite packedSprite in m_bloodSpriteArray)
			{
				packedSprite.SetColor(color);
			}
		}
		if (KamikazeSprite != null)
		{
			// Below 10% life the kamikaze warning is shown and blinks with a sine alpha; above
			// that it is hidden again.
			if (m_playerCar.PlayerLife < 0.1f)
			{
				if (!KamikazeSprite.GetComponent<Renderer>().enabled)
				{
					KamikazeSprite.GetComponent<Renderer>().enabled = true;
				}
				Color color = Color.white;
				color.a = Mathf.Sin(Time.time * 10f);
				KamikazeSprite.SetColor(color);
			}
			else if (KamikazeSprite.GetComponent<Renderer>().enabled)
			{
				KamikazeSprite.GetComponent<Renderer>().enabled = false;
			}
		}
		UpdateCollectibleBonusEffect();
	}

	/// <summary>
	/// Shows the target-reached group and blinks its ICO child for 20 steps of 0.2 s (about 4 s),
	/// visible on odd steps, then hides the group. Does nothing if either object is missing.
	/// </summary>
	private IEnumerator ShowTargetReached()
	{
		if (m_targetReachedGo != null)
		{
			Transform t = m_targetReachedGo.transform.Find("ICO");
			if (t != null)
			{
				Renderer icoRd = t.GetComponent<Renderer>();
				m_targetReachedGo.SetActiveRecursively(true);
				for (int i = 0; i < 20; i++)
				{
					icoRd.enabled = i % 2 > 0;
					yield return new WaitForSeconds(0.2f);
				}
				m_targetReachedGo.SetActiveRecursively(false);
			}
		}
	}

	/// <summary>
	/// Plays the panel intro attached to the given text, if it has one; used to animate the
	/// previous-score text on each change.
	/// </summary>
	public void ScoreTextEffect(SpriteText scoreText)
	{
		if (scoreText != null)
		{
			UIPanel panel = scoreText.GetComponent<UIPanel>();
			if (panel != null)
			{
				panel.BringIn();
			}
		}
	}

	/// <summary>
	/// Copies the current damage text into the previous-damage text before it is replaced, plays
	/// its panel, then sets the sprite panel's first transition vector by the size of the hit: 1 to
	/// 4 points uses 3, 5 to 8 uses 6, larger hits use 10.
	/// </summary>
	public void DamageTextEffect(int nDamageValue)
	{
		UIPanel textPanel = DamagesPreviousText.GetComponent<UIPanel>();
		UIPanel spritePanel = DamagesSprite.GetComponent<UIPanel>();
		DamagesPreviousText.Text = DamagesText.Text;
		textPanel.BringIn();
		EZTransition transition = spritePanel.GetTransition(0);
		AnimParams animParams = transition.animParams[0];
		if (nDamageValue <= 4)
		{
			animParams.vec = new Vector3(3f, 3f, 0f);
		}
		else if (nDamageValue <= 8)
		{
			animParams.vec = new Vector3(6f, 6f, 0f);
		}
		else
		{
			animParams.vec = new Vector3(10f, 10f, 0f);
		}
		spritePanel.BringIn();
	}

	/// <summary>
	/// Runs the whole end-of-race sequence as a coroutine. The player counts as dead when
	/// fPlayerLife is 0 or less; the dead branch holds the game-over visuals, the living branch
	/// plays the boss escape, and both end by filling and showing the end panel.
	/// </summary>
	public IEnumerator ShowEndingMessage(float fTime, float fPlayerLife, EndScoreData scoreData, float fPrecisionRatio, CZCamera camera)
	{
		m_bEndingPhase = true;
		m_context.m_cheatCodes.m_bIsEnabled = true;
		GameObject player = (m_playerCar != null) ? m_playerCar.gameObject : null;
		bool bPlayerIsAlive = fPlayerLife > 0f;
		if (iOSButtons != null)
		{
			iOSButtons.SetActiveRecursively(false);
		}
		if (m_goTopLeftBlock != null)
		{
			m_goTopLeftBlock.SetActiveRecursively(false);
		}
		if (!bPlayerIsAlive && m_gameOverSprite != null)
		{
			m_gameOverSprite.GetComponent<Renderer>().enabled = true;
		}
		StopShowOverheatingLogo();
		m_playerCar.CarFX.StopDamageAlarmSFX();
		// Damage shown at the end is derived from the given life rather than the car, so 0.3 life
		// shows 70% and damage frame round(6.3) = 6.
		float fDamages = 1f - fPlayerLife;
		DamagesText.Text = Mathf.RoundToInt(fDamages * 100f) + "%";
		DamagesPreviousText.GetComponent<Renderer>().enabled = false;
		if (DamagesSprite != null)
		{
			DamagesSprite.PlayAnim(Mathf.Clamp(Mathf.RoundToInt(fDamages * 9f), 0, 9));
		}
		if (DamagesSlider != null)
		{
			DamagesSlider.Value = fDamages;
		}
		m_goTopRightBlock.SetActiveRecursively(false);
		m_goTopRightBlock.transform.Find("DAM").gameObject.SetActiveRecursively(true);
		m_goTopCenterBlock.SetActiveRecursively(false);
		if (m_bloodSpriteArray != null)
		{
			foreach (PackedSprite packedSprite in m_bloodSpriteArray)
			{
				packedSprite.GetComponent<Renderer>().enabled = false;
			}
		}
		// A dead car gets 2 s, then high drag to slow it, then 2 more seconds before the sequence
		// waits for it to land.
		if (!bPlayerIsAlive)
		{
			yield return new WaitForSeconds(2f);
			if (player != null)
			{
				player.rigidbody.drag = 10f;
			}
			yield return new WaitForSeconds(2f);
		}
		// Waits, frame by frame, until the car is on the ground before any popup opens.
		if (m_playerCar != null)
		{
			while (!m_playerCar.isGrounded)
			{
				yield return null;
			}
		}
		m_goTopRightBlock.SetActiveRecursively(false);
		if (!bPlayerIsAlive)
		{
			FF_BossPopup popup = FF_BossPopup.OpenPopup();
			if (popup != null)
			{
				popup.StartShowText(HudCamera, "str_gameover");
				yield return new WaitForSeconds(3f);
			}
		}
		if (!bPlayerIsAlive)
		{
			yield return StartCoroutine(ShowUserMustClickText());
		}
		FF_BossPopup.ClosePopup();
		if (m_gameOverSprite != null)
		{
			m_gameOverSprite.GetComponent<Renderer>().enabled = false;
		}
		// A surviving car is put into end mode with gravity off, rotation frozen and car control
		// in service mode. If it allows skipping, only the wait-for-click flag is set; otherwise
		// the boss comment for the conflict plays, with the key built from the conflict number
		// plus one in two digits (conflict 0 uses 01).
		if (bPlayerIsAlive && m_playerCar != null)
		{
			m_playerCar.m_bIsInEndMode = true;
			m_playerCar.GetComponent<Rigidbody>().useGravity = false;
			m_playerCar.GetComponent<Rigidbody>().freezeRotation = true;
			m_playerCar.GetComponent<lwCar_Control>().serviceMode = true;
			if (m_playerCar.m_bSkipEndDuration)
			{
				m_playerCar.m_bWaitForUserClickAfterWinBoss = true;
			}
			else
			{
				yield return new WaitForSeconds(GameSingleton.Instance.config.bossDelayBeforeEscape);
				FF_BossPopup popup = FF_BossPopup.OpenPopup();
				if (popup != null)
				{
					popup.StartShowText(HudCamera, "str_boss_comment" + (m_context.selectedConflict + 1).ToString("00"));
					yield return new WaitForSeconds(3f);
				}
				yield return StartCoroutine(ShowUserMustClickText());
				m_playerCar.m_bWaitForUserClickAfterWinBoss = true;
				FF_BossPopup.ClosePopup();
				yield return new WaitForSeconds(GameSingleton.Instance.config.bossDelayAfterEscape - 2f);
			}
		}
		if (m_EndingPanel != null && m_EndingPanelMulti != null)
		{
			bool bIsRaceInMulti = m_context.raceMode == RaceMode.Multi;
			// Builds a fresh score record: slots 0, 1, 5 and 6 come from life, missiles left,
			// distance ratio and shot precision, slots 2 to 4 are copied from the given data, then
			// the total is computed.
			EndScoreData endScoreData = new EndScoreData();
			endScoreData.m_data[0].fValue = fPlayerLife;
			endScoreData.m_data[1].fValue = (m_playerCar != null) ? m_playerCar.m_nMissileCount : 0f;
			endScoreData.m_data[5].fValue = GameSingleton.Instance.gameState.m_fDistanceToBossRatio;
			endScoreData.m_data[2] = scoreData.m_data[2];
			endScoreData.m_data[4] = scoreData.m_data[4];
			endScoreData.m_data[3] = scoreData.m_data[3];
			endScoreData.m_data[6].fValue = (m_playerCar != null) ? m_playerCar.ComputeShootPrecisionRatio() : 0f;
			endScoreData.ComputeTotalScore();
			if (bIsRaceInMulti && !GameContext.NET_USE_SINGLE_TEST)
			{
				m_context.netRcpMsg.SendRcpMsgEndConflict(endScoreData);
			}
			int nTotalScore = endScoreData.m_nTotalScore;
			m_goTopRightBlock.SetActiveRecursively(false);
			m_EndingPanel.gameObject.SetActiveRecursively(!bIsRaceInMulti);
			m_EndingPanelMulti.gameObject.SetActiveRecursively(bIsRaceInMulti);
			m_rewardCat = GarageCategory.Count;
			m_nRewardElem = -1;
			// Stars are counted before and after the solo win update; a higher count means a star
			// was won, and the reward branch is chosen only if that new star count also unlocks an
			// element.
			int nStarCountBefore = m_context.GetPlayerStarCount();
			if (!bIsRaceInMulti)
			{
				m_context.UpdateStarWin(nTotalScore);
			}
			int nStarCountAfter = m_context.GetPlayerStarCount();
			bool bWinStar = nStarCountAfter > nStarCountBefore;
			// With a reward, Next is the only end-menu button, which leads to the reward popup.
			if (bWinStar && m_context.IsElementUnlockedAtStar(nStarCountAfter, ref m_rewardCat, ref m_nRewardElem))
			{
				ContinueButtonEndMenu.gameObject.SetActiveRecursively(false);
				RestartButtonEndMenu.gameObject.SetActiveRecursively(false);
				NextButtonEndMenu.gameObject.SetActiveRecursively(true);
				QuitButtonEndMenu.gameObject.SetActiveRecursively(false);
				SelectConflictButton.gameObject.SetActiveRecursively(false);
			}
			else if (bIsRaceInMulti)
			{
				ContinueButtonEndMenu.gameObject.SetActiveRecursively(false);
				// In multiplayer only the server, or the single-machine test mode, may restart or
				// choose another conflict; restart is mirrored to the opposite side of quit.
				RestartButtonEndMenu.gameObject.SetActiveRecursively(Network.isServer || GameContext.NET_USE_SINGLE_TEST);
				RestartButtonEndMenu.transform.localPosition = -QuitButtonEndMenu.transform.localPosition;
				NextButtonEndMenu.gameObject.SetActiveRecursively(false);
				QuitButtonEndMenu.Text = lwLangManager.GetInstance().GetString("str_mnu_mainMenu").ToUpper();
				SelectConflictButton.gameObject.SetActiveRecursively(Network.isServer || GameContext.NET_USE_SINGLE_TEST);
				QuitButtonEndMenu.gameObject.SetActiveRecursively(true);
				// Walks up every parent of the quit button and activates it, so the button is not
				// hidden by an inactive ancestor.
				for (Transform parent = QuitButtonEndMenu.transform.parent; parent != null; parent = parent.parent)
				{
					parent.gameObject.SetActive(true);
				}
			}
			else
			{
				ContinueButtonEndMenu.gameObject.SetActiveRecursively(bPlayerIsAlive);
				RestartButtonEndMenu.gameObject.SetActiveRecursively(true);
				// Solo layout: alive shows continue and restart on opposite sides; dead hides
				// continue, puts restart in its place and shows quit on the opposite side.
				RestartButtonEndMenu.transform.localPosition = (bPlayerIsAlive ? -1 : 1) * ContinueButtonEndMenu.transform.localPosition;
				NextButtonEndMenu.gameObject.SetActiveRecursively(false);
				SelectConflictButton.gameObject.SetActiveRecursively(false);
				QuitButtonEndMenu.gameObject.SetActiveRecursively(!bPlayerIsAlive);
				QuitButtonEndMenu.transform.localPosition = -ContinueButtonEndMenu.transform.localPosition;
				// Outside mobile builds, Return and Space press restart, and Escape presses
				// continue when alive or quit when dead.
				if (!GameContext.MOBILE_VERSION)
				{
					StartCoroutine(AddKeyForValidation(RestartButtonEndMenu, KeyCode.Return));
					StartCoroutine(AddKeyForValidation(RestartButtonEndMenu, KeyCode.Space));
					if (bPlayerIsAlive)
					{
						StartCoroutine(AddKeyForValidation(ContinueButtonEndMenu, KeyCode.Escape));
					}
					else
					{
						StartCoroutine(AddKeyForValidation(QuitButtonEndMenu, KeyCode.Escape));
					}
				}
			}
			// Zero velocity and very high drag pin the wrecked car in place behind the end panel.
			if (!bPlayerIsAlive && player != null)
			{
				player.rigidbody.velocity = Vector3.zero;
				player.rigidbody.angularVelocity = Vector3.zero;
				player.rigidbody.drag = 1000f;
				player.rigidbody.angularDrag = 1000f;
			}
			camera.camera.fieldOfView = m_fEndingCameraFov;
			if (bIsRaceInMulti)
			{
				yield return StartCoroutine(m_EndingPanelMulti.ShowRanking(endScoreData, bWinStar));
			}
			else
			{
				yield return StartCoroutine(m_EndingPanel.ShowRanking(endScoreData, bWinStar));
			}
		}
	}

	/// <summary>
	/// Watches for the key while the button is active and rendered, and on each press feeds the
	/// button a pointer event of its own trigger type so it reacts as if clicked. The loop ends
	/// once the button is hidden.
	/// </summary>
	private IEnumerator AddKeyForValidation(UIButton btn, KeyCode code)
	{
		if (btn != null)
		{
			while (btn.gameObject.active && btn.GetComponent<Renderer>().enabled)
			{
				if (Input.GetKeyDown(code))
				{
					POINTER_INFO ptr = default(POINTER_INFO);
					ptr.evt = btn.whenToInvoke;
					btn.OnInput(ref ptr);
				}
				yield return null;
			}
		}
	}

	/// <summary>
	/// The collectible type doubles as an index into m_colVisualArray; out-of-range types are
	/// ignored. SHOOT replaces the stored total with the new value (seconds of extra fire), other
	/// types add to it, so two 50-point pickups show +100.
	/// </summary>
	public void ShowCollectibleVisual(FF_CollectibleType type, int nValue, Transform collectibleTr)
	{
		int nIndex = (int)type;
		if (nIndex >= 0 && nIndex < m_colVisualArray.Length)
		{
			int nTotal = m_colVisualArray[nIndex].m_nValue;
			if (type == FF_CollectibleType.SHOOT)
			{
				nTotal = nValue;
			}
			else
			{
				nTotal += nValue;
			}
			m_colVisualArray[nIndex].m_nValue = nTotal;
			string sTotalText = string.Empty;
			string sValueText = string.Empty;
			float fSize = 0f;
			FF_TextEffectType effectType = FF_TextEffectType.LIFE;
			switch (type)
			{
			case FF_CollectibleType.POINT:
				sTotalText = "+" + nTotal + lwLangManager.GetInstance().GetString("str_mnu_pts");
				sValueText = "+" + nValue + lwLangManager.GetInstance().GetString("str_mnu_pts");
				// Point text grows with the natural log of the value: 100 points give ln 100 × 2,
				// about 9.2.
				fSize = Mathf.Log(nValue) * 2f;
				effectType = FF_TextEffectType.POINTS;
				break;
			case FF_CollectibleType.LIFE:
				sTotalText = "+" + nTotal + "%";
				sValueText = "+" + nValue + "%";
				fSize = nValue;
				effectType = FF_TextEffectType.LIFE;
				break;
			case FF_CollectibleType.MISSILE:
				sTotalText = "+" + nTotal;
				// The plural missile string is chosen when the running total exceeds 1.
				string sMissileKey = "str_hud_missile" + ((nTotal > 1) ? "s" : string.Empty);
				sValueText = "+" + nValue + lwLangManager.GetInstance().GetString(sMissileKey);
				fSize = nValue * 5;
				effectType = FF_TextEffectType.MISSILES;
				break;
			case FF_CollectibleType.SHOOT:
				sTotalText = nTotal + "s";
				sValueText = nValue + "s";
				fSize = nValue * 2;
				effectType = FF_TextEffectType.SHOOT;
				break;
			}
			m_colVisualArray[nIndex].m_bonusText.Text = sTotalText;
			if (type == FF_CollectibleType.SHOOT)
			{
				// SHOOT stays visible for as many seconds as its total and refreshes its countdown
				// through OnShootSecondPassed; other types show for 1 s.
				m_colVisualArray[nIndex].m_fShowDuration = nTotal;
				m_colVisualArray[nIndex].m_onSecondPassedCbk = OnShootSecondPassed;
			}
			else
			{
				m_colVisualArray[nIndex].m_fShowDuration = 1f;
				m_colVisualArray[nIndex].m_onSecondPassedCbk = null;
			}
			StartCoroutine(m_colVisualArray[nIndex].ShowVisual());
			// Stopping by name before starting again keeps a single logo coroutine, so a new
			// pickup restarts its 2 s display instead of being hidden early by an older one.
			StopCoroutine("ShowCollectibleLogo");
			StartCoroutine("ShowCollectibleLogo", type);
			if (type == FF_CollectibleType.SHOOT)
			{
				ShowCollectibleBonusEffect(true);
			}
			if (type == FF_CollectibleType.MISSILE)
			{
				string sMissileKey = "str_hud_missile" + ((nTotal > 1) ? "s" : string.Empty);
				sTotalText += lwLangManager.GetInstance().GetString(sMissileKey);
			}
			float textSize = 10f + fSize * GameSingleton.Instance.config.m_fTextEffectSizeFactor;
			GameObject effectGo = FF_TextEffects.StartInstance(effectType, sValueText, textSize, Vector3.forward * 10f, 1f);
			GameSingleton.Instance.gameState.hud.ApplyWorldTargetToScreenPos(collectibleTr.position, effectGo.transform, 1f);
		}
	}

	/// <summary>
	/// Shows the collectible sprite with the animation for the type for 2 s, then hides it.
	/// </summary>
	private IEnumerator ShowCollectibleLogo(FF_CollectibleType type)
	{
		if (m_collectibleSprite != null)
		{
			m_collectibleSprite.GetComponent<Renderer>().enabled = true;
			switch (type)
			{
			case FF_CollectibleType.POINT:
				m_collectibleSprite.PlayAnim("Points");
				break;
			case FF_CollectibleType.LIFE:
				m_collectibleSprite.PlayAnim("Life");
				break;
			case FF_CollectibleType.MISSILE:
				m_collectibleSprite.PlayAnim("Missile");
				break;
			case FF_CollectibleType.SHOOT:
				m_collectibleSprite.PlayAnim("Shoot");
				break;
			}
			yield return new WaitForSeconds(2f);
			m_collectibleSprite.GetComponent<Renderer>().enabled = false;
		}
	}

	/// <summary>
	/// Rewrites the text of slot 3 with the extra-shoot time left, rounded up: 2.1 s shows 3s.
	/// </summary>
	private void OnShootSecondPassed()
	{
		int nSecondsLeft = Mathf.CeilToInt(m_playerCar.m_fExtraShootTimeLeft);
		m_colVisualArray[3].m_bonusText.Text = nSecondsLeft + "s";
	}

	public void ShowCollectibleBonusEffect(bool bShow)
	{
		if (BonusEffect != null)
		{
			BonusEffect.GetComponent<Renderer>().enabled = bShow;
		}
	}

	/// <summary>
	/// While the bonus effect is shown its alpha follows the extra-shoot time left: 0 on whole
	/// seconds and 1 on half seconds, one pulse per second.
	/// </summary>
	private void UpdateCollectibleBonusEffect()
	{
		if (BonusEffect != null && BonusEffect.GetComponent<Renderer>().enabled)
		{
			Color color = Color.white;
			color.a = Mathf.Cos(m_playerCar.m_fExtraShootTimeLeft * 2f * Mathf.PI + Mathf.PI) * 0.5f + 0.5f;
			BonusEffect.SetColor(color);
		}
	}

	/// <summary>
	/// Damage taken while below the 0.8 threshold flashes the corners: a base alpha of 0.75 times
	/// the damage ratio, plus a fade-out boost of 20 times the new damage. The sprites are switched
	/// on only while the last recorded damage text value is still 0.
	/// </summary>
	public void ShowDamagesOnCorners(float fNewDamages)
	{
		if (m_bloodSpriteArray != null)
		{
			if (m_nLastDmgValue == 0)
			{
				foreach (PackedSprite packedSprite in m_bloodSpriteArray)
				{
					packedSprite.GetComponent<Renderer>().enabled = true;
				}
			}
			float damagesValue = m_playerCar.DamagesValue;
			if (damagesValue < m_fBloodStartBlinkCoef)
			{
				Color color = Color.red;
				color.a = damagesValue * 0.75f;
				m_bPlayBloodCornerEffect = false;
				StartCoroutine(StartShowDamagesOnCorners(color, fNewDamages * 20f));
			}
		}
	}

	/// <summary>
	/// Fades the corner alpha from base plus boost down to base over 1 s, then leaves the base
	/// color. The boost is capped at one minus the base: with base 0.3 and boost 0.4 the alpha runs
	/// 0.7 to 0.3. A boost of 0 or less just sets the base color.
	/// </summary>
	private IEnumerator StartShowDamagesOnCorners(Color color, float fAddValue)
	{
		if (m_bloodSpriteArray != null)
		{
			if (fAddValue > 0f)
			{
				m_bPlayBloodCornerEffect = true;
				float fAlpha = color.a;
				float fInvAlpha = 1f - fAlpha;
				float fTime = 0f;
				float fTimer = 1f;
				float fRatio = 0f;
				fAddValue = Mathf.Min(fAddValue, fInvAlpha);
				while (fTime < fTimer && m_bPlayBloodCornerEffect)
				{
					fRatio = fTime / fTimer;
					color.a = fAlpha + fAddValue * (1f - fRatio);
					foreach (PackedSprite packedSprite in m_bloodSpriteArray)
					{
						packedSprite.SetColor(color);
					}
					fTime += Time.deltaTime;
					yield return null;
				}
				color.a = fAlpha;
			}
			foreach (PackedSprite packedSprite in m_bloodSpriteArray)
			{
				packedSprite.SetColor(color);
			}
		}
	}

	/// <summary>
	/// Records which element is equipped now, before the popup changes it, then opens the reward
	/// popup for the unlocked element and starts the blinking preview.
	/// </summary>
	public override void Next(IUIObject obj)
	{
		base.Next(obj);
		m_nRewardOldElem = GetCurrentIndexByCat(m_rewardCat);
		FF_RewardPopup.OpenPopup();
		FF_RewardPopup popup = FF_RewardPopup.GetInstance();
		popup.SetRewardCallBack(OnRewardValidation);
		popup.SetRewardElement(m_rewardCat, m_nRewardElem);
		StartCoroutine(ShowLockedEquipement(m_rewardCat, m_nRewardElem, m_nRewardOldElem));
	}

	/// <summary>
	/// Accepting equips the reward for real; declining restores the old element in test mode.
	/// Continue and, for conflicts below 9, restart come back on the GUI layer, and Next is hidden.
	/// </summary>
	private void OnRewardValidation(bool bEquipNow)
	{
		if (bEquipNow)
		{
			ChangeEquipement(m_rewardCat, m_nRewardElem, true, false);
		}
		else
		{
			ChangeEquipement(m_rewardCat, m_nRewardOldElem, false, true);
		}
		ContinueButtonEndMenu.gameObject.SetActiveRecursively(true);
		lwUtils.SetLayerRecursively(ContinueButtonEndMenu.transform, LayerMask.NameToLayer("GUI"));
		if (m_context.selectedConflict < 9)
		{
			RestartButtonEndMenu.gameObject.SetActiveRecursively(true);
			lwUtils.SetLayerRecursively(RestartButtonEndMenu.transform, LayerMask.NameToLayer("GUI"));
		}
		NextButtonEndMenu.gameObject.SetActiveRecursively(false);
	}

	/// <summary>
	/// Returns the element currently used for the pending reward's category, the reward element
	/// itself for upgrades, or -1 for any other category.
	/// </summary>
	public int GetCurrentIndexByCat(GarageCategory cat)
	{
		int result = -1;
		switch (m_rewardCat)
		{
		case GarageCategory.BRAKELIGHTS:
			result = m_context.GetCurrentCarBrakeLightsId();
			break;
		case GarageCategory.UPGRADE:
			result = m_nRewardElem;
			break;
		case GarageCategory.PAINTING:
			result = m_context.GetEquipedSticker(m_context.selectedCar);
			break;
		}
		return result;
	}

	/// <summary>
	/// Previews the reward on the car while the popup is open: every 0.8 s it switches to the new
	/// element with two quick flickers (0.2 s new, 0.1 s old) and keeps it for 0.3 s, then switches
	/// back for 0.8 s. Each change checks the popup again, since it can close during a wait.
	/// </summary>
	private IEnumerator ShowLockedEquipement(GarageCategory cat, int nIndex, int nOldIndex)
	{
		float fTime = 0f;
		float fTimer = 0.8f;
		bool bShow = false;
		while (FF_RewardPopup.IsPopupOpened())
		{
			if (fTime > fTimer)
			{
				bShow = !bShow;
				if (bShow)
				{
					for (int i = 0; i < 2; i++)
					{
						if (FF_RewardPopup.IsPopupOpened())
						{
							ChangeEquipement(cat, nIndex, true, true);
						}
						yield return new WaitForSeconds(0.2f);
						if (FF_RewardPopup.IsPopupOpened())
						{
							ChangeEquipement(cat, nOldIndex, false, true);
						}
						yield return new WaitForSeconds(0.1f);
					}
				}
				if (FF_RewardPopup.IsPopupOpened())
				{
					ChangeEquipement(cat, (!bShow) ? nOldIndex : nIndex, bShow, true);
				}
				fTime = 0f;
				fTimer = ((!bShow) ? 0.8f : 0.3f);
			}
			fTime += Time.deltaTime;
			yield return null;
		}
	}

	/// <summary>
	/// Applies one element to the selected car by category, then refreshes the car's upgrades and
	/// custom parts so the model shows the change straight away.
	/// </summary>
	private void ChangeEquipement(GarageCategory cat, int nIndex, bool bEquiped, bool bTest)
	{
		switch (cat)
		{
		case GarageCategory.UPGRADE:
			m_context.EquipUpgrade(m_context.selectedCar, nIndex, bEquiped, bTest);
			break;
		case GarageCategory.PAINTING:
			m_context.SetEquipSticker(m_context.selectedCar, nIndex, bTest);
			break;
		case GarageCategory.BRAKELIGHTS:
			m_context.SetCurrentCarBrakeLightsId(nIndex, bTest);
			break;
		}
		m_playerCar.gameObject.GetComponent<lwCar_Upgrades>().UpdateUpgrades();
		m_playerCar.gameObject.GetComponent<lwCar_Custom>().UpdateCustom();
	}

	public void SetReticleTarget(Vector3 v3Target)
	{
		// A zero vector is taken as no target, so the reticle keeps its last position.
		if (m_reticleSprite != null && v3Target != Vector3.zero)
		{
			ApplyWorldTargetToScreenPos(v3Target, m_reticleSprite.transform, Time.deltaTime * 10f);
		}
	}

	public void SetReticle2Target(Vector3 v3Target, float fMagnetCoef)
	{
		if (m_reticle2Sprite != null && v3Target != Vector3.zero)
		{
			ApplyWorldTargetToScreenPos(v3Target, m_reticle2Sprite.transform, Time.deltaTime * 10f);
			Color color = m_reticle2Sprite.color;
			// Red and green fall as the magnet coefficient rises: 0.25 gives 0.75 for both,
			// tinting the second reticle toward its blue.
			color.r = 1f - fMagnetCoef;
			color.g = 1f - fMagnetCoef;
			m_reticle2Sprite.SetColor(color);
		}
	}

	public void SetEnemyLockTarget(Vector3 v3Target)
	{
		if (m_enemyLockSprite != null && v3Target != Vector3.zero)
		{
			ApplyWorldTargetToScreenPos(v3Target, m_enemyLockSprite.transform, Time.deltaTime * 15f);
		}
	}

	/// <summary>
	/// Projects a world point through the race camera and converts it to HUD-camera units, then
	/// moves the transform toward it by fRatio (1 snaps, Time.deltaTime × 10 eases). With
	/// orthographic size 5 and aspect 1.5, a point three quarters across the screen gives x = 0.25
	/// × 10 × 1.5 = 3.75.
	/// </summary>
	public void ApplyWorldTargetToScreenPos(Vector3 v3Target, Transform tr, float fRatio)
	{
		Camera czCamera = GameSingleton.Instance.gameState.GetCZCamera();
		Camera hudCamera = HudCamera;
		Vector3 screenPos = czCamera.WorldToScreenPoint(v3Target);
		Vector3 position = tr.position;
		float fHeight = hudCamera.orthographicSize * 2f;
		float fX = (screenPos.x / czCamera.pixelWidth - 0.5f) * fHeight * hudCamera.aspect;
		float fY = (screenPos.y / czCamera.pixelHeight - 0.5f) * fHeight;
		position.x = Mathf.Lerp(position.x, fX, fRatio);
		position.y = Mathf.Lerp(position.y, fY, fRatio);
		tr.position = position;
	}

	public void SetReticleVisible(bool bVisible)
	{
		if (m_reticleSprite != null)
		{
			m_reticleSprite.GetComponent<Renderer>().enabled = bVisible;
		}
		if (m_reticle2Sprite != null)
		{
			m_reticle2Sprite.GetComponent<Renderer>().enabled = bVisible;
		}
	}

	public void SetEnemyLockVisible(bool bVisible)
	{
		if (m_enemyLockSprite != null)
		{
			m_enemyLockSprite.GetComponent<Renderer>().enabled = bVisible;
		}
	}

	public void SetEnemyLockAnimation(string sAnim)
	{
		if (m_enemyLockSprite != null)
		{
			m_enemyLockSprite.PlayAnim(sAnim);
		}
	}

	/// <summary>
	/// The pause menu is hidden while the controls popup is open and shown again by
	/// OnCloseControlsPopup.
	/// </summary>
	public void OnControlsClicked(IUIObject obj)
	{
		m_context.PlaySFX(SFX.Validate);
		FF_ControlsPopup controlsPopup = FF_ControlsPopup.OpenPopup();
		controlsPopup.SetControlsCallBack(OnCloseControlsPopup);
		PauseMenu.SetActiveRecursively(false);
	}

	public void OnCloseControlsPopup()
	{
		PauseMenu.SetActiveRecursively(true);
	}

	/// <summary>
	/// Ignores the call while the logo is already running, so only one loop plays.
	/// </summary>
	public void StartShowOverheatingLogo()
	{
		if (!m_bIsOverheatingStarted)
		{
			StartCoroutine(ShowOverheatingLogo());
		}
	}

	/// <summary>
	/// Clearing the flag ends the logo loop on its next frame, which then hides the sprite; the
	/// overheat sound is stopped here.
	/// </summary>
	public void StopShowOverheatingLogo()
	{
		m_bIsOverheatingStarted = false;
		if (m_playerCar.CarFX != null)
		{
			m_playerCar.CarFX.StopOverheatSFX();
		}
	}

	private IEnumerator ShowOverheatingLogo()
	{
		if (m_overheatingSprite != null)
		{
			m_bIsOverheatingStarted = true;
			m_overheatingSprite.GetComponent<Renderer>().enabled = true;
			m_playerCar.CarFX.PlayOverheatSFX();
			float fTime = 0f;
			Color color = Color.white;
			while (m_bIsOverheatingStarted)
			{
				// Alpha goes from 0 up to 1 and back about three times a second.
				color.a = 0.5f - Mathf.Cos(fTime * 20f) * 0.5f;
				m_overheatingSprite.SetColor(color);
				fTime += Time.deltaTime;
				yield return null;
			}
			m_overheatingSprite.GetComponent<Renderer>().enabled = false;
		}
	}

	/// <summary>
	/// Shows the skip prompt with the mobile string variant on mobile builds, shows the cursor
	/// outside the editor, and pulses it until any key or click, then plays the validate sound and
	/// hides it. Without the text object it returns at once.
	/// </summary>
	private IEnumerator ShowUserMustClickText()
	{
		if (m_gameOverSkipText != null)
		{
			m_gameOverSkipText.GetComponent<Renderer>().enabled = true;
			if (!Application.isEditor)
			{
				Screen.showCursor = true;
			}
			string sTextId = "str_mnu_skip";
			if (GameContext.MOBILE_VERSION)
			{
				sTextId += "_ios";
			}
			m_gameOverSkipText.Text = lwLangManager.GetInstance().GetString(sTextId);
			float fTime = 0f;
			Color color = Color.white;
			while (!Input.anyKeyDown)
			{
				color.a = 1f - Mathf.Cos(fTime * 5f);
				m_gameOverSkipText.SetColor(color);
				fTime += Time.deltaTime;
				yield return null;
			}
			GameSingleton.Instance.context.PlayOneShotSFX(SFX.Validate);
			m_gameOverSkipText.GetComponent<Renderer>().enabled = false;
		}
	}
}
