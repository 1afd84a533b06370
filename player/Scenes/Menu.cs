// Scene content: the "menu" scene (RootMenu, one Menu per panel, records, garage bottom bar, yes/no popup, player
// title and stars, garage camera and cars, the world map from WorldMap.cs), the popups Resources "GUI/PLayerNameTextField"
// and "GUI/ControlsPopup", and the menu assets of the AssetHolder (menu cars, sticker sets).
using UnityEngine;

namespace Player
{
	public static partial class Content
	{
		/// <summary>
		/// Binds the "menu" scene and the two popup resource paths to the builders below, passed as
		/// method groups.
		/// </summary>
		static partial void RegisterMenu()
		{
			Runtime.RegisterScene("menu", BuildMenu);
			Runtime.RegisterResource("GUI/PLayerNameTextField", BuildPlayerNamePopup);
			Runtime.RegisterResource("GUI/ControlsPopup", BuildControlsPopup);
		}

		// WorldMap.cs builds the world map and hands it to the RootMenu.
		static partial void BuildWorldMap(Transform menuRoot, RootMenu rootMenu);

		// Five menu cars (index = car) with their custom look and upgrade parts, five sticker sets per car.
		static partial void FillMenuAssets(AssetHolder holder)
		{
			// Both arrays are sized from GameContext.CAR_COUNT. The sticker array is flat, with
			// one run of m_nStickerCountPerCar entries per car, so m_nStickerCountPerCar must
			// already hold its value when this runs.
			holder.m_menuCarArray = new GameObject[GameContext.CAR_COUNT];
			holder.m_stickerSetArray = new StickerSet[GameContext.CAR_COUNT * holder.m_nStickerCountPerCar];
			for (int i = 0; i < GameContext.CAR_COUNT; ++i)
			{
				GameObject car = Obj("MenuCar" + i);
				lwCar_Custom custom = car.AddComponent<lwCar_Custom>();
				custom.m_paintRenderers = new Renderer[] { Part("Body", car.transform) };
				custom.m_brakeLightsRenderers = new Renderer[] { Part("BrakeLights", car.transform) };
				// One 1×1 texture per BrakeLightsType value below Count, each named after that
				// value, so index j of the array matches (BrakeLightsType)j.
				custom.m_brakeLightsTextures = new Texture[(int)BrakeLightsType.Count];
				for (int j = 0; j < custom.m_brakeLightsTextures.Length; ++j)
					custom.m_brakeLightsTextures[j] = new Texture2D(1, 1) { name = ((BrakeLightsType)j).ToString() };
				lwCar_Upgrades upgrades = car.AddComponent<lwCar_Upgrades>();
				upgrades.WheelRims_N = new Renderer[] { Part("Rims", car.transform) };
				upgrades.WheelRims_U = new Renderer[] { Part("Rims_U", car.transform) };
				upgrades.Motor_N = new Renderer[] { Part("Motor", car.transform) };
				upgrades.Motor_U = new Renderer[] { Part("Motor_U", car.transform) };
				upgrades.Wings_N = new Renderer[] { Part("Wings", car.transform) };
				upgrades.Wings_U = new Renderer[] { Part("Wings_U", car.transform) };
				// Body_N reuses the very array given to m_paintRenderers, so the plain body
				// upgrade and the paint refer to the same Body renderer; Body_U gets its own part.
				upgrades.Body_N = custom.m_paintRenderers;
				upgrades.Body_U = new Renderer[] { Part("Body_U", car.transform) };
				// The wheels a ghost car's NetworkCar turns, and the box it swaps for a capsule
				Transform body = Obj("TM_Body_Default", car.transform).transform;
				// Builds TM_Body_Default/Pivot_XX/Wheel_XX for the four corners, e.g.
				// Pivot_FL/Wheel_FL. These objects carry no mesh, only the names and the nesting.
				foreach (string sWheel in new string[] { "FL", "FR", "RL", "RR" })
					Obj("Wheel_" + sWheel, Obj("Pivot_" + sWheel, body).transform);
				car.AddComponent<BoxCollider>();
				// Stored at the car's index, so m_menuCarArray[i] is the car numbered i.
				holder.m_menuCarArray[i] = car;
				for (int j = 0; j < holder.m_nStickerCountPerCar; ++j)
				{
					StickerSet sticker = Obj("Sticker" + i + "_" + j).AddComponent<StickerSet>();
					sticker.m_mainTex = new Texture2D(1, 1) { name = sticker.name };
					// Flat index: car i, sticker j lands at i * m_nStickerCountPerCar + j. With 5
					// per car, car 2's sticker 3 is entry 13. Each texture takes its StickerSet's
					// name, e.g. Sticker2_3.
					holder.m_stickerSetArray[i * holder.m_nStickerCountPerCar + j] = sticker;
				}
			}
		}

