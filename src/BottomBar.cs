/*
 * Drives a garage bottom bar that slides vertically between a hidden and a visible height and
 * shows one category of buttons at a time: brake-light colours, stickers, upgrades or languages.
 * Start waits for save data, builds the language lookup tables, wires each button's click delegate
 * with an index as data and syncs the selection and lock markers. Setup picks the mode. SetMode
 * slides the bar out, has BottomBarXSlide lay out that mode's buttons and slides the bar back in,
 * and m_bTransitionning blocks clicks during each slide. Clicks on locked items open the buy popup
 * and blink a preview on the car until the popup is answered.
 */
using UnityEngine;
using System.Collections;

public class BottomBar : MonoBehaviour
{
	// bar sliding
	public BottomBarXSlide m_BarXSlide;
	
	public UIButton[] m_ColorButtonArray;
	public UIButton[] m_StickerButtonArray;
	public UIButton[] m_UpgradeButtonArray;
	public UIButton[] m_LangButtonArray;
	
	/// <summary>
	/// Indexed by LangID: the SystemLanguage paired with each LangID in InitLanguages.
	/// </summary>
	private SystemLanguage[] m_systemLangArray;
	/// <summary>
	/// Indexed by LangID, and so by language button: the language manager's index for that
	/// language, or -1 when the manager does not offer it.
	/// </summary>
	private int[] m_nLangIndexArray;
	/// <summary>
	/// Inverse of m_nLangIndexArray: indexed by language manager index, it gives the first LangID
	/// slot mapped to it, or -1.
	/// </summary>
	private int[] m_nInvLangIndexArray;
	
	public TextBar m_TextBar;
	public TextBar m_BottomBar2D;
	
	public BuyPopup m_BuyPopup;
	public MoneyBar m_MoneyBar;
	
	public RootMenu m_RootMenu;
	
	public PackedSprite m_categoryIcons;
	
	private BarMode m_CurrentMode;
	
	/// <summary>
	/// Hidden Y sits 160 units under visible Y: -161 versus -1, both offset by the 2D camera
	/// height.
	/// </summary>
	private float m_fBarHeight = 161;
	private float m_fHiddenY;
	private float m_fVisibleY;
	public bool m_bIsVisible;	
	/// <summary>
	/// True for the whole of a YSlide; click handlers and SetVisible ignore input while it is set.
	/// </summary>
	private bool m_bTransitionning;
	/// <summary>
	/// Seconds per vertical slide.
	/// </summary>
	public float m_fTransitionDuration = 1.0f;
	
	public float m_fZ = 200;
	
	/// <summary>
	/// Distance the category icon is shifted left while hidden; at the default it moves from x -150
	/// to 0 when the bar appears.
	/// </summary>
	public float m_fCategoryIconWidth = 150;
	
