/*
 * Runs one menu screen's buttons, sliders and sprites on behalf of a RootMenu. Start caches the
 * shared GameContext, and InitDelegate (which reads that context, so it needs Start to have run
 * first) binds each control by its GameObject name to a handler here and seeds the sliders from
 * saved settings. Most handlers forward to RootMenu and play a sound. Update polls slider knobs
 * every frame to preview SFX volume and to snap the quality slider. Credits mode fades every
 * control out and disables input through ToggleCreditsMode, and StopCredits fades them back and
 * re-enables them.
 */
using UnityEngine;
using System.Collections;

public class Menu : MonoBehaviour {
	
	#region Consts
	public const float m_fScaleUpSpeed = 4.0f;
	public const float m_fScaleDownSpeed = 6.0f;
	public const float m_fScaleUpVal = 1.2f;
	public const float m_fScaleDownVal = 0.8f;
	#endregion	
	
	#region Utils methods
	/// <summary>
	/// Length in seconds of the credits fade. At 60 fps (deltaTime about 0.0167) the ratio grows
	/// about 0.033 per frame, so a fade takes about 30 frames.
	/// </summary>
	private float m_fTransitionDuration = 0.5f;
	/// <summary>
	/// Index in m_SliderArray of the "slider_sfx" slider, set by InitDelegate. While it is -1 no
	/// loop index matches, so Update plays no volume preview.
	/// </summary>
	private int m_nNumSfxSlider = -1;
	/// <summary>
	/// Index of the "slider_quality" slider. It is assigned only on Android builds, so elsewhere
	/// quality snapping in Update never triggers.
	/// </summary>
	private int m_nNumQualitySlider = -1;
	public float	m_fOffsetIcon = 0.5f;
	
	/// <summary>
	/// Runs as a coroutine. It caches the context and credits scroller on the first frame, then
	/// polls at each end of frame until save data is loaded. It waits two more frames before
	/// turning cheat codes on.
	/// </summary>
	private IEnumerator Start()
	{
		m_context = GameSingleton.Instance.context;
		m_creditsScroller = gameObject.GetComponent<CreditsScroller>();
		
		while (!m_context.IsSaveDataLoaded())
		{
			yield return new WaitForEndOfFrame();
		}
		
		yield return null;
		yield return null;
		
		m_context.m_cheatCodes.m_bIsEnabled = true;
	}
	
	/// <summary>
	/// Sets the TextID of the sibling "quality_value" label to "str_mnu_qual_" plus the level. For
	/// example, level 3 gives "str_mnu_qual_3". If the parent, the label or its TranslationScript
	/// is missing, it does nothing.
	/// </summary>
	private void UpdateValueQuality(UISlider slider, int nQuality) 
	{
		if (slider != null && slider.transform.parent != null)
		{
			Transform textQuality = slider.transform.parent.Find("quality_value");
			
			if (textQuality != null)
			{
				TranslationScript transquality = textQuality.GetComponent<TranslationScript>();
				
				if (transquality != null)
				{
					transquality.TextID = "str_mnu_qual_" + nQuality;
				}
			}
		}
	}
	
	/// <summary>
	/// Shows or hides every renderer of the managed controls: button bodies and texts, slider
	/// bodies, texts and all child renderers, and each sprite plus its "control_text" child. It
	/// then lets CareerScroller refresh its own renderers. Every array element is dereferenced, so
	/// none may be null.
	/// </summary>
	private void ToggleRenderers(bool enabled) {
		for(int i=0; i< m_ButtonArray.Length; i++) {
			m_ButtonArray[i].renderer.enabled = enabled;
			if(m_ButtonArray[i].spriteText != null)
				m_ButtonArray[i].spriteText.renderer.enabled = enabled;
		}
		
		for(int i=0; i< m_SliderArray.Length; i++) {
			if(m_SliderArray[i].spriteText != null)
				m_SliderArray[i].spriteText.renderer.enabled = enabled;
			m_SliderArray[i].renderer.enabled = enabled;
			foreach(Renderer r in m_SliderArray[i].GetComponentsInChildren<Renderer>()){
				r.enabled = enabled;
			}
		}
		
		for(int i=0; i< m_SpriteArray.Length; i++) {
			m_SpriteArray[i].renderer.enabled = enabled;
			if (m_SpriteArray[i].transform.FindChild("control_text"))
				m_SpriteArray[i].transform.FindChild("control_text").GetComponent<SpriteText>().renderer.enabled = enabled;
		}
		
		CareerScroller careerscroller = GetComponent<CareerScroller>();
		
		if (careerscroller != null) {
			careerscroller.UpdateRenderers();
		}
	}
	
