/*
 * Root of the menu scene. It hands itself to every menu panel (m_MenuArray, indexed by MenuIndex),
 * then moves between the panels with a fade: only the focused panel is visible and clickable, the
 * world map takes the WORLDMAP state, the records popup the RECORDS panel. It answers the panels'
 * buttons, asks before quitting or resetting the save, waits for the other player of a LAN game,
 * places the garage camera on the part being customised and handles the menu's cheat codes.
 */
using UnityEngine;
using System.Collections;

public class RootMenu : MonoBehaviour
{
	public Menu[]			m_MenuArray;			// indexed by MenuIndex
	public BottomBar		m_BottomBar;
	public GameObject[]		m_PlayerCars;			// menu cars, indexed by car
	public WorldMap			m_WorldMap;
	public RecordsPopup		m_RecordsPopup;
	public SpriteText		m_VersionText;
	public Transform		m_GarageCamera;
	public Transform[]		m_GarageCamPositions;	// 0 upgrades, 1 stickers, 2 brake lights, last = default view
	public float			m_fTransitionDuration = 0.5f;

	public bool				m_bMovingSlider = false;
	public int				nCurrentFocus = (int)MenuIndex.TITLE;

	GameContext				m_context;
	bool					m_bTransitionning = true;

	IEnumerator Start()
	{
		m_context = GameSingleton.Instance.context;
		m_context.m_cheatCodes.AddCheatCodeCbk(OnCheatCode);
		lwLangManager.GetInstance().AddLanguageChangedDelegate(UpdatePlayerInfos);
		while (!m_context.IsSaveDataLoaded())
			yield return null;
		// Menu.Start has set its context by now
		yield return null;
		foreach (Menu menu in m_MenuArray)
			menu.InitDelegate(this);
		// back from a solo race (the Hud sets the flag): the world map
		if (m_context.m_bGetToCorrectRaceMenu)
			nCurrentFocus = (int)MenuIndex.WORLDMAP;
		m_context.m_bGetToCorrectRaceMenu = false;
		ShowCar(m_context.selectedCar);
		ApplyFocus(nCurrentFocus, 1.0f);
		UpdatePlayerInfos();
		m_bTransitionning = false;
	}

	void OnDestroy()
	{
		lwLangManager.GetInstance().RemoveLanguageChangedDelegate(UpdatePlayerInfos);
		if (m_context != null)
			m_context.m_cheatCodes.RemoveCheatCodeCbk(OnCheatCode);
	}

	void Update()
	{
		if (m_bTransitionning || BuyPopup.IsOpened() || PlayerNameTextField.IsPopupOpened() || Freemium.IsPopupOpened())
			return;
		// Escape during the credits does what the panel's Back does: it stops them
		Menu menu = GetMenu(nCurrentFocus);
		CreditsScroller credits = (menu != null) ? menu.GetComponent<CreditsScroller>() : null;
		if (credits != null && credits.creditsText.renderer.enabled && Input.GetKeyDown(KeyCode.Escape))
			menu.BackToTitleClicked(credits.m_backButton);
		else
			m_context.BackAndroidButton(this, null);
	}

	void LateUpdate()
	{
		m_bMovingSlider = false;
	}

	#region Transitions
	public bool IsTransitionning()
	{
		return m_bTransitionning;
	}

	public void StartTransition(int nState)
	{
		if (!m_bTransitionning)
			StartCoroutine(Transition(nState));
	}

	// Fades the focused panel out, then the new one in
	IEnumerator Transition(int nState)
	{
		m_bTransitionning = true;
		if (m_BottomBar != null)
			m_BottomBar.SetVisible(false);
		Menu from = GetMenu(nCurrentFocus);
		if (from != null)
			from.ToggleControlState(false);
		float fHalf = m_fTransitionDuration * 0.5f;
		for (float t = 0.0f; t < fHalf; t += Time.deltaTime)
		{
			if (from != null)
				from.SetAlpha(1.0f - t / fHalf);
			yield return null;
		}
		ApplyFocus(nState, 0.0f);
		Menu to = GetMenu(nState);
		for (float t = 0.0f; t < fHalf; t += Time.deltaTime)
		{
			if (to != null)
				to.SetAlpha(t / fHalf);
			yield return null;
		}
		ApplyFocus(nState, 1.0f);
		m_bTransitionning = false;
	}

	// Shows the panel of nState (at fAlpha), hides every other, with the parts each panel owns
	void ApplyFocus(int nState, float fAlpha)
	{
		nCurrentFocus = nState;
		for (int i = 0; i < m_MenuArray.Length; ++i)
		{
			m_MenuArray[i].SetAlpha(i == nState ? fAlpha : 0.0f);
			m_MenuArray[i].ToggleControlState(i == nState && fAlpha >= 1.0f);
		}
		if (m_WorldMap != null)
			m_WorldMap.SetWorldMapEnabled(nState == (int)MenuIndex.WORLDMAP);
		if (m_RecordsPopup != null)
			m_RecordsPopup.SetEnabled(nState == (int)MenuIndex.RECORDS);
		if (nState != (int)MenuIndex.GARAGE)
			StartChangeCarCameraInGarage(-1);
	}

	Menu GetMenu(int nState)
	{
		return (nState >= 0 && nState < m_MenuArray.Length) ? m_MenuArray[nState] : null;
	}
	#endregion