	IEnumerator Start()
	{
		if (m_TextBar != null)
			m_TextBar.gameObject.SetActiveRecursively(false);
	
		if (m_BottomBar2D != null)
			m_BottomBar2D.gameObject.SetActiveRecursively(false);

		if (m_categoryIcons != null)
			m_categoryIcons.renderer.enabled = false;

		GameContext gameCtx = GameSingleton.Instance.context;

		// Checks once per frame at end of frame; nothing below runs until save data is loaded.
		while (!gameCtx.IsSaveDataLoaded())
			yield return new WaitForEndOfFrame();

		// Has to run before the language buttons are wired, because they read m_nLangIndexArray.
		InitLanguages();
		
		m_fVisibleY = -1.0f - Camera2D.s_Height;
		m_fHiddenY = -m_fBarHeight - Camera2D.s_Height;
		
		// The bar starts at its hidden height.
		transform.localPosition = new Vector3(0, m_fHiddenY, m_fZ);
		
		UIButton btn = null;
		int nColorCount = m_ColorButtonArray.Length;
		for (int i = 0; i < nColorCount; i++)
		{
			btn = m_ColorButtonArray[i];
			btn.SetValueChangedDelegate(new EZValueChangedDelegate(ColorClicked));
			// The button's data carries its array index, which the click handler reads back as the
			// item id.
			btn.data = i;
		}
		
		btn = null;
		int nStickerCount = m_StickerButtonArray.Length;
		for (int i = 0; i < nStickerCount; i++)
		{
			btn = m_StickerButtonArray[i];
			btn.SetValueChangedDelegate(new EZValueChangedDelegate(StickerClicked));
			btn.data = i;
		}
		
		btn = null;
		int nUpgradeCount = m_UpgradeButtonArray.Length;
		for (int i = 0; i < nUpgradeCount; i++)
		{
			btn = m_UpgradeButtonArray[i];
			btn.SetValueChangedDelegate(new EZValueChangedDelegate(UpgradeClicked));
			btn.data = i;
		}

		btn = null;
		int nLangCount = m_LangButtonArray.Length;
		int nLangIndex = -1;
		// Language button i stands for LangID i, but its data becomes the manager index rather
		// than i.
		for (int i = 0; i < nLangCount; i++)
		{
			btn = m_LangButtonArray[i];
			nLangIndex = m_nLangIndexArray[i];
			// A language the manager does not offer gets a button that is disabled, unrendered,
			// without colliders and on the Ignore Raycast layer, so it can be neither seen nor
			// clicked.
			if (nLangIndex < 0)
			{
				btn.SetControlState(UIButton.CONTROL_STATE.DISABLED);
				lwUtils.SetRendererRecursively(btn.transform, false);
				lwUtils.SetColliderRecursively(btn.transform, false);
				lwUtils.SetLayerRecursively(btn.transform, LayerMask.NameToLayer("Ignore Raycast"));
			}
			else
			{
				btn.SetValueChangedDelegate(new EZValueChangedDelegate(LangClicked));
				btn.data = nLangIndex;
			}
		}

		UpdateButtons();
	}
	
	void InitLanguages()
	{
		int nLangCount = (int)LangID.Count;

		// system langages of available lang ids
		m_systemLangArray = new SystemLanguage[nLangCount];
		SystemLanguage systemLanguage = SystemLanguage.Unknown;
		for (int i = 0; i < nLangCount; ++i)
		{
			switch (((LangID)i))
			{
			case LangID.EN: systemLanguage = SystemLanguage.English; break;
			case LangID.FR: systemLanguage = SystemLanguage.French; break;
			case LangID.IT: systemLanguage = SystemLanguage.Italian; break;
			case LangID.GE: systemLanguage = SystemLanguage.German; break;
			case LangID.SP: systemLanguage = SystemLanguage.Spanish; break;
			}
			m_systemLangArray[i] = systemLanguage;
		}
		
		m_nLangIndexArray = new int[nLangCount];
		for (int i = 0; i < nLangCount; ++i)
			m_nLangIndexArray[i] = GetLangIndexFromSystemLang(m_systemLangArray[i]);
		
		// Built after m_nLangIndexArray because it searches that array.
		m_nInvLangIndexArray = new int[nLangCount];
		for (int i = 0; i < nLangCount; ++i)
			m_nInvLangIndexArray[i] = GetInvLangIndexFromLangIndex(i);
	}
	
	/// <summary>
	/// Linear search of the manager's languages; returns the first position whose id equals
	/// systemLang, or -1.
	/// </summary>
	int GetLangIndexFromSystemLang(SystemLanguage systemLang)
	{
		lwLangManager ctx = lwLangManager.GetInstance();
		int nLangCount = ctx.GetLanguageCount();
		for (int i = 0; i < nLangCount; ++i)
		{
			if (ctx.GetLanguageId(i) == systemLang)
				return i;
		}
		return -1;
	}

	/// <summary>
	/// Returns the first LangID slot whose manager index equals nLangIndex, or -1 when none does.
	/// </summary>
	int GetInvLangIndexFromLangIndex(int nLangIndex)
	{
		int nLangCount = m_nLangIndexArray.Length;
		for (int i = 0; i < nLangCount; ++i)
		{
			if (m_nLangIndexArray[i] == nLangIndex)
				return i;
		}
		return -1;
	}