		/// <summary>
		/// Makes a child with an empty MeshFilter and a MeshRenderer. Its material is set to a
		/// newly created Diffuse material, so no two parts share one material object.
		/// </summary>
		static Renderer Part(string sName, Transform parent)
		{
			GameObject go = Obj(sName, parent);
			go.AddComponent<MeshFilter>();
			MeshRenderer r = go.AddComponent<MeshRenderer>();
			r.material = new Material(Shader.Find("Diffuse"));
			return r;
		}

		/// <summary>
		/// Build order matters. The buy popup exists before the bottom bar that keeps it, and the
		/// options panel is finished before it goes into m_MenuArray. The world map is built last,
		/// once every other RootMenu field is set.
		/// </summary>
		static void BuildMenu()
		{
			GameObject cam = GuiCamera("MenuCamera").gameObject;
			cam.AddComponent<Camera2D>();
			cam.AddComponent<AudioListener>();
			// The music source is the first AudioSource on the camera and the effects source the
			// second, as the trailing comments mark; reordering these lines swaps which one has
			// the looping clip.
			AudioSource music = cam.AddComponent<AudioSource>();	// GameContext.AUDIOSRC_AMB
			music.clip = new AudioClip { name = "MenuMusic" };
			music.loop = true;
			music.playOnAwake = true;
			cam.AddComponent<AudioSource>();						// GameContext.AUDIOSRC_SFX
			// The popups' camera: the menu puts the name and controls popups at (-200, 2000), scaled to the screen
			GuiCamera("PopupCamera").transform.position = new Vector3(-200f, 2000f, 0f);

			GameObject root = Obj("Menu");
			Transform tr = root.transform;
			RootMenu rootMenu = root.AddComponent<RootMenu>();
			BuyPopup popup = BuildBuyPopup(tr);

			// Panel keeps sliders and buttons in separate arrays, each in listed order. The two
			// "slider_" entries become m_SliderArray[0] (music) and [1] (sfx), and the nine others
			// become m_ButtonArray[0..8]: FlightUpDown is 0, Credits 5, SensitivityGroup 7 and
			// QualityGroup 8. Inserting an entry before these shifts the indices used just below.
			Menu options = Panel("Panel_Options", tr, "slider_bgm:str_mnu_music", "slider_sfx:str_mnu_sfx", "FlightUpDown:str_mnu_flightInverted",
				"Controls:str_mnu_controls", "Languages:str_mnu_languages", "Pseudo:str_mnu_pseudo", "Reinit:str_mnu_reinit", "Credits:str_mnu_credits",
				"BackTitle:str_mnu_back", "SensitivityGroup:str_mnu_sensitivity", "QualityGroup:str_mnu_quality");
			// Replaces Panel's empty sprite array with the On/Off toggle under the FlightUpDown
			// button.
			options.m_SpriteArray = new PackedSprite[] { Toggle(options.m_ButtonArray[0].transform) };
			// The sensitivity slider is not kept in a variable; it is found again under button 7
			// when the slider array is rebuilt.
			Sprite<UISlider>("slider_sensitivity", options.m_ButtonArray[7].transform);
			UISlider quality = Sprite<UISlider>("slider_quality", options.m_ButtonArray[8].transform);
			// The quality slider's own label starts from the str_mnu_qual_1 translation.
			quality.spriteText = Label("quality_value", options.m_ButtonArray[8].transform, "str_mnu_qual_1");
			// Rebuilt to four sliders in this order: music, sfx, sensitivity, quality.
			// GetComponentInChildren on SensitivityGroup finds the slider made three lines up,
			// since the group's other child is only its label.
			options.m_SliderArray = new UISlider[] { options.m_SliderArray[0], options.m_SliderArray[1],
				options.m_ButtonArray[7].GetComponentInChildren<UISlider>(), quality };
			CreditsScroller credits = options.gameObject.AddComponent<CreditsScroller>();
			credits.creditsText = Text("CreditsText", tr);
			credits.creditsText.characterSize = 16f;
			credits.copyrightsText = Text("Copyrights", credits.creditsText.transform);
			credits.m_backButton = Button("BackCredits", tr, "str_mnu_back");

			// Panels are placed by index: Title 0, Solo 1, Records 2, Garage 3, Options 4, Multi
			// 5. Entry 4 is the same options panel completed above.
			rootMenu.m_MenuArray = new Menu[] {
				Panel("Panel_Title", tr, "1_Play:str_mnu_play", "2_Records:str_mnu_records", "3_Garage:str_mnu_garage", "4_Options:str_mnu_options", "5_Quit:str_menu_quit"),
				Panel("Panel_Solo", tr, "Solo:str_mnu_solo", "Multi:str_mnu_multi", "BackTitle:str_mnu_back"),
				Panel("Panel_Records", tr, "BackRecords:str_mnu_back"),
				Panel("Panel_Garage", tr, "Paintings:str_mnu_brakeLights", "Stickers:str_menu_paint", "Upgrades:str_menu_upgr", "BackTitle:str_mnu_back"),
				options,
				Panel("Panel_Multi", tr, "Join:str_mnu_join", "Host:str_mnu_host", "BackSolo:str_mnu_back") };
			rootMenu.m_RecordsPopup = BuildRecords(tr);
			// Needs the RootMenu and the buy popup made above, and the bottom bar keeps both.
			rootMenu.m_BottomBar = BuildBottomBar(tr, rootMenu, popup);
			rootMenu.m_VersionText = Text("Version", tr);

			PlayerTitleBar title = Obj("PlayerTitleBar", tr).AddComponent<PlayerTitleBar>();
			title.m_Trunk = Sprite<UIButton>("TitleTrunk", title.transform);
			title.m_Plug = Sprite<UIButton>("TitlePlug", title.transform);
			title.m_Text = Text("PlayerTitle", title.transform);
			StarBar stars = Obj("StarBar", tr).AddComponent<StarBar>();
			stars.m_Text = Text("StarCount", stars.transform);

			// The garage: the 3D camera, its views (upgrades, stickers, brake lights, default) and the cars
			rootMenu.m_GarageCamera = Obj("GarageCamera", tr).transform;
			rootMenu.m_GarageCamera.gameObject.AddComponent<Camera>();
			rootMenu.m_GarageCamPositions = new Transform[4];
			// Views sit 2 apart along x at height 1.5 and z -6: view 0 at x 3, view 1 at 1, view 2
			// at -1 and view 3 at -3.
			for (int i = 0; i < 4; ++i)
			{
				rootMenu.m_GarageCamPositions[i] = Obj("GarageView" + i, tr).transform;
				rootMenu.m_GarageCamPositions[i].position = new Vector3(3f - 2f * i, 1.5f, -6f);
			}
			rootMenu.m_PlayerCars = new GameObject[GameContext.CAR_COUNT];
			// Makes one copy per car of what AssetHolder.get().GetMenu_Car(i) returns. Each copy
			// is cast to GameObject and parented to the menu root, so it belongs to this scene's
			// hierarchy.
			for (int i = 0; i < GameContext.CAR_COUNT; ++i)
			{
				rootMenu.m_PlayerCars[i] = (GameObject)Object.Instantiate(AssetHolder.get().GetMenu_Car(i));
				rootMenu.m_PlayerCars[i].transform.parent = tr;
			}
			// Given the menu root and the RootMenu after all of the RootMenu's other fields are
			// set.
			BuildWorldMap(tr, rootMenu);
		}