	#region Buttons
	public void PlayClicked(IUIObject obj)			{ StartTransition((int)MenuIndex.SOLO); }
	public void SoloClicked(IUIObject obj)			{ StartTransition((int)MenuIndex.WORLDMAP); }
	public void MultiClicked(IUIObject obj)			{ StartTransition((int)MenuIndex.MULTI); }
	public void HostClicked(IUIObject obj)			{ StartTransition((int)MenuIndex.WORLDMAP); }
	public void JoinClicked(IUIObject obj)			{ }
	public void RecordsClicked(IUIObject obj)		{ StartTransition((int)MenuIndex.RECORDS); }
	public void OptionClicked(IUIObject obj)		{ StartTransition((int)MenuIndex.OPTIONS); }
	public void GarageClicked(IUIObject obj)
	{
		StartTransition((int)MenuIndex.GARAGE);
		m_context.PlayOneShotSFX(SFX.Validate);
	}
	public void BackToSoloClicked(IUIObject obj)	{ StartTransition((int)MenuIndex.SOLO); }
	public void BackToTitleClicked(IUIObject obj)	{ StartTransition((int)MenuIndex.TITLE); }
	// Shows the cached page, then caches the next one
	public void MoreApps(IUIObject obj)
	{
		ASE_ChartBoost.ShowMoreApps();
		ASE_ChartBoost.CacheMoreApps();
	}
	public void QuitGame(IUIObject obj)				{ StartCoroutine(ConfirmQuit()); }
	#endregion

	public IEnumerator ConfirmQuit()
	{
		BuyPopup popup = BuyPopup.GetInstance();
		yield return StartCoroutine(popup.ConfirmQuit());
		if (popup.m_bResponse)
			Application.Quit();
	}

	public void ReinitClicked()
	{
		StartCoroutine(Reinit());
	}

	// Asks, resets the save, tells it is done, then shows the reset values
	IEnumerator Reinit()
	{
		BuyPopup popup = BuyPopup.GetInstance();
		yield return StartCoroutine(popup.ConfirmReinit());
		if (!popup.m_bResponse)
			yield break;
		m_context.Reinitialize();
		yield return StartCoroutine(popup.ReinitOk());
		foreach (Menu menu in m_MenuArray)
		{
			menu.UpdateVolumeSliders();
			menu.UpdateToggleFlightUpDown();
		}
		m_BottomBar.UpdateButtons();
		ShowCar(m_context.selectedCar);
		UpdatePlayerInfos();
	}

	public void UpdatePlayerInfos()
	{
		foreach (PlayerTitleBar bar in FindObjectsOfType(typeof(PlayerTitleBar)))
			StartCoroutine(ReShow(bar));
		foreach (StarBar bar in FindObjectsOfType(typeof(StarBar)))
			StartCoroutine(bar.Show());
	}

	IEnumerator ReShow(PlayerTitleBar bar)
	{
		yield return StartCoroutine(bar.Hide());
		yield return StartCoroutine(bar.Show());
	}

	// Only the selected car stands in the garage, with its equipment
	void ShowCar(int nCar)
	{
		for (int i = 0; i < m_PlayerCars.Length; ++i)
			m_PlayerCars[i].SetActive(i == nCar);
		m_PlayerCars[nCar].GetComponent<lwCar_Custom>().UpdateCustom();
		m_PlayerCars[nCar].GetComponent<lwCar_Upgrades>().UpdateUpgrades();
	}

	public void StartChangeCarCameraInGarage(int nCam)
	{
		StartChangeCarCameraInGarage(nCam, -1);
	}

	/// <summary>
	/// nCam -1 puts the camera back on the default view (the last position).
	/// </summary>
	public void StartChangeCarCameraInGarage(int nCam, int nUpgradeIdx)
	{
		if (m_GarageCamera == null || m_GarageCamPositions.Length == 0)
			return;
		int nIdx = (nCam < 0 || nCam >= m_GarageCamPositions.Length) ? m_GarageCamPositions.Length - 1 : nCam;
		m_GarageCamera.position = m_GarageCamPositions[nIdx].position;
		m_GarageCamera.rotation = m_GarageCamPositions[nIdx].rotation;
	}

	// The menu's cheats: the hidden heart brake lights, the version number
	void OnCheatCode(int nCode)
	{
		switch ((CheatCodeType)nCode)
		{
		case CheatCodeType.HEART_BRAKELIGHTS:
			m_context.SetCurrentCarBrakeLightsId((int)BrakeLightsType.HEARTS);
			ShowCar(m_context.selectedCar);
			m_BottomBar.UpdateButtons();
			Debug.Log("Brake lights: " + BrakeLightsType.HEARTS);
			break;
		case CheatCodeType.VERSION:
			m_VersionText.Text = GameContext.VERSION;
			Debug.Log("Version " + GameContext.VERSION);
			break;
		}
	}

	/// <summary>
	/// Shows the waiting popup until the other player is connected (the popup then closes) or the
	/// player cancels (the connection is then dropped).
	/// </summary>
	public IEnumerator StartWaitingForOtherPlayer(UDPConnection connection)
	{
		BuyPopup popup = BuyPopup.GetInstance();
		StartCoroutine(popup.WaitForOtherPlayer());
		yield return null;
		while (Network.connections.Length == 0 && popup.IsPopupOpened)
			yield return null;
		if (Network.connections.Length > 0)
		{
			popup.m_bResponded = true;
		}
		else
		{
			Network.Disconnect();
			m_context.DestroyNetworkObject();
		}
	}

	public IEnumerator StartRace()
	{
		yield return null;
		m_context.Application_LoadLevel("Race");
	}
}