    /// <summary>
    /// Re-reads the current choices from the game context and sets each button's ItemSelected and
    /// ItemLocked markers. Language buttons only get a selection mark, and those mapped to -1 are
    /// left untouched.
    /// </summary>
    public void UpdateButtons()
	{
		GameContext gameCtx = GameSingleton.Instance.context;

		UIButton btn = null;
		int nBrakeLightsCount = m_ColorButtonArray.Length;
		for (int i = 0; i < nBrakeLightsCount; ++i)
		{
			btn = m_ColorButtonArray[i];
			ShowItemSelected(btn, gameCtx.GetCurrentCarBrakeLightsId() == i);
			ShowItemLocked(btn, !gameCtx.IsBrakeLightsUnlocked(gameCtx.selectedCar, i));
		}
		
		btn = null;
		int nStickerCount = m_StickerButtonArray.Length;
		for (int i = 0; i < nStickerCount; ++i)
		{
			btn = m_StickerButtonArray[i];
			ShowItemSelected(btn, gameCtx.GetCurrentCarStickerId() == i);
			ShowItemLocked(btn, !gameCtx.IsStickerUnlocked(gameCtx.selectedCar, i));
		}
		
		btn = null;
		int nUpgradeCount = m_UpgradeButtonArray.Length;
		for (int i = 0; i < nUpgradeCount; ++i)
		{
			btn = m_UpgradeButtonArray[i];
			// Several upgrades can be equipped at once, so each is checked on its own rather than
			// against one current id.
			ShowItemSelected(btn, gameCtx.IsUpgradeEquiped(gameCtx.selectedCar, i));
			ShowItemLocked(btn, !gameCtx.IsUpgradeUnlocked(gameCtx.selectedCar, i));
		}
		
		btn = null;
		int nLangCount = m_LangButtonArray.Length;
		int nLangIndex = -1;
		for (int i = 0; i < nLangCount; ++i)
		{
			btn = m_LangButtonArray[i];
			nLangIndex = m_nLangIndexArray[i];
			if (nLangIndex >= 0)
				ShowItemSelected(btn, nLangIndex == gameCtx.GetCurrentLanguage());
		}
	}

	/// <summary>
	/// Calling with the current mode hides the bar instead, so the same call toggles a category
	/// off. Once hidden, YSlide resets the mode to None, so the next call with that mode shows the
	/// bar again. Returns true only when a mode change was started.
	/// </summary>
	public bool Setup(BarMode mode)
	{
		bool bNeedTransition = m_CurrentMode != mode;
		
		if (bNeedTransition)
		{
			StartCoroutine(SetMode(mode));
		}
		else
			SetVisible(false);
		
		return bNeedTransition;
	}
	
	public bool isTransitionning()
	{
		return m_bTransitionning;
	}
	
	/// <summary>
	/// Does nothing during a slide or when the bar is already in the requested state; a request
	/// made mid-slide is dropped, not queued.
	/// </summary>
	public void SetVisible(bool bVisible)
	{
		if (!m_bTransitionning && (bVisible != m_bIsVisible))
			StartCoroutine(YSlide(bVisible));
	}
	
	/// <summary>
	/// Closes any opened upgrade, slides out if shown, swaps the buttons for the new mode, sets
	/// texts and icon animation, then slides in. The mode is stored only after the slide out,
	/// because YSlide(false) sets it to None when it ends.
	/// </summary>
	protected IEnumerator SetMode(BarMode mode)
	{
		if (m_bIsVisible)
		{
			// Passing the currently opened index to OpenCloseUpgrade closes it; with nothing open
			// (-1) the call changes nothing.
			if (m_CurrentMode == BarMode.Upgrade)
				m_BarXSlide.OpenCloseUpgrade(m_BarXSlide.m_nCurrentOpenedUpgrade);
		
			yield return StartCoroutine(YSlide(false));
		}
		// Reparents the buttons, resets the opened upgrade to -1 and recomputes the horizontal
		// position.
		m_BarXSlide.Setup(mode);
		m_CurrentMode = mode;
		
		switch (mode)
		{
		case BarMode.Upgrade:
			if (m_TextBar != null && m_TextBar.gameObject.active)
			{
				m_TextBar.SetText(lwLangManager.GetInstance().GetString("str_menu_upgr"));
				m_TextBar.SetVisible(true);
			}
			
			if (m_BottomBar2D != null && m_BottomBar2D.gameObject.active)
				m_BottomBar2D.SetVisible(true);

			if (m_categoryIcons != null)
				m_categoryIcons.PlayAnim("Upgrade");
			break;
		case BarMode.Lang:
			// Spreads the language buttons out when the manager offers fewer than five languages.
			ReplaceLangButtons();
		
			if (m_categoryIcons != null)
				m_categoryIcons.PlayAnim("Lang");
			break;
		case BarMode.BrakeLights:
			if (m_categoryIcons != null)
				m_categoryIcons.PlayAnim("BrakeLights");
			break;
		case BarMode.Sticker:
			if (m_categoryIcons != null)
				m_categoryIcons.PlayAnim("Sticker");
			break;
		}
			
		yield return StartCoroutine(YSlide(true));
	}
	