		// A menu panel with its buttons ("name:textId"; names starting "slider_" are sliders with that label).
		static Menu Panel(string sName, Transform parent, params string[] controls)
		{
			GameObject go = Obj(sName, parent);
			Menu menu = go.AddComponent<Menu>();
			System.Collections.Generic.List<UIButton> buttons = new System.Collections.Generic.List<UIButton>();
			System.Collections.Generic.List<UISlider> sliders = new System.Collections.Generic.List<UISlider>();
			// Each entry must be "name:textId". An entry without a colon leaves nameId with one
			// element, and nameId[1] then throws IndexOutOfRangeException.
			foreach (string s in controls)
			{
				string[] nameId = s.Split(':');
				// Sliders get their collider here, while buttons get theirs inside Button. Both
				// carry the text id on a translated "Label" child.
				if (nameId[0].StartsWith("slider_"))
				{
					UISlider slider = Sprite<UISlider>(nameId[0], go.transform);
					slider.gameObject.AddComponent<BoxCollider>();
					slider.spriteText = Label("Label", slider.transform, nameId[1]);
					sliders.Add(slider);
				}
				else
					buttons.Add(Button(nameId[0], go.transform, nameId[1]));
			}
			menu.m_ButtonArray = buttons.ToArray();
			menu.m_SliderArray = sliders.ToArray();
			// Starts empty rather than null. A caller that needs sprites, as the options panel
			// does, replaces it.
			menu.m_SpriteArray = new PackedSprite[0];
			return menu;
		}