	/// <summary>
	/// Does nothing until InitDelegate has set m_RootMenu. While a knob is held (ACTIVE), the SFX
	/// slider replays the Volume sound every frame and the quality slider raises
	/// m_bQualitySliderReleased. On the first frame after release, that flag makes the quality
	/// value snap once.
	/// </summary>
	private void Update() {
		if (m_RootMenu != null && m_SliderArray != null) {
			for(int k=m_SliderArray.Length, i=0 ; i<k ; ++i) {
				UISlider slider = m_SliderArray[i];
				
				if (slider != null && slider.GetKnob() != null) {
					if (slider.GetKnob().controlState == UIButton.CONTROL_STATE.ACTIVE) {
						if (i == m_nNumSfxSlider) {
							m_context.PlaySFX(SFX.Volume);
						}
						if (i == m_nNumQualitySlider && slider.GetKnob().controlState == UIButton.CONTROL_STATE.ACTIVE) {
							m_bQualitySliderReleased = true;
						}
						// Set to true on any held knob; nothing in this class sets it back to
						// false.
						m_RootMenu.m_bMovingSlider = true;
					} else if (i == m_nNumQualitySlider && m_bQualitySliderReleased){
						// Snaps to one of five steps. For example, Value 0.6 gives 0.6*4 = 2.4,
						// which rounds to 2; the slider becomes 0.5 and the label shows
						// "str_mnu_qual_2".
						int nVal = Mathf.Clamp(Mathf.RoundToInt(slider.Value*4), 0, 4);
						
						slider.Value = nVal/4f;
						UpdateValueQuality(slider, nVal);
						
						m_bQualitySliderReleased = false;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Endless coroutine the caller must start. Each frame it compares the button's state with the
	/// last one seen and, on any change, copies the new state to the child buttons. It stops only
	/// when stopped explicitly or when its host is disabled.
	/// </summary>
	public IEnumerator CheckStateChanges(UIButton btn)
	{
		UIButton.CONTROL_STATE currentState = btn.controlState;
		while (true)
		{
			if (btn.controlState != currentState) // As soon as the state of the button changes
			{
				ApplyCommonEffects(btn);
				currentState = btn.controlState;
			}
			yield return null;
		}
	}
	
	/// <summary>
	/// Flicker effect run for every button from InitDelegate. While the button's GameObject is
	/// active, it waits a random 5–10 s, then sets a random alpha on the button and its text every
	/// frame for 0.5–0.8 s, and finally restores opaque white.
	/// </summary>
	private IEnumerator ShowButtonEffect(UIButton btn)
	{
		if (btn != null) {
			float fWaitDuration = 0.0f;
			float fTimer = 1.0f;
			float fTime = 0.0f;
			Color color = Color.white;
			SpriteText text = btn.GetComponentInChildren<SpriteText>();
			while (btn.gameObject.active) {
				if (btn.controlState != UIButton.CONTROL_STATE.DISABLED) {
					fWaitDuration = Random.Range(5.0f, 10.0f);
					yield return new WaitForSeconds(fWaitDuration);
						
					fTimer = Random.Range(0.5f, 0.8f);
					fTime = 0;
					// Checking m_bCreditsActive here and below leaves alpha to the credits fade,
					// so a flicker cannot undo it.
					while (fTime < fTimer && !m_bCreditsActive) {
						color.a = Random.Range(0.1f, 1.0f);
						btn.SetColor(color);
						if (text != null)
							text.SetColor(color);
						fTime += Time.deltaTime;
						yield return null;
					}

					if (!m_bCreditsActive) {
						btn.SetColor(Color.white);
						if (text != null)
							text.SetColor(Color.white);
					}
				}
				// Keeps the loop yielding once per frame while the button is DISABLED, where the
				// body above is skipped.
				yield return null;
			}
		}
	}
	
	/// <summary>
	/// Copies the button's state to its direct children only, because iterating a Transform visits
	/// immediate children. DISABLED, OVER and ACTIVE are copied as they are; any other state
	/// becomes NORMAL on the children.
	/// </summary>
	public void ApplyCommonEffects(UIButton btn)
	{
		switch (btn.controlState)
		{
		case UIButton.CONTROL_STATE.DISABLED:
			foreach (Transform child in btn.transform)
			{
				UIButton childBtn = child.GetComponent<UIButton>();
				if (childBtn != null) 
				childBtn.SetControlState(UIButton.CONTROL_STATE.DISABLED);
			}
			break;
		case UIButton.CONTROL_STATE.OVER:
			foreach (Transform child in btn.transform) {
				UIButton childBtn = child.GetComponent<UIButton>();
				if (childBtn != null) {
					childBtn.SetControlState(UIButton.CONTROL_STATE.OVER);
				}
			}
			break;
		case UIButton.CONTROL_STATE.ACTIVE:
			foreach (Transform child in btn.transform) {
				UIButton childBtn = child.GetComponent<UIButton>();
				if (childBtn != null) {
					childBtn.SetControlState(UIButton.CONTROL_STATE.ACTIVE);
				}
			}
			break;
		default:
			foreach (Transform child in btn.transform)
			{
				UIButton childBtn = child.GetComponent<UIButton>();
				if (childBtn != null) {
					childBtn.SetControlState(UIButton.CONTROL_STATE.NORMAL);
				}
			}
			break;
		}
	}
	
	/// <summary>
	/// Turns renderers off when alpha is 0 or below, then sets alpha while keeping RGB. A button
	/// that has a text gets the alpha on the text only; sliders get it on both body and text;
	/// sprites get it on the sprite and its "control_text" label.
	/// </summary>
	public void SetAlpha(float alphaValue)
	{
		ToggleRenderers(alphaValue > 0.0f);
		for(int k=m_ButtonArray.Length, i=0 ; i<k ; ++i)
		{
			if (m_ButtonArray[i].spriteText != null)
			{
				Color prevColor = m_ButtonArray[i].spriteText.Color;
				m_ButtonArray[i].spriteText.SetColor(new Color(prevColor.r, prevColor.g, prevColor.b, alphaValue));
			}
			else
			{
				Color prevColor = m_ButtonArray[i].Color;
				m_ButtonArray[i].SetColor(new Color(prevColor.r, prevColor.g, prevColor.b, alphaValue));
			}
		}
		
		for(int k=m_SliderArray.Length, i=0 ; i<k ; ++i)
		{
			Color prevColor =  m_SliderArray[i].Color;
			m_SliderArray[i].SetColor(new Color(prevColor.r, prevColor.g, prevColor.b, alphaValue));
			
			if (m_SliderArray[i].spriteText != null) {
				prevColor =  m_SliderArray[i].spriteText.Color;
				m_SliderArray[i].spriteText.SetColor(new Color(prevColor.r, prevColor.g, prevColor.b, alphaValue));
			}
		}

		for(int k=m_SpriteArray.Length, i=0 ; i<k ; ++i)
		{
			Color prevColor =  m_SpriteArray[i].Color;
			m_SpriteArray[i].SetColor(new Color(prevColor.r, prevColor.g, prevColor.b, alphaValue));
			
			if (m_SpriteArray[i].transform.FindChild("control_text"))
				m_SpriteArray[i].transform.FindChild("control_text").GetComponent<SpriteText>().SetColor(new Color(prevColor.r, prevColor.g, prevColor.b, alphaValue));
		}
	}
	
	public void ApplyCommonEffects()
	{
		for(int k=m_ButtonArray.Length, i=0 ; i<k ; ++i)
			ApplyCommonEffects(m_ButtonArray[i]);
	}

	/// <summary>
	/// Switches hit testing on the controls: button colliders, plus each slider's controlIsEnabled,
	/// its collider and the first Collider found in its hierarchy. Re-enabling also asks
	/// CareerScroller to re-check its arrows.
	/// </summary>
	public void ToggleControlState(bool bEnabled)
	{
		for(int k=m_ButtonArray.Length, i=0 ; i<k ; ++i) {
			if(m_ButtonArray[i].collider != null)
				m_ButtonArray[i].collider.enabled = bEnabled;
		}
		foreach (UISlider slider in m_SliderArray) {
			slider.controlIsEnabled = bEnabled;
			if (slider.collider != null)
				slider.collider.enabled = bEnabled;
			
			Collider sliderKnobCollider = slider.GetComponentInChildren<Collider>();
			if (sliderKnobCollider != null) {
				sliderKnobCollider.enabled = bEnabled;
			}
		}
		
		if (bEnabled) {
			CareerScroller careerScroller = GetComponent<CareerScroller>();
			
			if (careerScroller != null) {
				careerScroller.EnsureArrowCoherency();
			}
		}
	}
		
	/// <summary>
	/// Binds handlers by GameObject name, so a renamed object falls through to the default case and
	/// silently gets no handler. A flicker coroutine is started for every button, whatever its
	/// name.
	/// </summary>
	public void InitDelegate(RootMenu root)
	{
		m_RootMenu = root;
		// With a single language, the Languages button is hidden, and Pseudo, Reinit and Credits
		// move up 0.4 local units each.
		bool isMonolangue = lwLangManager.GetInstance().GetLanguageCount() == 1;
		
		// Init delegates on each button
		for(int k=m_ButtonArray.Length, i=0 ; i<k ; ++i)
		{
			UIButton btn = m_ButtonArray[i];
			StartCoroutine(ShowButtonEffect(btn));
			switch (btn.name) {
				case "1_Play":
					btn.SetValueChangedDelegate(PlayClicked);
					break;
				case "Multi":
					if (GameContext.NET_USE_MULTIPLAYERS) {
						btn.SetValueChangedDelegate(MultiClicked);
					} else {
						// With multiplayer off, the whole button hierarchy is deactivated instead
						// of bound.
						btn.gameObject.SetActiveRecursively(false);
					}
					break;
				case "Join":
					btn.SetValueChangedDelegate(JoinClicked);
					break;
				case "Host":
					btn.SetValueChangedDelegate(HostClicked);
					break;
				case "BackRecords":
					btn.SetValueChangedDelegate(BackToTitleClicked);
					break;
				case "BackTitle":
					btn.SetValueChangedDelegate(BackToTitleClicked);
					break;
				case "BackSolo":	//pour le multi
					btn.SetValueChangedDelegate(BackToSoloClicked);
					break;
				case "Solo":	//pour le multi
					btn.SetValueChangedDelegate(SoloClicked);
					break;
				case "2_Records":
					btn.SetValueChangedDelegate(RecordsClicked);
					break;
				case "4_Options":
					btn.SetValueChangedDelegate(OptionClicked);
					break;
				case "ScrollUp":
					btn.SetValueChangedDelegate(ScrollUpClicked);
					break;
				case "ScrollDown":
					btn.SetValueChangedDelegate(ScrollDownClicked);
					break;
				case "Languages":
					if (lwLangManager.GetInstance().GetLanguageCount() == 1)
					{
						btn.SetControlState(UIButton.CONTROL_STATE.DISABLED);
						lwUtils.SetRendererRecursively(btn.transform, false);
						lwUtils.SetColliderRecursively(btn.transform, false);
						lwUtils.SetLayerRecursively(btn.transform, LayerMask.NameToLayer("Ignore Raycast"));
					} else {
						btn.SetValueChangedDelegate(LanguagesClicked);
					}
					break;
				case "Paintings":
					btn.SetValueChangedDelegate(PaintingsClicked);
					break;
				case "Stickers":
					btn.SetValueChangedDelegate(StickersClicked);
					break;
				case "Upgrades":
					btn.SetValueChangedDelegate(UpgradesClicked);
					break;
				case "Pseudo":
					btn.SetValueChangedDelegate(PseudoClicked); 
					if (isMonolangue) {
						btn.transform.localPosition += Vector3.up * 0.4f;
					}
					break;
				case "Reinit":
					btn.SetValueChangedDelegate(ReinitClicked);
					if (isMonolangue) {
						btn.transform.localPosition += Vector3.up * 0.4f;
					}
					break;
				case "Credits":
					btn.SetValueChangedDelegate(CreditsClicked);

					if (m_creditsScroller)
					{
						// Each call to InitDelegate adds another StopCredits subscription to this
						// event.
						m_creditsScroller.CreditsFinishedEvent += StopCredits;
					}
					if (isMonolangue) {
						btn.transform.localPosition += Vector3.up * 0.4f;
					}
					break;
				case "FlightUpDown":
					// On mobile this toggle stands for the straight-horizon setting rather than
					// inverted flight, so the label is switched to match. The sprite is then set
					// to the current value.
					if (GameContext.MOBILE_VERSION) {
						TranslationScript trans = btn.GetComponentInChildren<TranslationScript>();
						if (trans != null) {
							trans.TextID = "str_mnu_straightHorizon";
						}
					}
					
					btn.SetValueChangedDelegate(FlightUpDownClicked);
					PackedSprite sprite = btn.gameObject.GetComponentInChildren<PackedSprite>();
					UpdateToggleButton(sprite);
					break;
				case "Controls":
					if (GameContext.MOBILE_VERSION) {
						// Disabled controls stay visible here but are moved to Ignore Raycast so
						// they cannot be clicked. The same pattern is used for the sensitivity and
						// quality groups on the other platforms.
						btn.SetControlState(UIButton.CONTROL_STATE.DISABLED);
						lwUtils.SetLayerRecursively(btn.transform, LayerMask.NameToLayer("Ignore Raycast"));
					} else {
						btn.SetValueChangedDelegate(ControlsClicked);
					}
					break;
				case "SensitivityGroup":
					if (!GameContext.MOBILE_VERSION) {
						btn.SetControlState(UIButton.CONTROL_STATE.DISABLED);
						lwUtils.SetLayerRecursively(btn.transform, LayerMask.NameToLayer("Ignore Raycast"));
					}
					break;
				case "QualityGroup":
					if (!GameContext.ANDROID_VERSION) {
						btn.SetControlState(UIButton.CONTROL_STATE.DISABLED);
						lwUtils.SetLayerRecursively(btn.transform, LayerMask.NameToLayer("Ignore Raycast"));
					}
					break;
				case "3_Garage":
					// These two go straight to RootMenu, with no sound played here.
					btn.SetValueChangedDelegate ( m_RootMenu.GarageClicked );
					break;
				case "5_Quit":
					if (GameContext.MOBILE_VERSION) {
						btn.SetValueChangedDelegate(m_RootMenu.MoreApps);
						btn.GetComponentInChildren<TranslationScript>().TextID = "str_mnu_more_apps";
					} else {
						btn.SetValueChangedDelegate (m_RootMenu.QuitGame);
					}
					break;
				// These names, like any unlisted name, get no binding.
				case "Cars":
					break;
				case "BGM-Volume":
					break;
				case "SFX-Volume":
					break;
				case "Cup-1":
					break;
				case "Cup-2":
					break;
				case "Cup-3":
					break;
				default:
					break;
			}
		}
		
		// Seeds each slider from the context and records the SFX and quality indices that Update
		// uses. The sensitivity and quality sliders are wired only on their own platforms.
		for(int k=m_SliderArray.Length, i=0 ; i<k ; ++i)
		{
			UISlider slider = m_SliderArray[i];
			switch (slider.name) {
				case "slider_bgm":
					slider.SetValueChangedDelegate(OnBgmVolumeChange);
					slider.Value = m_context.GetBgmVolume();
					break;
				case "slider_sfx":
					slider.SetValueChangedDelegate(OnSfxVolumeChange);
					slider.Value = m_context.GetSfxVolume();
					m_nNumSfxSlider = i;
					break;
				case "slider_sensitivity":
					if (GameContext.MOBILE_VERSION) {
						slider.SetValueChangedDelegate(OnSensitivityChange);
						slider.Value = m_context.GetSensitivity();
					}
					break;
				case "slider_quality":
					if (GameContext.ANDROID_VERSION) {
						slider.SetValueChangedDelegate(OnQualityChange);
						// The stored quality is rounded to the same five steps. For example, 0.9
						// gives 3.6, which rounds to 4, so the value is 1.0.
						int nVal = Mathf.Clamp(Mathf.RoundToInt(m_context.GetQuality()*4), 0, 4);
						
						slider.Value = nVal/4f;
						UpdateValueQuality(slider, nVal);
						m_nNumQualitySlider = i;
					}
					break;
			}
		}
	}
	
	/// <summary>
	/// Re-reads both volumes from the context into their sliders; other sliders are left alone.
	/// </summary>
	public void UpdateVolumeSliders() {
		
		for(int k=m_SliderArray.Length, i=0 ; i<k ; ++i)
		{
			UISlider slider = m_SliderArray[i];
			switch (slider.name) {
				case "slider_bgm":
					slider.Value = m_context.GetBgmVolume();
					break;
				case "slider_sfx":
					slider.Value = m_context.GetSfxVolume();
					break;
			}
		}
	}
	
	/// <summary>
	/// Refreshes the On/Off sprite of every button named "FlightUpDown" from the current setting.
	/// </summary>
	public void UpdateToggleFlightUpDown() {
		for(int k=m_ButtonArray.Length, i=0 ; i<k ; ++i) 
		{
			UIButton btn = m_ButtonArray[i];
			switch (btn.name) {
				case "FlightUpDown":
					PackedSprite sprite = btn.gameObject.GetComponentInChildren<PackedSprite>();
					UpdateToggleButton(sprite);
					break;
			}
		}
	}
	
	private bool m_bQualitySliderReleased = false;

	#endregion 

	#region Buttons Callbacks
	public void PlayClicked(IUIObject obj)
	{
		m_RootMenu.PlayClicked(obj);
		m_context.PlayOneShotSFX(SFX.Validate);
	}

	public void MultiClicked(IUIObject obj)
	{
		// raceMode is set before RootMenu is called, so it already holds Multi during that call.
		m_context.raceMode = RaceMode.Multi;
		m_RootMenu.MultiClicked(obj);
		m_context.PlayOneShotSFX(SFX.Validate);
	}

	/// <summary>
	/// Creates the network object lazily. Only while netRcpMsg is null does it load the
	/// "Network/UDPNetwork" prefab, parent the instance under the context, cache its NetRcpMsg,
	/// call Join, and start the waiting coroutine on this component.
	/// </summary>
	public void JoinClicked(IUIObject obj)
	{
		m_RootMenu.JoinClicked(obj);
		m_context.PlayOneShotSFX(SFX.Validate);
		if (m_context.netRcpMsg == null)
		{
			GameObject netGo = Resources.Load("Network/UDPNetwork") as GameObject;
			if (netGo != null)
			{
				m_context.NetworkPrefabInstance = (GameObject)GameObject.Instantiate(netGo);
				m_context.NetworkPrefabInstance.transform.parent = m_context.transform;
				m_context.netRcpMsg = m_context.NetworkPrefabInstance.GetComponent<NetRcpMsg>();
				UDPConnection UDPConnInstance = m_context.NetworkPrefabInstance.GetComponent<UDPConnection>();
				if (UDPConnInstance != null)
				{
					UDPConnInstance.Join();
					StartCoroutine(m_RootMenu.StartWaitingForOtherPlayer(UDPConnInstance));
				}
			}
		}
	}

	public void HostClicked(IUIObject obj)
	{
		m_RootMenu.HostClicked(obj);
		m_context.PlayOneShotSFX(SFX.Validate);
	}

	public void RecordsClicked(IUIObject obj)
	{
		m_RootMenu.RecordsClicked(obj);
		m_context.PlayOneShotSFX(SFX.Validate);
	}

	public void OptionClicked(IUIObject obj)
	{
		m_RootMenu.OptionClicked(obj);
		m_context.PlayOneShotSFX(SFX.Validate);
	}
	
	public void ScrollUpClicked(IUIObject obj)
	{
		// Needs a CareerScroller on this GameObject; without one this line throws. The same holds
		// for ScrollDownClicked.
		GetComponent<CareerScroller>().ScrollUp();
		m_context.PlayOneShotSFX(SFX.Validate);
	}
	
	public void ScrollDownClicked(IUIObject obj)
	{
		GetComponent<CareerScroller>().ScrollDown();
		m_context.PlayOneShotSFX(SFX.Validate);
	}
	
	public void LanguagesClicked(IUIObject obj)
	{
		m_RootMenu.m_BottomBar.Setup(BarMode.Lang);
		m_context.PlayOneShotSFX(SFX.Validate);
	}
	
	public void PaintingsClicked(IUIObject obj)
	{
		// Setup returns whether the bar was set up. The garage camera goes to index 2 for
		// paintings, 1 for stickers or 0 for upgrades, or -1 when setup failed.
		bool bSetup = m_RootMenu.m_BottomBar.Setup(BarMode.BrakeLights);
		m_RootMenu.StartChangeCarCameraInGarage(bSetup ? 2 : -1);
		m_context.PlayOneShotSFX(SFX.Validate);
	}
	
	public void StickersClicked(IUIObject obj)
	{
		bool bSetup = m_RootMenu.m_BottomBar.Setup(BarMode.Sticker);
		m_RootMenu.StartChangeCarCameraInGarage(bSetup ? 1 : -1);
		m_context.PlayOneShotSFX(SFX.Validate);
	}
	
	public void UpgradesClicked(IUIObject obj)
	{
		bool bSetup = m_RootMenu.m_BottomBar.Setup(BarMode.Upgrade);
		m_RootMenu.StartChangeCarCameraInGarage(bSetup ? 0 : -1);
		m_context.PlayOneShotSFX(SFX.Validate);
	}
	
	/// <summary>
	/// Ignored during a RootMenu transition. On mobile the button is put back to NORMAL. The popup
	/// is placed at (-200, 2000, 25) with scale 3.84, filled with localized texts and the current
	/// name, and given OnPlayerNameValidated. Only on desktop is keyboard focus moved to the text
	/// field.
	/// </summary>
	public void PseudoClicked(IUIObject obj)
	{
		if (!m_RootMenu.IsTransitionning()) {
			m_RootMenu.m_BottomBar.SetVisible(false);
			if (GameContext.MOBILE_VERSION) {
				UIButton uibutObj = (UIButton)obj;
				uibutObj.SetControlState(UIButton.CONTROL_STATE.NORMAL);
			}
			
			var popup = PlayerNameTextField.OpenPopup();
			if (popup)
			{
				popup.transform.position = new Vector3(-200f, 2000f, 25f);
				
				popup.transform.localScale = Vector3.one * 3.84f;
				
				popup.m_titleText.Text = lwLangManager.GetInstance().GetString("str_mnu_new_pseudo");
				popup.m_messageText.Text = lwLangManager.GetInstance().GetString("str_mnu_enter_name");
				string playerName = m_context.GetPlayerName();
				popup.m_textField.Text = playerName;
				
				popup.SetPlayerNameCallBack(OnPlayerNameValidated);
				if (!GameContext.MOBILE_VERSION) {
					UIManager.instance.FocusObject = popup.m_textField;
				}
			}
			m_context.PlayOneShotSFX(SFX.Validate);
		}
	}
	
	/// <summary>
	/// Reads the name from the popup singleton. An empty name changes nothing, yet the Validate
	/// sound still plays. ValidatePlayerName is called before SetPlayerName.
	/// </summary>
	private void OnPlayerNameValidated()
	{
		string playerName = PlayerNameTextField.GetInstance().m_textField.text;
		if (!string.IsNullOrEmpty(playerName))
		{
			m_context.ValidatePlayerName();
			m_context.SetPlayerName(playerName);
			m_RootMenu.UpdatePlayerInfos();
		}
		
		m_context.PlayOneShotSFX(SFX.Validate);
	}
	
	public void ReinitClicked(IUIObject obj)
	{
		if (!m_RootMenu.IsTransitionning()) {
			if (GameContext.MOBILE_VERSION) {
				UIButton uibutObj = (UIButton)obj;
				uibutObj.SetControlState(UIButton.CONTROL_STATE.NORMAL);
			}
			m_RootMenu.ReinitClicked();
			m_context.PlayOneShotSFX(SFX.Validate);
		}
	}
	
	/// <summary>
	/// True from CreditsClicked until StopCredits. It stops the button flicker and makes Back end
	/// the credits.
	/// </summary>
	private bool	m_bCreditsActive = false;
	/// <summary>
	/// When true, Back leads to the Solo screen instead of the title and clears this flag.
	/// </summary>
	private bool	m_bFreeRunActive = false;
	
	private CreditsScroller m_creditsScroller;
	/// <summary>
	/// Ignored during a transition. It sets the credits flag before starting the fade, so the
	/// flicker stops at once, then hides the bottom bar and starts scrolling.
	/// </summary>
	public void CreditsClicked(IUIObject obj)
	{
		if (!m_RootMenu.IsTransitionning()) {
			m_bCreditsActive = true;
			m_context.PlayOneShotSFX(SFX.Validate);
			m_RootMenu.m_BottomBar.SetVisible(false);
			StartCoroutine(ToggleCreditsMode(true));

			if (m_creditsScroller)
			{
				m_creditsScroller.StartScrolling();
			}
		}
	}
	
	/// <summary>
	/// Flips the platform's setting (straight horizon on mobile, inverted flight elsewhere), then
	/// redraws the clicked button's sprite.
	/// </summary>
	public void FlightUpDownClicked(IUIObject obj)
	{
		if (GameContext.MOBILE_VERSION) {
			m_context.ToggleStraightHorizon();
		} else {
			m_context.ToggleFlightUpDownInversed();
		}
		
		PackedSprite sprite = obj.gameObject.GetComponentInChildren<PackedSprite>();
		UpdateToggleButton(sprite);
	}
	
	/// <summary>
	/// Plays "On" or "Off" from the same platform-dependent setting that FlightUpDownClicked
	/// toggles.
	/// </summary>
	private void UpdateToggleButton(PackedSprite sprite) {
		if (sprite != null) {
			bool bToggle = m_context.IsFlightUpDownInversed();
			if (GameContext.MOBILE_VERSION) {
				bToggle = m_context.IsStraightHorizon();
			}
			
			sprite.PlayAnim(bToggle ? "On" : "Off");
		}
	}
	
	public void ControlsClicked(IUIObject obj) 
	{
		if (!m_RootMenu.IsTransitionning()) {
			m_RootMenu.m_BottomBar.SetVisible(false);
			FF_ControlsPopup.OpenPopup();
			FF_ControlsPopup popup = FF_ControlsPopup.GetInstance();
			// Gives the same far-off position and 3.84 scale used for the name popup.
			popup.transform.position = Vector3.up * 2000f + Vector3.left * 200f;  
			popup.transform.localScale = Vector3.one * 3.84f;
			m_context.PlayOneShotSFX(SFX.Validate);
		}
	}
	
	public void SoloClicked(IUIObject obj) 
	{
		m_context.raceMode = RaceMode.FreeRun;
		m_RootMenu.SoloClicked(obj);
		m_context.PlayOneShotSFX(SFX.Validate);
	}
	
	/// <summary>
	/// Coming from Multi, raceMode is reset to FreeRun after RootMenu handles the click; otherwise
	/// the click is only forwarded.
	/// </summary>
	public void BackToSoloClicked(IUIObject obj) 
	{
		m_context.PlayOneShotSFX(SFX.Back);
		if (m_context.raceMode == RaceMode.Multi) {
			m_RootMenu.BackToSoloClicked(obj);
			m_context.raceMode = RaceMode.FreeRun;
		} else {
			m_RootMenu.BackToSoloClicked(obj);
		}
	}
	
	/// <summary>
	/// Priority is free run first, then credits, then title. In the credits branch StopCredits also
	/// plays Back, so the sound plays twice.
	/// </summary>
	public void BackToTitleClicked(IUIObject obj)
	{
		if (m_bFreeRunActive) {
			m_bFreeRunActive = false;
			m_RootMenu.SoloClicked(obj);
		} else if (m_bCreditsActive) {
			StopCredits();
		} else {
			m_RootMenu.BackToTitleClicked(obj);
		}
		
		m_context.PlayOneShotSFX(SFX.Back);
	}
	
	/// <summary>
	/// Reached from Back or from the scroller's CreditsFinishedEvent. It clears the flag, starts
	/// the fade-in and stops scrolling.
	/// </summary>
	private void StopCredits() {
		m_bCreditsActive = false;
		StartCoroutine(ToggleCreditsMode(false));
		m_context.PlayOneShotSFX(SFX.Back);
		if (m_creditsScroller)
		{
			m_creditsScroller.StopScrolling();
		}
	}
	
	/// <summary>
	/// Input is disabled first. Alpha then goes from 1 to 0 when entering credits and from 0 to 1
	/// when leaving; for example, a ratio of 0.25 gives 0.75 when entering. Input comes back only
	/// on leaving, and only after any RootMenu transition has finished.
	/// </summary>
	private IEnumerator ToggleCreditsMode(bool bActive)
	{
		ToggleControlState(false);
		UIButton[] allButtons = m_ButtonArray;
		UISlider[] allSliders = m_SliderArray;
		PackedSprite[] allSprites = m_SpriteArray;
		float fTransitionRatio = 0;
		
		while (fTransitionRatio < 1)
		{
			// Clamp01 makes the last ratio exactly 1, so the loop ends on a full alpha of 0 or 1.
			fTransitionRatio = Mathf.Clamp01(fTransitionRatio + Time.deltaTime / m_fTransitionDuration);
			float alphaValue = bActive ? 1.0f - fTransitionRatio : fTransitionRatio;
			foreach (UIButton button in allButtons)
			{
				// Only buttons that have a text are faded.
				if (button && button.spriteText)
				{
					Color prevColor = button.Color;
					button.Color = new Color(prevColor.r, prevColor.g, prevColor.b, alphaValue);
					prevColor = button.spriteText.Color;
					button.spriteText.Color = new Color(prevColor.r, prevColor.g, prevColor.b, alphaValue);
				}
			}
			
			foreach (UISlider slider in allSliders)
			{
				if (slider)
				{
					Color prevColor = slider.Color; 
					slider.Color = new Color(prevColor.r, prevColor.g, prevColor.b, alphaValue);
				}
			}
			
			foreach (PackedSprite sprite in allSprites)
			{
				if (sprite)
				{
					Color prevColor = sprite.Color; 
					sprite.Color = new Color(prevColor.r, prevColor.g, prevColor.b, alphaValue);
				}
			}
			yield return null;
		}
		
		// Sets each button text's alpha to exactly 0 or 1 with SetColor once the fade is done.
		foreach (UIButton button in allButtons)
		{
			if (button.spriteText)
			{
				Color prevColor = button.spriteText.Color;
				button.spriteText.SetColor(new Color(prevColor.r, prevColor.g, prevColor.b, bActive ? 0 : 1));
			}
		}
		
		while (m_RootMenu.IsTransitionning())
		{
			yield return null;
		}
		
		if (!bActive)
		{
			ToggleControlState(true);
		}
	}
	
	#endregion
	
	#region Volume sliders Callbacks
	/// <summary>
	/// Each slider callback passes the raw value straight to the context. For quality this is the
	/// unsnapped value while dragging; Update assigns the snapped one after release.
	/// </summary>
	private void OnBgmVolumeChange(IUIObject obj)
	{		
		UISlider slider = (UISlider)obj;
		m_context.SetMusicVolume(slider.Value);
	}
	
	private void OnSfxVolumeChange(IUIObject obj)
	{
		UISlider slider = (UISlider)obj;
		m_context.SetSfxVolume(slider.Value);
	}
	
	private void OnSensitivityChange(IUIObject obj)
	{
		UISlider slider = (UISlider)obj;
		m_context.SetSensitivity(slider.Value);
	}
	
	private void OnQualityChange(IUIObject obj)
	{
		UISlider slider = (UISlider)obj;
		m_context.SetQuality(slider.Value);
	}
	#endregion
	
	#region Attributes
	/// <summary>
	/// Filled in the inspector. The order of m_SliderArray matters because the SFX and quality
	/// indices refer to positions in it.
	/// </summary>
	public UIButton[] m_ButtonArray;
	public UISlider[] m_SliderArray;
	public PackedSprite[] m_SpriteArray;
	#endregion
	
	/// <summary>
	/// Set only by InitDelegate; m_context is set only in Start.
	/// </summary>
	private RootMenu m_RootMenu;
	GameContext m_context;
}