	/// <summary>
	/// Eases the bar between its hidden and visible heights over m_fTransitionDuration while the
	/// category icon slides horizontally. When the slide ends it records the new visibility and,
	/// when hiding, clears the mode.
	/// </summary>
	protected IEnumerator YSlide(bool bVisible)
	{
		m_bTransitionning = true;
		
		float fTransitionRatio = 0.0f;
		// The start height comes from the recorded state rather than the current position, so the
		// slide always covers the full distance.
		float fStartY = (m_bIsVisible) ? m_fVisibleY : m_fHiddenY;
		float fEndY = (bVisible) ? m_fVisibleY : m_fHiddenY;
		
		// close upgrade if needed so that setting visible back leave everything
		// closed
		if (m_CurrentMode == BarMode.Upgrade)
        {
            m_BarXSlide.OpenCloseUpgrade(m_BarXSlide.m_nCurrentOpenedUpgrade);
        }
		
		if (m_TextBar != null && m_TextBar.gameObject.active)
			m_TextBar.SetVisible(bVisible);
		
		if (m_BottomBar2D != null && m_BottomBar2D.gameObject.active)
			m_BottomBar2D.SetVisible(bVisible);

		// Enabled in both directions so the icon is seen sliding out as well as in; its final
		// state is set after the loop.
		if (m_categoryIcons != null)
			m_categoryIcons.renderer.enabled = true;

		float fStartX = (bVisible) ? m_fCategoryIconWidth : 0;
		float fEndX = (bVisible) ? 0 : m_fCategoryIconWidth;

		while (fTransitionRatio < 1.0f)
		{
			// ratio of transition
			fTransitionRatio = Mathf.Clamp01(fTransitionRatio + Time.deltaTime / m_fTransitionDuration);
			// Cosine ease-in-out: ratio 0 gives 0, 0.25 gives about 0.146, 0.5 gives 0.5 and 1
			// gives 1, so motion starts and ends slowly.
			float fLerpParam = 0.5f - (Mathf.Cos(fTransitionRatio * Mathf.PI) * 0.5f);
			transform.localPosition = new Vector3(0, Mathf.Lerp(fStartY, fEndY, fLerpParam), m_fZ);
			if (m_categoryIcons != null)
				m_categoryIcons.transform.localPosition = Vector3.left * Mathf.Lerp(fStartX, fEndX, fLerpParam);

			// One step per frame: with deltaTime 0.02 and a duration of 1 the slide takes about 50
			// frames.
			yield return null;
		}

		transform.localPosition = new Vector3(0, fEndY, m_fZ);
	
		if (m_categoryIcons != null)
			m_categoryIcons.renderer.enabled = (bVisible);

		m_bIsVisible = bVisible;
		
		if (!m_bIsVisible)
			m_CurrentMode = BarMode.None;
		
		m_bTransitionning = false;
	}
	