		// An EZ GUI button with a collider and a translated label.
		static UIButton Button(string sName, Transform parent, string sTextId)
		{
			// Each button made here is 100×100 with a BoxCollider, unlike the popup buttons and
			// the bare Sprite<UIButton> buttons. Its label is a child named "Label".
			UIButton btn = Sprite<UIButton>(sName, parent);
			btn.gameObject.AddComponent<BoxCollider>();
			btn.SetSize(100f, 100f);
			btn.spriteText = Label("Label", btn.transform, sTextId);
			return btn;
		}

		// A text kept in the current language by a TranslationScript.
		static SpriteText Label(string sName, Transform parent, string sTextId)
		{
			SpriteText text = Text(sName, parent);
			// The text id is kept on the TranslationScript, not on the SpriteText.
			text.gameObject.AddComponent<TranslationScript>().TextID = sTextId;
			return text;
		}

		// The On/Off sprite of a toggle button.
		static PackedSprite Toggle(Transform button)
		{
			PackedSprite sprite = Sprite<PackedSprite>("Toggle", button);
			// Two animations: On at index 0 and Off at index 1.
			sprite.textureAnimations = new TextureAnim[] { new TextureAnim("On"), new TextureAnim("Off") };
			return sprite;
		}

		// The yes/no/ok popup: notice, Buy (yes), Cancel, Ok, a nine-part box and the blocker behind.
		static BuyPopup BuildBuyPopup(Transform parent)
		{
			GameObject go = Obj("BuyPopup", parent);
			BuyPopup popup = go.AddComponent<BuyPopup>();
			popup.m_Notice = Text("Notice", go.transform);
			popup.m_Box = Obj("Box", go.transform).AddComponent<GUI9Box>();
			popup.m_Box.m_fWidth = 400f;
			popup.m_Box.m_fHeight = 200f;
			// Nine sprites, Part0 to Part8, are placed under the 400×200 box.
			popup.m_Box.m_nineparts = new PackedSprite[9];
			for (int i = 0; i < 9; ++i)
				popup.m_Box.m_nineparts[i] = Sprite<PackedSprite>("Part" + i, popup.m_Box.transform);
			popup.m_Blocker = Sprite<UIButton>("ModalBlocker", go.transform);
			// m_textButton follows the button order below: 0 Ok, 1 Buy, 2 Cancel. The out
			// arguments write straight into those slots, so the array must exist before the calls.
			popup.m_textButton = new SpriteText[3];
			popup.m_Ok = PopupButton("OkButton", go.transform, "OkText", out popup.m_textButton[0]);
			// Only the Ok text gets a fixed string here; the Buy and Cancel texts are left as
			// built.
			popup.m_textButton[0].Text = "OK";
			popup.m_Buy = PopupButton("BuyButton", go.transform, "BuyText", out popup.m_textButton[1]);
			popup.m_Cancel = PopupButton("CancelButton", go.transform, "CancelText", out popup.m_textButton[2]);
			return popup;
		}

