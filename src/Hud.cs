/*
 * Runs the in-race HUD as a base class whose UpdateHUD, SetHudInfo, InitValues and Next can be
 * overridden. Start caches the shared game context, lays out or hides the touch buttons and wires
 * each menu button to its handler. Update then polls pause input every frame until the ending
 * phase begins. Pause and UnPause bracket each other: they save and restore the time settings and,
 * in multiplayer, exchange pause messages with the peer. Every exit path fades to black with
 * FadeOut before loading a scene, sometimes after a Chartboost interstitial.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using lwGUI;

public class Hud : MonoBehaviour
{
  // General texts
  // ///////////////////////////////////////////////////////////////////
  protected enum TextUpdatePart
  {
    SCORE_UPDATE = 0,
    MISSILES_UPDATE,
    DISTANCE_BOSS_UPDATE,
    SPEED_UPDATE,
    FLIGHT_TIME_UPDATE,
    DAMAGES_UPDATE,
    nTextUpdateCount
  }

  /// <summary>
  /// Index into CountDownSpriteArray: READY is element 0 and GO is element 1. Count matches
  /// neither, so passing it to SetCountDown hides both sprites.
  /// </summary>
  public enum CountDownType
  {
    READY = 0,
    GO,
    Count
  }

  /// <summary>
  /// Index into GFX_SpriteArray. Count is a past-the-end value that ShowGFX treats as hide
  /// everything, so a new effect must go before it and the array must grow to match.
  /// </summary>
  public enum GFX
  {
    CRASH = 0,
    WRONG_WAY,
    Count
  }

  private enum StateGoals
  {
    RANK1 = 1,
    RANK2,
    RANK3
  }

  public static float MINIMUM_CASH = 10.0f;

  /// <summary>
  /// Root of the on-screen touch buttons; it may be null, and every use here checks for that.
  /// </summary>
  public GameObject iOSButtons = null;

  public PackedSprite[] CountDownSpriteArray = null;

  // BuyPopup
  //////////////////////////////////
  public BuyPopup m_BuyPopup;

  // Boost UI
  ///////////////////////////////////
  public float BoostMaskXposRedux = 0.72448f;

  public SpriteText SpeedText = null;
  public SpriteText SpeedUnitText = null;

  public GameObject PauseMenu = null;
  public GameObject m_goTopLeftBlock = null;
  public GameObject m_goTopCenterBlock = null;
  public GameObject m_goTopRightBlock = null;

  public UIButton RestartButton = null;
  public UIButton RestartButtonEndMenu = null;
  public UIButton ContinueButtonEndMenu = null;
  public UIButton NextButtonEndMenu = null;
  public UIButton QuitButtonEndMenu = null;
  public UIButton SelectConflictButton = null;
  public UIButton ResumeButton = null;
  public UIButton MenuButton = null;
  public UIButton AbortButton = null;
  public UIButton ControlsButton = null;

  public EndBoxTexts m_EndingPanel = null;
  public EndBoxTexts m_EndingPanelMulti = null;
  public Camera HudCamera = null;

  /// <summary>
  /// Full-screen sprite whose alpha FadeIn and FadeOut drive; m_bIsFading stays true while either
  /// one is running.
  /// </summary>
  public PackedSprite m_Fader = null;
  public bool m_bIsFading = false;

  /// <summary>
  /// Time settings captured by Pause and put back by UnPause; these defaults only matter if UnPause
  /// runs before any Pause.
  /// </summary>
  private float m_fTimeScaleBeforePause = 1.0f;
  private float m_fFixedDeltaTimeBeforePause = 0.02f;

  /// <summary>
  /// Set from outside while the player brakes, boosts or drifts; while any of them is true, a
  /// screen touch cannot open the pause menu.
  /// </summary>
  public bool Braking;
  public bool Boosting;
  public bool Drifting;

  protected GameContext m_context = null;
  /// <summary>
  /// Set by ShowEndingMessage and never cleared here; once it is true, Update stops refreshing the
  /// HUD and polling pause input.
  /// </summary>
  protected bool m_bEndingPhase = false;

  public bool bEndingPhase
  {
    get
    {
      return m_bEndingPhase;
    }
  }

  /// <summary>
  /// Camera and look-at offsets in the car's local space, used to frame the car at the finish. The
  /// Left pair is used off a back track and the Right pair on one.
  /// </summary>
  public Vector3 m_v3RelativeCameraOffsetLeft = new Vector3(-1.51f, 0.97f, 7.05f);
  public Vector3 m_v3RelativeCameraOffsetRight = new Vector3(2.27f, 0.97f, 7.05f);
  public Vector3 m_v3RelativeTargetOffsetLeft = new Vector3(0.1f, 0.97f, 5.22f);
  public Vector3 m_v3RelativeTargetOffsetRight = new Vector3(3.6f, 0.97f, -2.24f);

  public float m_fEndingCameraFov = 60.0f;

  // General
  // ///////////////////////////////////////////////////////////////////

  private delegate void AfterInterstitialDelegate();

  /// <summary>
  /// Hides the effect sprites and shows READY in Awake, so the countdown state is already set
  /// before any Start runs.
  /// </summary>
  void Awake()
  {
    HideGFX();
    SetCountDown(CountDownType.READY);
  }

  protected virtual void Start()
  {
    if (GameContext.SHOW_FPS)
    {
      m_fps = gameObject.AddComponent<FPS>();
    }

    m_context = GameSingleton.Instance.context;

    if ((iOSButtons != null))
    {
      if (GameContext.MOBILE_VERSION)
      {
        if (GameContext.IPHONE_PLATFORM)
        {
          Vector3 position = Vector3.zero;
          // On iPhone every button is scaled by fScale, and each axis offset larger than 10 units
          // is pushed outward by the same factor. For example, x = 100 becomes 134 while x = 5
          // stays put, so buttons near the centre line stay centred.
          float fScale = 1.34f;
          UIButton[] buttons = iOSButtons.GetComponentsInChildren<UIButton>();
          foreach (UIButton btn in buttons)
          {
            position = btn.transform.localPosition;
            position.x *= Mathf.Abs(position.x) > 10f ? fScale : 1.0f;
            position.y *= Mathf.Abs(position.y) > 10f ? fScale : 1.0f;
            btn.transform.localPosition = position;
            btn.transform.localScale = Vector3.one * fScale;
          }
        }
      }
      else
      {
        // Non-mobile builds hide the touch buttons entirely, which also makes UpdatePauseInput
        // skip its touch check.
        iOSButtons.SetActiveRecursively(false);
      }
    }

    // The pause menu and both end panels start hidden; Pause and ShowEndingMessage activate them
    // later.
    PauseMenu.SetActiveRecursively(false);
    m_EndingPanel.gameObject.SetActiveRecursively(false);
    m_EndingPanelMulti.gameObject.SetActiveRecursively(false);

    Transform trans = m_goTopLeftBlock.transform.Find("Boost/Boost4");
    if (trans != null)
    {
      trans.gameObject.SetActiveRecursively(false);
    }

    // Both restart buttons share one handler, which itself chooses between an advert and an
    // immediate restart.
    ResumeButton.SetValueChangedDelegate(Resume);
    RestartButton.SetValueChangedDelegate(Restart);
    RestartButtonEndMenu.SetValueChangedDelegate(Restart);
    NextButtonEndMenu.SetValueChangedDelegate(Next);
    ContinueButtonEndMenu.SetValueChangedDelegate(Continue);
    QuitButtonEndMenu.SetValueChangedDelegate(BackToMenu);
    SelectConflictButton.SetValueChangedDelegate(BackToWorldMap);

    // A multiplayer client cannot restart: its handler is removed and the button disabled, and
    // Pause re-enables Restart only on the server.
    if (m_context.raceMode == RaceMode.Multi && Network.isClient)
    {
      RestartButton.SetValueChangedDelegate(null);
      RestartButton.SetControlState(UIButton.CONTROL_STATE.DISABLED);
    }
  }

  protected virtual void OnDestroy()
  {
    iOSButtons = null;
    CountDownSpriteArray = null;

    SpeedText = null;
    SpeedUnitText = null;
    PauseMenu = null;

    RestartButton = null;
    RestartButtonEndMenu = null;
    ContinueButtonEndMenu = null;
    NextButtonEndMenu = null;
    QuitButtonEndMenu = null;
    SelectConflictButton = null;
    ResumeButton = null;
    MenuButton = null;
    m_Fader = null;
  }

  public virtual void InitValues()
  {
  }

  void Update()
  {
    // Nothing runs once the ending phase starts, nor while the game state is missing or still
    // initializing.
    if (!m_bEndingPhase)
    {
      GameState gameState = GameSingleton.Instance.gameState;
      if (!gameState || (gameState.phase == GameState.Phase.Initialization))
      {
        return;
      }

      UpdateHUD();    // update the graphics

      // check if pause is pressed
      UpdatePauseInput();

      // Counts 0 to 6 and then wraps, giving a seven-frame cycle that derived HUDs can read from
      // this protected field.
      m_nFrameCountAfterTextUpdate++;
      if (m_nFrameCountAfterTextUpdate > 6)
      {
        m_nFrameCountAfterTextUpdate = 0;
      }
    }
  }

  protected void UpdatePauseInput()
  {
    // A touch can pause the game only when the touch buttons exist and are active.
    if (GameContext.MOBILE_VERSION && iOSButtons != null && iOSButtons.active)
    {
      if (IsIOsTouchEnterInPause() == true)
      {
        Pause();
      }
    }

    // Key and pad pause handling runs on desktop and in the editor. It is suspended while the
    // controls popup is open, so popup input isn't taken as a pause.
    if (!GameContext.MOBILE_VERSION || Application.isEditor)
    {
      //Buy/Controls popup
      if (!FF_ControlsPopup.IsPopupOpened())
      {
        if (GameContext.isPaused == true)
        {
          //Debuging Flying cheat code
          if (m_context.m_cheatCodes.m_bIsEnabled)
          {
            if (Input.GetButtonDown("Flying"))
            {
              UnPause();
            }
          }
          else
          {
            if (Input.GetButtonDown("Pause"))
            {
              UnPause();
            }
          }
        }
        else
        {
          if (Input.GetButtonDown("Pause"))
          {
            Pause();
          }
        }
      }
    }
  }

  protected virtual bool IsIOsTouchEnterInPause()
  {
    // A pause touch needs a fresh first touch while no drive action is held and the game isn't
    // already paused. Unity measures touch y from the bottom, so on a 640-pixel-high screen only
    // touches above y = 192 count, and the lower 30 percent is ignored.
    if ((Input.touchCount > 0) && (Drifting == false) && (Boosting == false) && (Braking == false) && (GameContext.isPaused == false))
    {
      Touch touch = Input.GetTouch(0);
      if ((touch.phase == TouchPhase.Began))
        {
        if (touch.position.y > Screen.height * 0.3f)
        {
          return true;
        }
      }
    }

    return false;
  }

  /// <summary>
  /// Empty here; Update calls it every racing frame, so derived HUDs override it to redraw.
  /// </summary>
  protected virtual void UpdateHUD()
  {
  }

  public string ConvertDistanceInPathIndexToString(float fDistance)
  {
    string sDistance = string.Empty;
    if (GameSingleton.Instance.pathAdapter != null)
    {
      // The reciprocal of meter2VisualPathIndex turns a path-index distance into metres. With 2
      // path units per metre, 100 units gives 50, shown as 50m, or 55yd after the 1.0936133
      // metre-to-yard factor. There is an empty result without a path adapter, and a value that
      // rounds to 0 prints no digits under the # format.
      float fMetersPerPathIndex = 1 / GameSingleton.Instance.pathAdapter.meter2VisualPathIndex;

      // show miles per hour / yards
      if (m_context.bShowMph)
      {
        float fYardsPerPathIndex = fMetersPerPathIndex * 1.0936133f;

        sDistance = Mathf.Round(fDistance * fYardsPerPathIndex).ToString("#") + "yd";
      }
      // show kilometers per hour / meters
      else
      {
        sDistance = Mathf.Round(fDistance * fMetersPerPathIndex).ToString("#") + "m";
      }
    }

    return sDistance;
  }

  public string ConvertDistanceToString(float fDistance)
  {
    string sDistance = string.Empty;
    if (m_context.bShowMph)
    {
      sDistance = (fDistance / 1609.344f).ToString("#0.00") + "mi";
    }
    else
    {
      sDistance = Mathf.Round(fDistance).ToString("#") + "m";
    }

    return sDistance;
  }

  public void Pause()
  {
    Pause(false);
  }

  /// <summary>
  /// bIsPausedByOther is true when the remote player caused the pause. In that case every
  /// pause-menu button is disabled and the context flag is set, so only the peer can resume.
  /// </summary>
  public void Pause(bool bIsPausedByOther)
  {
    GameState gameState = GameSingleton.Instance.gameState;
    // Pausing is refused in any phase other than Racing.
    if (gameState.phase != GameState.Phase.Racing)
    {
      return;
    }

    // Captured before TogglePause runs, so UnPause can restore whatever time scale and physics
    // step were active.
    m_fTimeScaleBeforePause = Time.timeScale;
    m_fFixedDeltaTimeBeforePause = Time.fixedDeltaTime;

    m_context.TogglePause(true);

    if (m_context.raceMode == RaceMode.Multi)
    {
      if (bIsPausedByOther)
      {
        ResumeButton.SetControlState(UIButton.CONTROL_STATE.DISABLED);
        RestartButton.SetControlState(UIButton.CONTROL_STATE.DISABLED);
        MenuButton.SetControlState(UIButton.CONTROL_STATE.DISABLED);
        AbortButton.SetControlState(UIButton.CONTROL_STATE.DISABLED);
        ControlsButton.SetControlState(UIButton.CONTROL_STATE.DISABLED);

        m_context.m_bIsGamePausedByOther = true;
      }
      else
      {
        // Only the host, or a single-machine network test, gets a working Restart. The local pause
        // is broadcast to the peer unless testing alone.
        if (Network.isServer || GameContext.NET_USE_SINGLE_TEST)
        {
          RestartButton.SetControlState(UIButton.CONTROL_STATE.NORMAL);
        }
        ResumeButton.SetControlState(UIButton.CONTROL_STATE.NORMAL);
        MenuButton.SetControlState(UIButton.CONTROL_STATE.NORMAL);
        AbortButton.SetControlState(UIButton.CONTROL_STATE.NORMAL);
        ControlsButton.SetControlState(UIButton.CONTROL_STATE.NORMAL);

        if (!GameContext.NET_USE_SINGLE_TEST)
        {
          m_context.netRcpMsg.SendRcpMsgPause(true);
        }
      }
    }

    PauseMenu.SetActiveRecursively(true);

    if (!Application.isEditor)
    {
      Screen.showCursor = true;
    }

    m_context.SetVolumeRatio(0.5f, 0.0f);

    // release resources to avoid out of memory crash
    GameSingleton.Instance.ReleaseLoadedResources();
  }

  public void UnPause()
  {
    UnPause(false);
  }

  public void UnPause(bool bIsUnpausedByOther)
  {
    // While the remote player holds the pause, a local resume request is ignored; only
    // UnPause(true) from the peer clears the flag.
    if (m_context.m_bIsGamePausedByOther && !bIsUnpausedByOther)
    {
      return;
    }

    m_context.TogglePause(false);

    // A remote unpause only clears the flag, while a local one is sent to the peer, so an incoming
    // unpause is never sent back.
    if (m_context.raceMode == RaceMode.Multi && !GameContext.NET_USE_SINGLE_TEST)
    {
      if (bIsUnpausedByOther)
      {
        m_context.m_bIsGamePausedByOther = false;
      }
      else
      {
        m_context.netRcpMsg.SendRcpMsgPause(false);
      }
    }

    // Restores the values Pause saved; the time scale goes through the context, while
    // fixedDeltaTime is set directly.
    m_context.ScaleTime(m_fTimeScaleBeforePause);
    Time.fixedDeltaTime = m_fFixedDeltaTimeBeforePause;

    PauseMenu.SetActiveRecursively(false);

    if (!Application.isEditor)
    {
      Screen.showCursor = false;
    }

    m_context.SetVolumeRatio(1.0f);
  }

  protected void BackToMenu(IUIObject obj)
  {
    GameState gameState = GameSingleton.Instance.gameState;

    // In multiplayer, leaving before the race ends tells the peer; after the end of the race no
    // message is sent.
    if (m_context.raceMode == RaceMode.Multi && !gameState.m_bEndOfRace)
    {
      m_context.netRcpMsg.SendRcpMsgMainMenu();
    }

    BackToMenu();
  }

  public void BackToWorldMap(IUIObject obj)
  {
    // Unlike BackToMenu, this sets m_bGetToCorrectRaceMenu even in multiplayer and keeps the
    // multiplayer objects, because FadeBackToMenu gets false.
    m_context.m_bGetToCorrectRaceMenu = true;
    m_context.PlaySFX(SFX.Back);

    StartCoroutine(FadeBackToMenu(false));
  }

  private IEnumerator FadeBackToMenu(bool bResetMulti)
  {
    yield return StartCoroutine(FadeOut(1.0f, Color.black));

    // Time.timeScale survives scene loads, so it is reset here in case the game was paused or
    // slowed.
    Time.timeScale = 1.0f;

    // With bResetMulti, the game state's coroutines are stopped before the shared race and network
    // data are destroyed, so none of them keeps running against destroyed objects.
    if (bResetMulti && m_context.raceMode == RaceMode.Multi)
    {
      GameSingleton.Instance.gameState.StopAllCoroutines();
      m_context.DestroyConcurrentData();
      m_context.DestroyNetworkObject();
    }

    if (!Application.isEditor)
    {
      Screen.showCursor = true;
    }

    m_context.Application_LoadLevel("menu");
  }

  public void Restart()
  {
    StartCoroutine(FadeRestart());
  }

  public void Restart(IUIObject obj)
  {
    if (m_context.raceMode == RaceMode.Multi)
    {
      // Tells the peer to restart the same conflict and clears any pause the peer holds, because
      // the race is about to reload.
      m_context.netRcpMsg.SendRcpMsgRestart(m_context.selectedConflict);
      m_context.m_bIsGamePausedByOther = false;
    }

    m_context.PlaySFX(SFX.Validate);

    // The advert is shown only when the game isn't paused, which excludes the pause menu. The
    // button is hidden and UI input locked, so it can't be pressed twice while the interstitial
    // plays. ShowChartBoostInterstial then unlocks input and restarts.
    if (GameContext.USE_CHARTBOOST_AFTER_SCORE && GameContext.IsFreemiumActivated() && !GameContext.isPaused)
    {
      GameObject goButton = obj.gameObject;
      goButton.SetActive(false);
      goButton.renderer.enabled = false;
      UIManager.instance.LockInput();
      StartCoroutine(ShowChartBoostInterstial(Restart));
    }
    else
    {
      Restart();
    }
  }

  public void Continue(IUIObject obj)
  {
    m_context.PlaySFX(SFX.Validate);


    // Same advert flow as Restart, without the pause check, followed by DoContinue.
    if (GameContext.USE_CHARTBOOST_AFTER_SCORE && GameContext.IsFreemiumActivated())
    {
      GameObject goButton = obj.gameObject;
      goButton.SetActive(false);
      goButton.renderer.enabled = false;
      UIManager.instance.LockInput();
      StartCoroutine(ShowChartBoostInterstial(DoContinue));
    }
    else
    {
      DoContinue();
    }
  }

  /// <summary>
  /// Waits for the Freemium interstitial coroutine to finish, unlocks UI input, then runs the
  /// follow-up action; a null callback only unlocks input.
  /// </summary>
  private IEnumerator ShowChartBoostInterstial(AfterInterstitialDelegate cbk)
  {
    Debug.Log("ShowChartBoostInterstial " + cbk);
    yield return StartCoroutine(Freemium.GetInstance().ShowChartBoostInterstitial("AfterScore"));
    UIManager.instance.UnlockInput();
    if (cbk != null)
    {
      // execute action
      cbk();
    }
  }

  private void DoContinue()
  {
    // Continuing from conflict 3 goes to 4. From 9 at difficulty 0 or 1, it moves to conflict 0 of
    // the next difficulty. From 9 at difficulty 2, the selection stays unchanged.
    int nLastConflictIdx = 9; // superConflictID
    // The end-of-season and star flags are read before the selection advances, so they describe
    // the race just finished.
    bool bIsEndOfSeason = m_context.selectedConflict == nLastConflictIdx;
    bool bIsStarWon = m_context.GetConflictState(m_context.m_difficulty, m_context.selectedConflict) == ConflictState.STAR;

    int nConflictIdx = m_context.selectedConflict;
    int nConflictDif = (int)m_context.m_difficulty;

    if (nConflictIdx < nLastConflictIdx)
    {
      m_context.selectedConflict++;
    }
    else
      if (nConflictDif < 2)
    {
      m_context.m_difficulty = (DifficultyLevel)((int)m_context.m_difficulty + 1);
      m_context.selectedConflict = 0;
    }

    // The next track is looked up in the config table by the newly selected conflict, and the
    // context is told the new conflict and difficulty.
    m_context.selectedRace = GameSingleton.Instance.config.conflictToTrackArray[m_context.selectedConflict];
    m_context.UpdateConflictDif(m_context.selectedConflict, (int)m_context.m_difficulty);

    // Offer rate us popup
    // /////////////////////////
    if (bIsEndOfSeason)
    {
      if (GameContext.IPHONE_VERSION && !GameContext.IPHONE4_PLATFORM)
      {
        m_context.m_bShowRatePopup = true;
      }

      // Finishing conflict 9 loads the ending cutscene instead of returning to the menu.
      m_context.Application_LoadLevel("CutScene_Fin");
    }
    else
    {
      BackToMenu();

      // offer rate us ?
      if (GameContext.IsFreemiumActivated())
      {
        // In freemium, after either of the two conflicts ending at FREEMIUM_TRACK_NEED_FACEBOOK
        // with a star won, the rate popup is flagged. The m_bGetToCorrectRaceMenu flag that
        // BackToMenu just set is then cleared again.
        if (nConflictIdx == GameContext.FREEMIUM_TRACK_NEED_FACEBOOK ||
            nConflictIdx == GameContext.FREEMIUM_TRACK_NEED_FACEBOOK - 1)
        {
          if (GameContext.IPHONE_VERSION && !GameContext.IPHONE4_PLATFORM && bIsStarWon)
          {
            m_context.m_bShowRatePopup = true;
            m_context.m_bGetToCorrectRaceMenu = false;
          }
        }
      }
    }
  }

  public virtual void Next(IUIObject obj)
  {
    m_context.PlaySFX(SFX.Validate);

    // Moving the end panel to Ignore Raycast stops it from taking clicks, and all end buttons are
    // hidden. Restart is placed at the mirror of Continue's position, so (120, -40) becomes (-120,
    // 40).
    lwUtils.SetLayerRecursively(m_EndingPanel.transform, LayerMask.NameToLayer("Ignore Raycast"));
    ContinueButtonEndMenu.gameObject.SetActiveRecursively(false);
    RestartButtonEndMenu.gameObject.SetActiveRecursively(false);
    RestartButtonEndMenu.transform.localPosition = -ContinueButtonEndMenu.transform.localPosition;
    QuitButtonEndMenu.gameObject.SetActiveRecursively(false);
    SelectConflictButton.gameObject.SetActiveRecursively(false);
  }

  public void Quit(IUIObject obj)
  {
    m_context.PlaySFX(SFX.Back);
    StartCoroutine(ConfirmQuit());
  }

  public IEnumerator ConfirmQuit()
  {
    // Waits for the popup's answer, then half a second more, and quits only on a positive
    // response.
    yield return StartCoroutine(m_BuyPopup.ConfirmQuit());

    yield return new WaitForSeconds(0.5f); // wait for quit ui animation end

    if (m_BuyPopup.m_bResponse)
    {
      Application.Quit();
    }
  }

  public void BackToMenu()
  {
    // m_bGetToCorrectRaceMenu is set only in solo races; passing true makes the fade also tear
    // down the multiplayer objects.
    if (m_context.raceMode != RaceMode.Multi)
    {
      m_context.m_bGetToCorrectRaceMenu = true;
    }
    m_context.PlaySFX(SFX.Back);
    StartCoroutine(FadeBackToMenu(true));
  }

  private IEnumerator FadeRestart()
  {
    yield return StartCoroutine(FadeOut(1.0f, Color.black));

    Time.timeScale = 1.0f;

    // Clears each opponent's ready flag and score before reloading the current scene, so the rerun
    // starts from zero.
    for (int i = 0; i < m_context.nOtherCount; ++i)
    {
      m_context.others[i].bIsReady = false;
      m_context.others[i].nScore = 0;
    }

    m_context.Application_LoadLevel(Application.loadedLevelName);
  }

  private IEnumerator FadeContinue()
  {
    yield return StartCoroutine(FadeRestart());
  }

  public void Resume(IUIObject obj)
  {
    m_context.PlaySFX(SFX.Validate);
    UnPause();
  }

  public void SetCountDown(CountDownType type)
  {
    // Needs exactly two sprites; any other length leaves them untouched and plays no sound.
    if (CountDownSpriteArray != null && CountDownSpriteArray.Length == 2)
    {
      CountDownSpriteArray[0].renderer.enabled = (type == CountDownType.READY);
      CountDownSpriteArray[1].renderer.enabled = (type == CountDownType.GO);

      if (type == CountDownType.GO)
      {
        PlayCountDownSound();
      }
    }
  }

  public void PlayCountDownSound()
  {
    m_context.PlayOneShotSFX(SFX.Rollover);
  }

  public virtual void SetHudInfo(float BoostReserve, int extra, float speed)
  {
  }


  public void SetDamageRatio(float fDamageRatio)
  {
  }

  public IEnumerator ShowEndingMessage(IList<int> Ranking, float[] timings, CZCamera camera, GameObject player,
    bool isCareer, int nStarAlreadyWon, int nStarCount, int extraStarGain, IList<string> newChangePlayer, RaceConfig race)
  {
    // Enters the ending phase at once, which stops Update. It then waits one second with extra
    // drag on the car and until the car is grounded before showing the panel, so the camera frames
    // a settled car.
    m_bEndingPhase = true;

    FF_CarGameplay cargp = player.GetComponent<FF_CarGameplay>();

    if (iOSButtons != null)
    {
      iOSButtons.SetActiveRecursively(false);
    }

    m_goTopLeftBlock.SetActiveRecursively(false);

    int nPlayerCount = Ranking.Count;
    int[] nPlayerOrderIdxArray = new int[nPlayerCount];

    int nPlayerIdx = 0;
    while (nPlayerIdx < nPlayerCount)
    {
      nPlayerOrderIdxArray[Ranking[nPlayerIdx] - 1] = nPlayerIdx + 1;
      nPlayerIdx++;
    }

    yield return new WaitForSeconds(1.0f);
    player.rigidbody.drag = 10.0f;
    while (!cargp.isGrounded)
    {
      yield return null;
    }

    // Shows the solo or the multiplayer end panel, then pins the car by zeroing its velocities and
    // raising both drags to 1000.
    if ((m_EndingPanel != null) && (m_EndingPanelMulti != null))
    {
      bool bIsInMulti = (m_context.raceMode == RaceMode.Multi);

      m_goTopCenterBlock.SetActiveRecursively(false);

      m_EndingPanel.gameObject.SetActiveRecursively(!bIsInMulti);
      m_EndingPanelMulti.gameObject.SetActiveRecursively(bIsInMulti);

      player.rigidbody.velocity = Vector3.zero;
      player.rigidbody.angularVelocity = Vector3.zero;

      player.rigidbody.drag = 1000f;
      player.rigidbody.angularDrag = 1000f;

      // The offsets go through the car's transform, so the shot follows the car's position and
      // heading; cars on a back track use the Right pair.
      if (!cargp.isBackTrack)
      {
        camera.transform.position = player.transform.TransformPoint(m_v3RelativeCameraOffsetLeft);
        camera.transform.LookAt(player.transform.TransformPoint(m_v3RelativeTargetOffsetLeft));
      }
      else
      {
        camera.transform.position = player.transform.TransformPoint(m_v3RelativeCameraOffsetRight);
        camera.transform.LookAt(player.transform.TransformPoint(m_v3RelativeTargetOffsetRight));
      }

      camera.camera.fieldOfView = m_fEndingCameraFov;
    }
  }

  public IEnumerator FadeIn(float duration, Color fadeColor)
  {
    m_bIsFading = true;
    m_Fader.renderer.enabled = true;
    m_Fader.SetColor(fadeColor);

    // Timing uses realtimeSinceStartup, so the fade advances even when Time.timeScale is 0.
    float fStartTime = Time.realtimeSinceStartup;

    float fTimeAccu = 0.0f;
    while (fTimeAccu < duration)
    {
      // Alpha falls from 1 in proportion to elapsed time, so it is 0.25 at 0.75 s of a 1 s fade.
      // The last value set inside the loop can miss 0, so 0 is forced afterwards and the fader is
      // hidden.
      m_Fader.SetColor(new Color(fadeColor.r, fadeColor.g, fadeColor.b, 1.0f - fTimeAccu / duration));

      fTimeAccu = Time.realtimeSinceStartup - fStartTime;

      yield return null;
    }

    m_Fader.SetColor(new Color(fadeColor.r, fadeColor.g, fadeColor.b, 0.0f));
    m_Fader.renderer.enabled = false;
    m_bIsFading = false;

    yield return null;
  }

  public IEnumerator FadeOut(float duration, Color fadeColor)
  {
    m_bIsFading = true;
    m_Fader.renderer.enabled = true;
    m_Fader.SetColor(new Color(fadeColor.r, fadeColor.g, fadeColor.b, 0.0f));

    float fStartTime = Time.realtimeSinceStartup;

    float fTimeAccu = 0.0f;
    while (fTimeAccu < duration)
    {
      // Alpha rises with elapsed time and is forced to exactly 1 after the loop. The fader stays
      // enabled, so the screen remains covered while the next scene loads.
      m_Fader.SetColor(new Color(fadeColor.r, fadeColor.g, fadeColor.b, fTimeAccu / duration));

      fTimeAccu = Time.realtimeSinceStartup - fStartTime;

      yield return null;
    }

    m_Fader.SetColor(new Color(fadeColor.r, fadeColor.g, fadeColor.b, 1.0f));
    m_bIsFading = false;

    yield return null;
  }

  public PackedSprite[] GFX_SpriteArray = null;

  public void ShowGFX(GFX gfx)
  {
    if (GFX_SpriteArray != null)
    {
      // Enables only the sprite whose index matches gfx, plus its child label. GFX.Count matches
      // none, so everything is hidden; the array needs at least GFX.Count entries.
      for (int i = 0; i < (int)GFX.Count; ++i)
      {
        bool bEnabled = (i == (int)gfx);

        GFX_SpriteArray[i].renderer.enabled = bEnabled;
        SpriteText label = GFX_SpriteArray[i].GetComponentInChildren<SpriteText>();
        if (label != null)
        {
          label.renderer.enabled = bEnabled;
        }
      }
    }
  }

  public void HideGFX()
  {
    ShowGFX(GFX.Count);
  }

  public bool IsGFXShowed(GFX gfx)
  {
    if (GFX_SpriteArray != null)
    {
      int gfx_index = (int)gfx;
      // Out-of-range values such as GFX.Count return false instead of indexing past the array.
      if (gfx_index >= 0 && gfx_index < (int)GFX.Count)
      {
        return GFX_SpriteArray[gfx_index].renderer.enabled;
      }
    }

    return false;
  }

  public FPS m_fps = null;

  protected int m_nFrameCountAfterTextUpdate = 0;
} // class Hud