	/// <summary>
	/// Acts only with fewer than five languages. Buttons are spaced evenly across the span from the
	/// left edge of slot 0 to the right edge of slot 4, with the first colour button's width used
	/// as the button width.
	/// </summary>
	void ReplaceLangButtons()
	{
		lwLangManager langCtx = lwLangManager.GetInstance();
		int nSlotCount = 5;
		int nButtonCount = langCtx.GetLanguageCount();
		
		if (nButtonCount < nSlotCount)
		{
			float fBtnWidth = m_ColorButtonArray[0].width;
			float fSlotFirstX = m_BarXSlide.m_SlotArray[0].position.x;
			float fSlotLastX = m_BarXSlide.m_SlotArray[nSlotCount-1].position.x + fBtnWidth;
			float fSlotWidth = fSlotLastX - fSlotFirstX;
			// Gaps are equal at both ends and between buttons. E.g. slot 0 at x 0, slot 4 at x 400
			// and width 100 give a span of 500; three buttons leave 200, so each of the four gaps
			// is 50 and the buttons go to x 50, 200 and 350.
			float fSpacing = (fSlotWidth - nButtonCount * fBtnWidth) / (nButtonCount + 1);
			Vector3 v = Vector3.zero;
			for (int i = 0; i< nButtonCount; ++i)
			{
				// Walks the manager's languages in order and finds each one's button through the
				// inverse table, so the layout follows the manager's order; each manager index has
				// to map to a button here.
				UIButton btn = m_LangButtonArray[m_nInvLangIndexArray[i]];
				v = btn.transform.position;
				// World-space X; the button keeps its Y and Z.
				v.x = fSlotFirstX + fSpacing + (fBtnWidth + fSpacing) * i;
				btn.transform.position = v;
			}
		}
	}

	/// <summary>
	/// Brake-light colour click. It is ignored mid-slide, for data of 5 or more, and for the colour
	/// already applied.
	/// </summary>
	public void ColorClicked(IUIObject obj)
	{
		if (isTransitionning())
			return;
		
		UIButton btn = (UIButton)obj;
		int data = (int)btn.data;
		if (data >= 5)
			return;
		
		GameContext gameCtx = GameSingleton.Instance.context;
		
		int nOldIndex = gameCtx.GetCurrentCarBrakeLightsId();

		if (nOldIndex == data)
			return;

		// An unlocked colour is set in the context at once. A locked one raises the buy popup with
		// the star count needed and starts the blinking preview, which ends when the popup is
		// answered.
		if (gameCtx.IsBrakeLightsUnlocked(gameCtx.selectedCar, data))
		{
			gameCtx.SetCurrentCarBrakeLightsId(data);

			UIButton btnTmp = null;
			int nBrakeLightsCount = m_ColorButtonArray.Length;
			for (int i = 0; i < nBrakeLightsCount; ++i)
			{
				btnTmp = m_ColorButtonArray[i];
				ShowItemSelected(btnTmp, data == i);
			}

			m_RootMenu.m_PlayerCars[gameCtx.selectedCar].GetComponent<lwCar_Custom>().UpdateCustom();
			
			GameSingleton.Instance.context.PlayOneShotSFX(SFX.UpgradeCar);
		}
		else
		{
			// The popup is patched here and unpatched by ShowLockedEquipement once the popup is
			// answered, so the two calls stay paired.
			StartCoroutine(PatchBuyPopup(true));
			StartCoroutine(m_BuyPopup.CantUnlockUpgrade(gameCtx.GetStarCountForBrakeLightsUnlockable(gameCtx.selectedCar, data)));
			StartCoroutine(ShowLockedEquipement(GarageCategory.BRAKELIGHTS, data, nOldIndex));
		}
	}
	
	/// <summary>
	/// Toggles equipping of an unlocked upgrade; a locked one shows the popup and blinks the
	/// upgrade on and off. In both cases the garage camera is moved with the upgrade index.
	/// </summary>
	public void UpgradeClicked(IUIObject obj)
	{
		if (isTransitionning())
			return;
		
		UIButton btn = (UIButton)obj;
		int data = (int)btn.data;
		
		// test if player has equiped shopped upgrade
		GameContext gameCtx = GameSingleton.Instance.context;

		if (gameCtx.IsUpgradeUnlocked(gameCtx.selectedCar, data))
		{
			if (gameCtx.IsUpgradeEquiped(gameCtx.selectedCar, data))
			{
				gameCtx.EquipUpgrade(gameCtx.selectedCar, data, false);
			}
			else
			{
				gameCtx.EquipUpgrade(gameCtx.selectedCar, data, true);
			}

			ShowItemSelected(btn, gameCtx.IsUpgradeEquiped(gameCtx.selectedCar, data));
			m_RootMenu.m_PlayerCars[gameCtx.selectedCar].GetComponent<lwCar_Upgrades>().UpdateUpgrades();
			GameSingleton.Instance.context.PlayOneShotSFX(SFX.TunningCar);
		}
		else
		{
			StartCoroutine(PatchBuyPopup(true));
			StartCoroutine(m_BuyPopup.CantUnlockUpgrade(gameCtx.GetStarCountForUpgradeUnlockable(gameCtx.selectedCar, data)));
			// Old and new index are both data, so the preview blinks this one upgrade between
			// equipped and unequipped and ends unequipped.
			StartCoroutine(ShowLockedEquipement(GarageCategory.UPGRADE, data, data));
		}
		
		m_RootMenu.StartChangeCarCameraInGarage(0, data);
	}
	