		/// <summary>
		/// Makes a 120×40 button whose 24-size text is also its spriteText. The text is handed back
		/// through out so the caller can store it. No collider is added here.
		/// </summary>
		static UIButton PopupButton(string sName, Transform parent, string sTextName, out SpriteText text)
		{
			UIButton btn = Sprite<UIButton>(sName, parent);
			btn.SetSize(120f, 40f);
			text = Text(sTextName, btn.transform);
			text.characterSize = 24f;
			btn.spriteText = text;
			return btn;
		}

		// The records panel: conflict and difficulty selectors, the rank/name/score columns (values made at Start, ten
		// rows 40 apart below the titles, so the titles sit high on the screen).
		static RecordsPopup BuildRecords(Transform parent)
		{
			GameObject go = Obj("RecordsPopup", parent);
			RecordsPopup records = go.AddComponent<RecordsPopup>();
			// Ten track entries and three difficulties.
			records.m_trackChoice = Choice("Track", go.transform, 10);
			records.m_difficultyChoice = Choice("Difficulty", go.transform, 3);
			records.m_titleTextArray = new SpriteText[] { Label("RankTitle", go.transform, "str_rec_rank"),
				Label("NameTitle", go.transform, "str_rec_name"), Label("ScoreTitle", go.transform, "str_rec_score") };
			records.m_LeaderBoardBtn = Button("LeaderBoard", go.transform, "str_rec_leaderboard");
			// Raised by 220 from the menu root.
			go.transform.localPosition = new Vector3(0f, 220f, 0f);
			return records;
		}

		static EntryChoice Choice(string sName, Transform parent, int nCount)
		{
			// A plain object made with new that holds the name text and two arrow buttons. All
			// three are siblings under the parent, named from sName, e.g. TrackName, TrackLeft and
			// TrackRight.
			EntryChoice choice = new EntryChoice();
			choice.m_text = Text(sName + "Name", parent);
			choice.nChoiceCount = nCount;
			choice.m_leftBtn = Sprite<UIButton>(sName + "Left", parent);
			choice.m_leftBtn.spriteText = Text("Label", choice.m_leftBtn.transform, "<");
			choice.m_rightBtn = Sprite<UIButton>(sName + "Right", parent);
			choice.m_rightBtn.spriteText = Text("Label", choice.m_rightBtn.transform, ">");
			return choice;
		}