	/// <summary>
	/// Every 0.3 s swaps the car between the locked item and the previous one until
	/// m_BuyPopup.m_bResponded is set; the first swap comes only after the first 0.3 s. Then it
	/// restores the previous item and reverses the popup patch.
	/// </summary>
	IEnumerator ShowLockedEquipement(GarageCategory cat, int nIndex, int nOldIndex)
	{
		float fTime = 0.0f;
		float fTimer = 0.3f;
		bool bShow = false;
		
		//show locked upgrade blinking
		while (!m_BuyPopup.m_bResponded)
		{
			if (fTime > fTimer)
			{
				// alternate visible for blink effect
				bShow = !bShow;
				ChangeEquipement(cat, (bShow) ? nIndex : nOldIndex, bShow, true);
				
				fTime = 0.0f;
			}
			
			fTime += Time.deltaTime;
			yield return null;
		}
		
		// back to normal
		ChangeEquipement(cat, nOldIndex, false, true);
			
		yield return StartCoroutine(PatchBuyPopup(false));
	}
	
	/// <summary>
	/// Applies an item to the selected car through the context with bTest passed along; bEquiped is
	/// used only for upgrades. Both car components are refreshed whatever the category.
	/// </summary>
	void ChangeEquipement(GarageCategory cat, int nIndex, bool bEquiped, bool bTest)
	{
		GameContext gameCtx = GameSingleton.Instance.context;

		switch (cat)
		{
			case GarageCategory.UPGRADE:
				gameCtx.EquipUpgrade(gameCtx.selectedCar, nIndex, bEquiped, bTest);
				break;
			case GarageCategory.PAINTING:
				gameCtx.SetEquipSticker(gameCtx.selectedCar, nIndex, bTest);
				break;
			case GarageCategory.BRAKELIGHTS:
				gameCtx.SetCurrentCarBrakeLightsId(nIndex, bTest);
				break;
		}
		
		m_RootMenu.m_PlayerCars[gameCtx.selectedCar].GetComponent<lwCar_Upgrades>().UpdateUpgrades();
		m_RootMenu.m_PlayerCars[gameCtx.selectedCar].GetComponent<lwCar_Custom>().UpdateCustom();
	}

	/// <summary>
	/// Same flow as ColorClicked for stickers but with no upper bound on data; the preview uses the
	/// PAINTING category.
	/// </summary>
	public void StickerClicked(IUIObject obj)
	{
		if (isTransitionning())
			return;
		
		UIButton btn = (UIButton)obj;
		int data = (int)btn.data;
		
		GameContext gameCtx = GameSingleton.Instance.context;
		
		int nOldIndex = gameCtx.GetEquipedSticker(gameCtx.selectedCar);
		
		if (nOldIndex != data)
		{
			if (gameCtx.IsStickerUnlocked(gameCtx.selectedCar, data))
			{
				gameCtx.SetEquipSticker(gameCtx.selectedCar, data);
				
				UIButton btnTmp = null;
				int nStickerCount = m_StickerButtonArray.Length;
				for (int i = 0; i < nStickerCount; ++i)
				{
					btnTmp = m_StickerButtonArray[i];
					ShowItemSelected(btnTmp, data == i);
				}

				m_RootMenu.m_PlayerCars[gameCtx.selectedCar].GetComponent<lwCar_Custom>().UpdateCustom();
				GameSingleton.Instance.context.PlayOneShotSFX(SFX.Spray);
			}
			else
			{
				StartCoroutine(PatchBuyPopup(true));
				StartCoroutine(m_BuyPopup.CantUnlockUpgrade(gameCtx.GetStarCountForStickerUnlockable(gameCtx.selectedCar, data)));
				StartCoroutine(ShowLockedEquipement(GarageCategory.PAINTING, data, nOldIndex));
			}
		}
	}
	
	/// <summary>
	/// Picks a text key from the button's data: data divided by ten, rounded down, minus one. So
	/// data 30 gives n 2 and the key "str_menu_DUpgr2".
	/// </summary>
	public void UnlockUpgrade(IUIObject obj)
	{
		if (isTransitionning())
			return;
		
		UIButton btn = (UIButton)obj;
		int data = (int)btn.data;
		
		int n = Mathf.FloorToInt(data * 0.1f) - 1;
		
		if (m_TextBar != null && m_TextBar.gameObject.active)
			m_TextBar.SetText(lwLangManager.GetInstance().GetString("str_menu_DUpgr" + n));
	}
	
	public void UnlockSticker(IUIObject obj)
	{
		if (isTransitionning())
			return;
	}
	
	/// <summary>
	/// The button's data is a manager index set in Start. The inverse table turns both the old and
	/// the new index back into button positions to move the selection marker. The bar hides
	/// afterwards even when the language is unchanged.
	/// </summary>
	public void LangClicked(IUIObject obj)
	{
		if (isTransitionning())
			return;
		
		if (m_categoryIcons != null)
			m_categoryIcons.PlayAnim("Lang");
		
		GameContext gameCtx = GameSingleton.Instance.context;
		
		int nCurrentLang = gameCtx.GetCurrentLanguage();
		
		UIButton btn = (UIButton)obj;
		int nSelectedLang = (int)btn.data;
		if (nSelectedLang != nCurrentLang)
		{
			ShowItemSelected(m_LangButtonArray[m_nInvLangIndexArray[nCurrentLang]], false);
			ShowItemSelected(m_LangButtonArray[m_nInvLangIndexArray[nSelectedLang]], true);
			gameCtx.SetCurrentLanguage(nSelectedLang);
		}
		
		SetVisible(false);
		GameSingleton.Instance.context.PlayOneShotSFX(SFX.Validate);
	}
	
	/// <summary>
	/// Moves and resizes the buy popup by fixed amounts, adding them when bPatch is true and
	/// subtracting them when false. Because the changes are relative, each true call needs exactly
	/// one false call to restore the layout. The modal blocker's alpha is set to 0.2 when patched
	/// and 0.78 otherwise.
	/// </summary>
	IEnumerator PatchBuyPopup(bool bPatch)
	{
		float fCoef = (bPatch) ? 1.0f : -1.0f;
		m_BuyPopup.transform.localPosition += Vector3.up * (245.76f * fCoef);
		m_BuyPopup.GetComponentInChildren<GUI9Box>().m_fHeight -= 60 * fCoef;
		m_BuyPopup.transform.FindChild("BuyButton").localPosition += Vector3.up * (15.36f * fCoef);
		m_BuyPopup.transform.FindChild("CancelButton").localPosition += Vector3.up * (15.36f * fCoef);
		m_BuyPopup.transform.FindChild("OkButton").localPosition += Vector3.up * (15.36f * fCoef);
		
		Color col = Color.white;
		col.a = bPatch ? 0.2f : 0.78f;
		m_BuyPopup.transform.FindChild("ModalBlocker").GetComponent<UIButton>().SetColor(col);
		
		yield return null;
	}
	
	/// <summary>
	/// Toggles the renderer of the button's "ItemSelected" child; a null button or a missing child
	/// is ignored.
	/// </summary>
	void ShowItemSelected(UIButton btn, bool bVisible)
	{
		if (btn != null)
		{
			Transform itemSelected = btn.transform.Find("ItemSelected");
			if (itemSelected != null)
				itemSelected.renderer.enabled = bVisible;
		}
	}
	
	/// <summary>
	/// Same as ShowItemSelected for the "ItemLocked" child.
	/// </summary>
	void ShowItemLocked(UIButton btn, bool bVisible)
	{
		if (btn != null)
		{
			Transform itemLocked = btn.transform.Find("ItemLocked");
			if (itemLocked != null)
				itemLocked.renderer.enabled = bVisible;
		}
	}
}