		// The garage / language bar (161 high, above its origin): five slots at mid-height, the item buttons (each
		// with its selected and locked marks) kept under an inactive root until the bar shows them.
		static BottomBar BuildBottomBar(Transform parent, RootMenu rootMenu, BuyPopup popup)
		{
			GameObject go = Obj("BottomBar", parent);
			BottomBar bar = go.AddComponent<BottomBar>();
			bar.m_RootMenu = rootMenu;
			bar.m_BuyPopup = popup;
			BottomBarXSlide slide = Obj("BarSlide", go.transform).AddComponent<BottomBarXSlide>();
			bar.m_BarXSlide = slide;
			// The two placements sit 500 either side of the bar's origin.
			slide.m_LeftPlacement = Add<EZScreenPlacement>("LeftPlacement", go.transform);
			slide.m_LeftPlacement.transform.localPosition = new Vector3(-500f, 0f, 0f);
			slide.m_RightPlacement = Add<EZScreenPlacement>("RightPlacement", go.transform);
			slide.m_RightPlacement.transform.localPosition = new Vector3(500f, 0f, 0f);
			// One slot per BrakeLightsType value, placed 110 apart at height 80, so slot 3 sits at
			// x 330.
			slide.m_SlotArray = new Transform[(int)BrakeLightsType.Count];
			for (int i = 0; i < slide.m_SlotArray.Length; ++i)
			{
				slide.m_SlotArray[i] = Obj("Slot" + i, slide.transform).transform;
				slide.m_SlotArray[i].localPosition = new Vector3(110f * i, 80f, 0f);
			}
			slide.m_HiddenRoot = Obj("HiddenRoot", go.transform).transform;
			// Each chained assignment gives the bar and the slide the same array object, so both
			// see the same buttons.
			bar.m_ColorButtonArray = slide.m_ColorButtonArray = Items("BrakeLights", slide.m_HiddenRoot, (int)BrakeLightsType.Count, "str_rwd_brakeLights0");
			bar.m_StickerButtonArray = slide.m_StickerButtonArray = Items("Sticker", slide.m_HiddenRoot, 5, "str_rwd_paint0");
			bar.m_UpgradeButtonArray = slide.m_UpgradeButtonArray = Items("Upgrade", slide.m_HiddenRoot, 4, "str_rwd_upgrade0");
			// The names are shown as written, untranslated. Each button's name comes from casting
			// its index to LangID, so this order must match LangID's.
			string[] sLangs = { "English", "Français", "Italiano", "Deutsch", "Español" };
			bar.m_LangButtonArray = slide.m_LangButtonArray = new UIButton[sLangs.Length];
			for (int i = 0; i < sLangs.Length; ++i)
			{
				UIButton btn = Sprite<UIButton>("Lang_" + (LangID)i, slide.m_HiddenRoot);
				btn.SetSize(100f, 100f);
				btn.spriteText = Text("Label", btn.transform, sLangs[i]);
				Label("ItemSelected", btn.transform, "str_mnu_selected");
				bar.m_LangButtonArray[i] = btn;
			}
			// Deactivated only after every item is built under it, so all item buttons start
			// hidden.
			slide.m_HiddenRoot.gameObject.SetActive(false);
			return bar;
		}

		static UIButton[] Items(string sName, Transform parent, int nCount, string sTextId)
		{
			UIButton[] items = new UIButton[nCount];
			for (int i = 0; i < nCount; ++i)
			{
				// The text id gets the 1-based index appended: with "str_rwd_paint0", item 0 gets
				// "str_rwd_paint01" and item 4 gets "str_rwd_paint05".
				items[i] = Button(sName + i, parent, sTextId + (i + 1));
				Label("ItemSelected", items[i].transform, "str_mnu_selected");
				Label("ItemLocked", items[i].transform, "str_mnu_locked");
			}
			return items;
		}

		// Resources "GUI/PLayerNameTextField": title, message, the name field and its OK button.
		static Object BuildPlayerNamePopup()
		{
			// Built as a plain GameObject and returned as Object, the type this resource builder
			// hands back.
			GameObject go = Obj("PlayerNamePopup");
			PlayerNameTextField popup = go.AddComponent<PlayerNameTextField>();
			popup.m_titleText = Text("NameTitle", go.transform);
			popup.m_messageText = Text("NameMessage", go.transform);
			popup.m_textField = Sprite<UITextField>("NameField", go.transform);
			// The field's text is a child named NameText.
			popup.m_textField.spriteText = Text("NameText", popup.m_textField.transform);
			popup.m_okButton = Button("NameOk", go.transform, "str_menu_ok");
			return go;
		}

		// Resources "GUI/ControlsPopup": the controls help with its pulsing warning and back button.
		static Object BuildControlsPopup()
		{
			GameObject go = Obj("ControlsPopup");
			FF_ControlsPopup popup = go.AddComponent<FF_ControlsPopup>();
			// The warning is a translated label; the back button reuses the shared back text id.
			popup.m_warningText = Label("ControlsWarning", go.transform, "str_ctl_warning");
			popup.m_backButton = Button("ControlsBack", go.transform, "str_mnu_back");
			return go;
		}
	}
}
