/*
 * Holds the game-wide static build and debug flags that other code reads directly, and, as a
 * component, owns the loaded SaveData, through which player progress, options, career state, high
 * scores and achievement counters are read and changed. Awake reads the build settings, sets up
 * the language manager and registers cheat codes; the cheat callback flips the static flags or
 * engine settings. Start waits until some caller has run InitSaveData, then applies screen and
 * language setup. Most instance methods dereference m_GameSave, so InitSaveData must have run
 * before they are called. Changes reach storage through WriteSaveData or ForceWriteSaveData, which
 * share one coroutine that calls SaveLoad.Save, while sound goes through the AudioSource
 * components found next to the scene's AudioListener, which are looked up again after each level
 * load.
 */
using UnityEngine;
using System.Collections;
using System;

/// <summary>
/// Attached as a component so Awake and Start can add sibling components (LevelLoader, CheatCodes)
/// and run coroutines; most state that must outlive the instance is kept in static fields.
/// </summary>
[AddComponentMenu("Crazy Cars/Core/Game Context")]
public class GameContext : MonoBehaviour
{
    /// <summary>
    /// Empty until Awake fills it from lwVersion.GetVersion().
    /// </summary>
    public static string VERSION = string.Empty;

	public static string IPHONE_APPID			= "YOUR_APPSTORE_APP_ID";
	public static string IPAD_APPID				= "YOUR_APPSTORE_APP_ID";

	/// <summary>
	/// The Android freemium branch of Awake replaces INAPP_PRODUCTID with a build-settings value,
	/// and the FREEMID cheat appends a typed suffix to whatever value is current here.
	/// </summary>
	public static string FREEMIUM_APPID				= "YOUR_FREEMIUM_APPSTORE_APP_ID";
	public static string INAPP_PRODUCTID			= "FireForgetTFA_FULL";

	/// <summary>
	/// On Android freemium builds, Awake overwrites both Facebook values with entries read through
	/// lwBuildSettings, so the literals here only take effect elsewhere.
	/// </summary>
	public static string FACEBOOK_APPID				= "YOUR_FACEBOOK_APP_ID";
	public static string FACEBOOK_ICON_URL			= "http://cdn.example/facebook/FF_icon.png";

    /// <summary>
    /// The pair is replaced in Awake on Android freemium builds; the CHARTBOOST cheat bypasses
    /// these fields and passes its own pairs straight to ASE_ChartBoost.Init.
    /// </summary>
    public static string CHARTBOOST_APPID = "YOUR_CHARTBOOST_APP_ID";
    public static string CHARTBOOST_SIGNATURE = "YOUR_CHARTBOOST_APP_SIGNATURE";

    public static string FACEBOOK_NAME_URL			= "https://www.facebook.com/game.studio";

	/// <summary>
	/// Overwritten in Awake on Android freemium builds and then written to the log in full, unlike
	/// the signature and key, which are only logged as set or not set.
	/// </summary>
	public static string ADMOB_PUBLISHERID				= "YOUR_ADMOB_PUBLISHER_ID";

	/// <summary>
	/// Stays empty unless the Android freemium path in Awake fetches it with
	/// lwBuildSettings.GetGooglePlayKey().
	/// </summary>
	public static string GOOGLE_PLAY_KEY			= string.Empty;

	public static int FREEMIUM_TRACK_NEED_FACEBOOK			= 1;

	////////////////////////////////////////////
	// BUILD SETTINGS TO EDIT BEFORE EXPORTING
	////////////////////////////////////////////
	public static bool MASTER_VERSION = true;				// false enable cheat and settings

	/// <summary>
	/// The flags below are read by other code as plain statics; many of them are also toggled at
	/// run time by OnCheatCode, so their values here are only the starting state.
	/// </summary>
	public static bool TESTFLIGHT = false;

	public static bool ADMOB_DEBUG_MODE = false;

	/// <summary>
	/// When false, IsFreemiumActivated returns false no matter what is stored in PlayerPrefs.
	/// </summary>
	public static bool FREEMIUM_VERSION		= true;				// Activate Freemium Features

	public static bool TEST_FREEMIUM_GOOGLEPLAY = false;


	public static bool IPHONE_VERSION				= false;
	public static bool ANDROID_VERSION			= true;

	/// <summary>
	/// Computed once when the class is initialized, so later changes to IPHONE_VERSION or
	/// ANDROID_VERSION do not update it; only the IPHONE4 cheat sets it again.
	/// </summary>
	public static bool MOBILE_VERSION				= IPHONE_VERSION || ANDROID_VERSION;

	/// <summary>
	/// When true, EnsureNextFrameSave exits before touching the dirty flag or calling
	/// SaveLoad.Save, so no save request ever reaches storage.
	/// </summary>
	public static bool LIMITED_VERSION				= false; // Free + no Save
	public static bool JOURNALIST_VERSION 		= false;

	/// <summary>
	/// These platform flags, together with IPHONE_VERSION, MOBILE_VERSION and LOW_PLATFORM, are
	/// switched on or off as one group by the IPHONE4 cheat.
	/// </summary>
	public static bool IPHONE_PLATFORM 			= false;
	public static bool IPHONE4_PLATFORM 		= false;
	public static bool IPAD_PLATFORM 			= false;
	public static bool IPAD3_PLATFORM 			= false;

	public static bool LOW_PLATFORM			   	= false;

	public static bool USE_NO_JERKS				= true;
	public static bool USE_VERTICAL_SHOOT_OFFSET = false;
	public static bool USE_BIG_BOSS_SLIDER			= false;
	public static bool USE_NO_WALL_COLLIDERS 		= false;
	public static bool USE_LATE_DESTROY 			= false;
	public static bool USE_CEILING_COLLIDER 		= false;
	public static bool USE_CHARTBOOST_AFTER_SCORE 	= true;
	public static bool USE_CHARTBOOST_BEFORE_RUN 	= false;

	public static bool DEBUG_ANDROID_CRASH 		= false;
	public static bool DEBUG_GYROSCOPE 			= false;
	public static bool DEBUG_ANDROID_FREEMIUM 	= false;	// DEBUG FREEMIUM

    public static bool TEST_LANGS = false;
    public static bool TEST_INPUTS = false;

	/// <summary>
	/// Toggled by the nojerks cheat; USE_NO_JERKS above is a separate field and nothing in this
	/// class changes it.
	/// </summary>
	public static bool NO_JERKS					= true;
	/// <summary>
	/// Besides its own cheat, this flag is forced on by TIMESCALE5 and follows NO_DECORS on mobile
	/// and TUNING whenever those are toggled.
	/// </summary>
	public static bool INVULNERABLE 			= false;
	public static bool NO_RANGE_EXPLOSION 		= false;
	public static bool NO_DECORS 				= false;
	public static bool NO_PROPS 				= false;
	public static bool NO_POOLS 				= false;
	public static bool NO_HUD 					= false;
	public static bool NO_CAR	 				= false;
	public static bool NO_ENEMIES 				= false;
	public static bool NO_OBSTACLES 			= false;
	public static bool NO_BONUS 				= false;
	public static bool NO_SHOOTS 				= false;
	public static bool NO_FX 					= false;
	public static bool NO_ROAD 					= false;
	public static bool NO_MUSIC 				= false;
	public static bool NO_SFX 					= false;
	public static bool NO_SEGMENT 				= false;
	public static bool NO_CONFIG 				= false;
	public static bool NO_SKIDMARK 				= false;
	public static bool NO_PRELOAD 				= false;
	/// <summary>
	/// Toggling NO_ALL copies its new value into twelve other NO_ flags; NO_ENEMIES, NO_OBSTACLES,
	/// NO_BONUS, NO_SHOOTS, NO_FX, NO_PRELOAD and NO_RANGE_EXPLOSION keep their own values.
	/// </summary>
	public static bool NO_ALL 					= false;
	public static bool NOTHING 					= false;
    public static bool TUNING                   = false;
    public static bool LOW_MESHES               = false;
	public static bool SHOW_FPS					= false;
	public static bool DEBUG_NO_DAMAGES_FOR_ENEMIES = false;
	public static bool DEBUG_DONT_MOVE_CAR 		= false;



	public static float LANE_WIDTH				= 6.6f;

	////////////////////////////////////////////
	// Network settings
	////////////////////////////////////////////
	public static bool NET_USE_MULTIPLAYERS 	= true;
	public static bool NET_USE_MULTICLIENTS 	= false;
	public static bool NET_USE_LOCALCONNECT 	= false;
	public static bool NET_USE_DEBUG_LOG		= false;
	public static bool NET_USE_SINGLE_TEST		= false;

	/// <summary>
	/// Backing store for NetDebugLog; DestroyNetworkObject resets it to empty when the network
	/// object is torn down.
	/// </summary>
	private static string sNetDebugLog = string.Empty;
	public static string NetDebugLog
	{
		get
		{
			return sNetDebugLog;
		}
		set
		{
			// Assigning appends instead of replacing: setting "a" and then "b" leaves "a\nb\n", so
			// the getter returns the whole accumulated log.
			sNetDebugLog = sNetDebugLog + value + "\n";
		}
	}

	/// <summary>
	/// Stays -1 until the first TogglePause(false), after which it holds the Time.time of the
	/// latest unpause.
	/// </summary>
	public static float m_fQuitPauseTimer = -1.0f;

    //----------------------------------------------
	public static string ValToScore(int nValue)
	{
		// lwTools.ToStringSeparator fills sScore from nValue by reference; the localized points
		// word is then added after a single space.
		string sScore = string.Empty;
		lwTools.ToStringSeparator(ref sScore, nValue, true, string.Empty, 0);
		
		string sPts = lwLangManager.GetInstance().GetString("str_mnu_pts");
		return sScore+" "+sPts;
	}

	////////////////////////////////////////////
	// Concurrent Upgrades datas, indexed on cars to wear it.
	////////////////////////////////////////////
	public struct ConcurrentData
	{
		/// <summary>
		/// AreAllCarInfosReceived treats any negative nId as information for that car not yet
		/// received, so Reset putting it back to -1 marks the slot as waiting again.
		/// </summary>
		public int nId;				// -1 if not set
		public GameObject visualObj;
		public int nCarId;
		public int nBrakeLightsId;
		public int nStickerId;
	  	public string sName;
	   	public int nScore;
		public bool bIsBodyUpgraded;
		public bool bIsMotorUpgraded;
		public bool bAreRimsUpgraded;
		public bool bAreWingsUpgraded;
		/// <summary>
		/// AreAllOthersReady needs this flag set on each of the first nOtherCount entries.
		/// </summary>
		public bool bIsReady;

		/// <summary>
		/// Because others[i] names an array element, calling Reset through it changes the stored
		/// struct in place rather than a copy.
		/// </summary>
		public void Reset()
		{
			nId = -1;
			nCarId = -1;
			nBrakeLightsId = 0;
			nStickerId = 0;
			sName = string.Empty;
			nScore = 0;
			bIsBodyUpgraded = false;
			bIsMotorUpgraded = false;
			bAreRimsUpgraded = false;
			bAreWingsUpgraded = false;
			bIsReady = false;
			visualObj = null;
		}
	}
	/// <summary>
	/// ResetConcurrentData, AreAllCarInfosReceived and AreAllOthersReady look only at the first
	/// nOtherCount entries, while DestroyConcurrentData walks the full array length.
	/// </summary>
	public ConcurrentData[] others;
	public int nOtherCount;

	////////////////////////////////////////////
	// NETWORK SETTINGS
	////////////////////////////////////////////
	public NetRcpMsg netRcpMsg;
	/// <summary>
	/// The keyboard opened by OpenMobileKeyboard; while it is non-null the corner gesture in
	/// IsMobileKeyboardTriggered cannot fire, and UpdateMobileKeyboard clears it once input is
	/// done.
	/// </summary>
	private UnityEngine.TouchScreenKeyboard m_tsKeyboard;
	
	/// <summary>
	/// Zero means no two-corner hold is in progress; otherwise it holds the Time.time at which the
	/// current hold began.
	/// </summary>
	private float m_fTouchesDuration;
	//----------------------------------------------
	public bool m_bUnlockCheat;
	//----------------------------------------------
	// Network objects
	public int nNetPlayerId = -1;
	/// <summary>
	/// DestroyNetworkObject detaches, disconnects and destroys this object and clears the
	/// reference.
	/// </summary>
	public GameObject NetworkPrefabInstance;
	public bool m_bIsInDeconnection = false;
	//----------------------------------------------
	public bool bShowMph = false;
	//----------------------------------------------
	public const int AUDIOSRC_AMB = 0;
	/// <summary>
	/// Indices into m_bgmAudioSourceArray, the AudioSource components on the AudioListener's
	/// GameObject: slot 0 plays looping ambience, slot 1 plays sound effects.
	/// </summary>
	public const int AUDIOSRC_SFX = 1;
	public const int CAR_COUNT = 5;
	//----------------------------------------------
	public int[] carOptions;
	public float cashMoney;
	//----------------------------------------------
	public bool m_bIsFirstStartMenu = true;
	//----------------------------------------------
	// Game relative variables
	public RaceMode raceMode 		= RaceMode.FreeRun;
	public EndScoreData otherScoreData;
	
	/// <summary>
	/// Stays -1 until LoadCareerPosition fills it; RecordRaceRankTime uses it as an index into the
	/// free-run best-time and best-rank arrays.
	/// </summary>
	public int selectedRace 		= -1;
	public int selectedConflict 	= -1;
	public int cupIdx 				= -1;
	public int cupRaceIdx 			= -1;
	public int lapCount 			= 1;
	public bool m_bIsGamePausedByOther = false;
	//----------------------------------------------
	public bool m_bShowRatePopup;
	public bool m_bGetToCorrectRaceMenu = false;
	//----------------------------------------------
	public AudioListener audioListener { get; private set; }
	/// <summary>
	/// Filled by InitializeAudioListener after each level load and cleared in OnDestroy;
	/// GetAudioSource returns null while it is null.
	/// </summary>
	private AudioSource[] m_bgmAudioSourceArray;
	/// <summary>
	/// PlayAmbiance and SetMusicVolume multiply the saved music volume by this factor, so a saved
	/// 0.5 plays at 0.3.
	/// </summary>
	private float m_fMaxClampBgm = 0.6f;
	//----------------------------------------------
	private SaveData m_GameSave;
	//----------------------------------------------
	public int selectedCar { 
		// Reads straight from the save, so the save must be loaded before the first access.
		get { return m_GameSave.playerData.CurrentCar; } 
		set 
		{ 
			// Setting the same car again does nothing; a new value is always stored in memory but
			// queued for saving only when that car is unlocked.
			if (m_GameSave.playerData.CurrentCar != value)
			{
		  		m_GameSave.playerData.CurrentCar = value;
                // A locked car can still stay selected in memory; when any save is written,
                // EnsureNextFrameSave puts an unlocked car into the file for that write and then
                // restores this value.
                if (IsCarUnlocked(value))
                {
                    WriteSaveData();                 
                }
			}
		}
	}
	
	private bool m_bIsBossEscaped = false;
	/// <summary>
	/// UpdateStarWin awards a career result only when this flag is true and the race has ended.
	/// </summary>
	public bool isBossEscaped{set{m_bIsBossEscaped = value;}get{return m_bIsBossEscaped;}}
	//----------------------------------------------
	public DifficultyLevel m_difficulty;
	//----------------------------------------------
	public static bool isPaused { get; private set; }
	//----------------------------------------------
	LevelLoader m_levelLoader = null;
	//----------------------------------------------
	private lwLangManager m_langManager = null;
	//----------------------------------------------
	public CheatCodes m_cheatCodes = null;
	//----------------------------------------------
	public GameTuning m_gameTuning = null;
	//----------------------------------------------
    public int m_nChartBoostTest = 0;
    //----------------------------------------------
	private void Awake()
	{
		// Setup here does not depend on the save file: identifiers, build settings, language texts
		// and cheat code registration all happen before Start waits for InitSaveData.
		if(DEBUG_ANDROID_FREEMIUM)
			Debug.Log("Awake Of GameContext");

	   	// lwVersion.GetVersion supplies the version text that the version cheat and other screens
	   	// can read.
	   	VERSION = lwVersion.GetVersion();

		if(FREEMIUM_VERSION)
		{
			// On Android freemium builds the service identifiers come from lwBuildSettings by
			// variable name instead of the literals above.
			if(ANDROID_VERSION)
			{
				CHARTBOOST_APPID = lwBuildSettings.GetVariableValue("CHARTBOOST_APP_ID");
				CHARTBOOST_SIGNATURE = lwBuildSettings.GetVariableValue("CHARTBOOST_APP_SIGN");
                ADMOB_PUBLISHERID = lwBuildSettings.GetVariableValue("ADMOB_PUBLISHER_ID");
				FACEBOOK_APPID = lwBuildSettings.GetVariableValue("FACEBOOK_ID");
				FACEBOOK_ICON_URL = lwBuildSettings.GetVariableValue("FACEBOOK_URL");
				INAPP_PRODUCTID = lwBuildSettings.GetVariableValue("INAPP");
				GOOGLE_PLAY_KEY = lwBuildSettings.GetGooglePlayKey();
			}

            // Both platforms log the identifiers, but the signature and the store key are reduced
            // to "set" or "not set" so their values never reach the log.
            Debug.Log("CHARTBOOST_APPID " + CHARTBOOST_APPID);
            Debug.Log("CHARTBOOST_SIGNATURE " + (string.IsNullOrEmpty(CHARTBOOST_SIGNATURE) ? "not set" : "set"));
            Debug.Log("ADMOB_PUBLISHERID " + ADMOB_PUBLISHERID);
            Debug.Log("FACEBOOK_APPID " + FACEBOOK_APPID);
            Debug.Log("FACEBOOK_ICON_URL " + FACEBOOK_ICON_URL);
            Debug.Log("INAPP_PRODUCTID " + INAPP_PRODUCTID);
            Debug.Log("GOOGLE_PLAY_KEY " + (string.IsNullOrEmpty(GOOGLE_PLAY_KEY) ? "not set" : "set"));
		}

		// Application_LoadLevel checks for this component to decide whether to route scene changes
		// through the "Loading" scene.
		m_levelLoader = gameObject.AddComponent<LevelLoader>();

		// The settings file is read through lwTools.LoadEncryptedTextFile and its text is handed
		// to lwBuildSettings, which IsCheatEnabled and the other build lookups then read.
		string sofPropContent = lwTools.LoadEncryptedTextFile("Settings");
		// INIT BUILD ENVIRONMENT SETTINGS
		lwBuildSettings.LoadInitSettings(sofPropContent);
		
		m_langManager = lwLangManager.GetInstance();
		m_langManager.AddTextFile("Texts/Texts");
        // OnLanguageChange runs on every later language switch to keep bShowMph in step with the
        // chosen language.
        m_langManager.AddLanguageChangedDelegate(new lwLanguageChangedDelegate(OnLanguageChange));

		// Cheats are on in any non-master build, and in a master build only when the build
		// settings enable them.
		bool bIsCheatEnabled = (!MASTER_VERSION || lwBuildSettings.IsCheatEnabled());

		m_cheatCodes = gameObject.AddComponent<CheatCodes>();
		// CheatCodes reports a matched entry as an int that OnCheatCode casts to CheatCodeType.
		m_cheatCodes.AddCheatCodeCbk(new CheatCodes.CheatCodeDelegate(OnCheatCode));
        
        // These three codes are registered in every build; everything inside the following if is
        // added only when cheats are enabled.
        m_cheatCodes.m_sCodeList.Add( "heart" );
        m_cheatCodes.m_sCodeList.Add( "version" );
        m_cheatCodes.m_sCodeList.Add( "showfps" );

		if(bIsCheatEnabled)
		{
			m_cheatCodes.m_sCodeList.Add( "menubkg" );
			m_cheatCodes.m_sCodeList.Add( "menulight0" );
			m_cheatCodes.m_sCodeList.Add( "menulight1" );
			m_cheatCodes.m_sCodeList.Add( "menucar" );
			m_cheatCodes.m_sCodeList.Add( "menufog" );
			m_cheatCodes.m_sCodeList.Add( "unlockall" );
			m_cheatCodes.m_sCodeList.Add( "invulnerable" );
			m_cheatCodes.m_sCodeList.Add( "mapnext" );
	        m_cheatCodes.m_sCodeList.Add( "vsynch" );
			m_cheatCodes.m_sCodeList.Add( "fpsno" );
	        m_cheatCodes.m_sCodeList.Add( "fps10" );
	        m_cheatCodes.m_sCodeList.Add( "fps15" );
	        m_cheatCodes.m_sCodeList.Add( "fps20" );
	        m_cheatCodes.m_sCodeList.Add( "fps25" );
	        m_cheatCodes.m_sCodeList.Add( "fps30" );
	        m_cheatCodes.m_sCodeList.Add( "fps50" );
	        m_cheatCodes.m_sCodeList.Add( "fps60" );
			m_cheatCodes.m_sCodeList.Add( "fps100" );
	        m_cheatCodes.m_sCodeList.Add( "physic10" );
	        m_cheatCodes.m_sCodeList.Add( "physic15" );
	        m_cheatCodes.m_sCodeList.Add( "physic20" );
	        m_cheatCodes.m_sCodeList.Add( "physic25" );
	        m_cheatCodes.m_sCodeList.Add( "physic30" );
	        m_cheatCodes.m_sCodeList.Add( "physic50" );
	        m_cheatCodes.m_sCodeList.Add( "physic60" );
			m_cheatCodes.m_sCodeList.Add( "physic100" );
	        m_cheatCodes.m_sCodeList.Add( "iterate2" );
	        m_cheatCodes.m_sCodeList.Add( "iterate3" );
	        m_cheatCodes.m_sCodeList.Add( "iterate4" );
	        m_cheatCodes.m_sCodeList.Add( "iterate5" );
	        m_cheatCodes.m_sCodeList.Add( "iterate6" );
	        m_cheatCodes.m_sCodeList.Add( "iterate7" );
	        m_cheatCodes.m_sCodeList.Add( "iterate8" );
	        m_cheatCodes.m_sCodeList.Add( "iterate9" );
	        m_cheatCodes.m_sCodeList.Add( "timescale1" );
	        m_cheatCodes.m_sCodeList.Add( "timescale2" );
	        m_cheatCodes.m_sCodeList.Add( "timescale5" );
	        m_cheatCodes.m_sCodeList.Add( "timescale05" );								
            m_cheatCodes.m_sCodeList.Add( "blur" );
            m_cheatCodes.m_sCodeList.Add( "nojerks" );								
			m_cheatCodes.m_sCodeList.Add( "teleport" );								
			m_cheatCodes.m_sCodeList.Add( "telepboss" );								
			m_cheatCodes.m_sCodeList.Add( "damageboss" );								
			m_cheatCodes.m_sCodeList.Add( "killboss" );								
			m_cheatCodes.m_sCodeList.Add( "explode" );
			m_cheatCodes.m_sCodeList.Add( "winboss" );
			m_cheatCodes.m_sCodeList.Add( "winstar" );
			m_cheatCodes.m_sCodeList.Add( "gainpoints" );
			m_cheatCodes.m_sCodeList.Add( "gainmissiles" );
			m_cheatCodes.m_sCodeList.Add( "gainlife" );
			m_cheatCodes.m_sCodeList.Add( "gainshoot" );								
	        m_cheatCodes.m_sCodeList.Add( "memgc" );
	        m_cheatCodes.m_sCodeList.Add( "meminfo" );
			m_cheatCodes.m_sCodeList.Add( "norangeexplosion" );
			m_cheatCodes.m_sCodeList.Add( "nodecors" );
			m_cheatCodes.m_sCodeList.Add( "noprops" );
			m_cheatCodes.m_sCodeList.Add( "nopools" );
			m_cheatCodes.m_sCodeList.Add( "nohud" );
			m_cheatCodes.m_sCodeList.Add( "nocar" );
			m_cheatCodes.m_sCodeList.Add( "noenemies" );
			m_cheatCodes.m_sCodeList.Add( "noobstacles" );
			m_cheatCodes.m_sCodeList.Add( "nobonus" );
			m_cheatCodes.m_sCodeList.Add( "noshoots" );
			m_cheatCodes.m_sCodeList.Add( "nofx" );
			m_cheatCodes.m_sCodeList.Add( "noroad" );
			m_cheatCodes.m_sCodeList.Add( "nomusic" );
			m_cheatCodes.m_sCodeList.Add( "nosfx" );
			m_cheatCodes.m_sCodeList.Add( "nosegment" );
			m_cheatCodes.m_sCodeList.Add( "noconfig" );
			m_cheatCodes.m_sCodeList.Add( "noskidmark" );
			m_cheatCodes.m_sCodeList.Add( "nopreload" );
			m_cheatCodes.m_sCodeList.Add( "noall" );
			m_cheatCodes.m_sCodeList.Add( "nothing" );
			m_cheatCodes.m_sCodeList.Add( "testlangs" );
			m_cheatCodes.m_sCodeList.Add( "testscore" );
			m_cheatCodes.m_sCodeList.Add( "testboard" );
			m_cheatCodes.m_sCodeList.Add( "testinputs" );
			m_cheatCodes.m_sCodeList.Add( "tuning" );
			m_cheatCodes.m_sCodeList.Add( "lowmeshes" );
			m_cheatCodes.m_sCodeList.Add( "dontmove" );
			m_cheatCodes.m_sCodeList.Add( "iphone4" );
			m_cheatCodes.m_sCodeList.Add( "freemium" );
			m_cheatCodes.m_sCodeList.Add( "freemid" );
			m_cheatCodes.m_sCodeList.Add( "freemtestgp" );
			m_cheatCodes.m_sCodeList.Add( "freemconsume" );
			m_cheatCodes.m_sCodeList.Add( "freemtest" );
			m_cheatCodes.m_sCodeList.Add( "chartboost" );
		}

		if(DEBUG_ANDROID_FREEMIUM)
			Debug.Log("End Awake Of GameContext");
	}
	//----------------------------------------------
	IEnumerator Start()
	{
		// Start is a coroutine so it can wait across frames for two things that finish elsewhere:
		// the save data and the language manager.
		if(DEBUG_ANDROID_FREEMIUM)
			Debug.Log("Start Of GameContext");

		// Nothing in this class calls InitSaveData on its own, so Start stays here until another
		// component does.
		while(!IsSaveDataLoaded())
			yield return new WaitForEndOfFrame();

		if (MOBILE_VERSION)
		{
			// Keeps mobile screens from dimming or sleeping while the game runs.
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
		}

		if(ANDROID_VERSION)
			Screen.orientation = ScreenOrientation.LandscapeLeft; // ORIENTATION

		// Polled once per frame because the language manager reports readiness only through
		// IsInitialized.
		while(!m_langManager.IsInitialized)
        {
			yield return null;
        }

		// Called once directly so bShowMph is correct even if no language change event fired
		// before this point.
		OnLanguageChange();
		
		if(DEBUG_ANDROID_FREEMIUM)
			Debug.Log("End Start Of GameContext");
	}

	//----------------------------------------------
	private void OnDestroy()
	{
		// isPaused and Time.timeScale are global, so the pause is cleared here to keep a paused
		// state from outliving this object.
		TogglePause(false);

		audioListener = null;
		m_bgmAudioSourceArray = null;

		m_langManager = null;
	}
	//----------------------------------------------
	private void OnLevelWasLoaded(int level)
    {
		// The screen is cleared to black, and the listener and its sources are looked up again
		// because the previous scene's AudioListener is gone.
		GL.Clear(true, true, Color.black);

		InitializeAudioListener();

		// Any open AdMob banner is closed on each scene change when freemium is active.
		if(IsFreemiumActivated())
			Freemium.CloseAdMob();
    }
	//----------------------------------------------
	public void PatchForAllButtonsInputMethod(POINTER_INFO.INPUT_EVENT inputEvent)
	{
		// Only UIButton objects present in the scene at call time are changed; buttons created
		// later keep their own whenToInvoke.
		UIButton[] arrayBtn = (UIButton[])GameObject.FindObjectsOfType(typeof(UIButton));
		foreach(UIButton btn in arrayBtn)
		{
			btn.whenToInvoke = inputEvent;
		}
	}
	//----------------------------------------------
	//	Triggered by Cheat code
	//----------------------------------------------
	private void OnCheatCode( int nCode )
	{
		// The HUD is unpaused before any cheat is applied, so cheats entered from the pause screen
		// take effect in running play.
		GameState gst = GameSingleton.Instance.gameState;
		
		if(gst != null && gst.hud != null)
		{
			gst.hud.UnPause();
        }

		// Codes without a case here are ignored.
		switch( (CheatCodeType)nCode )
		{
		case CheatCodeType.INVULNERABLE :
            INVULNERABLE = !INVULNERABLE;
            Debug.Log("GameContext.INVULNERABLE " + INVULNERABLE);
			break;
        case CheatCodeType.VSYNCH :
            // Switches vSyncCount between 0 and 1: 1 - 0 gives 1 and 1 - 1 gives 0.
            QualitySettings.vSyncCount = 1 - QualitySettings.vSyncCount;
			break;
		case CheatCodeType.SHOW_FPS :
			SHOW_FPS = !SHOW_FPS;
			Debug.Log("GameContext.SHOW_FPS " + SHOW_FPS);
			break;
        case CheatCodeType.FPS_NO :
				// A target of -1 hands the frame rate back to the platform default.
				Application.targetFrameRate = -1;
				Debug.Log( "targetFrameRate = -1" );
			break;
        case CheatCodeType.FPS10 :
				Application.targetFrameRate = 10;
				Debug.Log( "targetFrameRate = 10" );
			break;
        case CheatCodeType.FPS15 :
				Application.targetFrameRate = 15;
				Debug.Log( "targetFrameRate = 15" );
			break;
        case CheatCodeType.FPS20 :
				Application.targetFrameRate = 20;
				Debug.Log( "targetFrameRate = 20" );
			break;
        case CheatCodeType.FPS25 :
				Application.targetFrameRate = 25;
				Debug.Log( "targetFrameRate = 25" );
			break;
        case CheatCodeType.FPS30 :
				Application.targetFrameRate = 30;
				Debug.Log( "targetFrameRate = 30" );
			break;
        case CheatCodeType.FPS50 :
				Application.targetFrameRate = 50;
				Debug.Log( "targetFrameRate = 50" );
			break;
        case CheatCodeType.FPS60 :
				Application.targetFrameRate = 60;
				Debug.Log( "targetFrameRate = 60" );
			break;
        case CheatCodeType.FPS100 :
				Application.targetFrameRate = 100;
				Debug.Log( "targetFrameRate = 100" );
			break;
        case CheatCodeType.PHYSIC10 :
            // The float literal keeps the division in floating point; 1/10 in integers would set a
            // step of 0.
            Time.fixedDeltaTime = 1/10.0f;
            Debug.Log("fixedDeltaTime = 1/10");
            break;
        case CheatCodeType.PHYSIC15 :
            Time.fixedDeltaTime = 1/15.0f;
            Debug.Log("fixedDeltaTime = 1/15");
            break;
        case CheatCodeType.PHYSIC20 :
            Time.fixedDeltaTime = 1/20.0f;
            Debug.Log("fixedDeltaTime = 1/20");
            break;
        case CheatCodeType.PHYSIC25 :
            Time.fixedDeltaTime = 1/25.0f;
            Debug.Log("fixedDeltaTime = 1/25");
            break;
        case CheatCodeType.PHYSIC30 :
            Time.fixedDeltaTime = 1/30.0f;
            Debug.Log("fixedDeltaTime = 1/30");
            break;
        case CheatCodeType.PHYSIC50 :
            Time.fixedDeltaTime = 1/50.0f;
            Debug.Log("fixedDeltaTime = 1/50");
            break;
        case CheatCodeType.PHYSIC60 :
            Time.fixedDeltaTime = 1/60.0f;
            Debug.Log("fixedDeltaTime = 1/60");
            break;
        case CheatCodeType.PHYSIC100 :
            Time.fixedDeltaTime = 1/100.0f;
            Debug.Log("fixedDeltaTime = 1/100");
            break;
        case CheatCodeType.ITERATE2 :
            // Physics.solverIterationCount is a global engine setting and stays as set until
            // another iterate cheat changes it.
            Physics.solverIterationCount = 2;
            Debug.Log("solverIterationCount = 2");
            break;
        case CheatCodeType.ITERATE3 :
            Physics.solverIterationCount = 3;
            Debug.Log("solverIterationCount = 3");
            break;
        case CheatCodeType.ITERATE4 :
            Physics.solverIterationCount = 4;
            Debug.Log("solverIterationCount = 4");
            break;
        case CheatCodeType.ITERATE5 :
            Physics.solverIterationCount = 5;
            Debug.Log("solverIterationCount = 5");
            break;
        case CheatCodeType.ITERATE6 :
            Physics.solverIterationCount = 6;
            Debug.Log("solverIterationCount = 6");
            break;
        case CheatCodeType.ITERATE7 :
            Physics.solverIterationCount = 7;
            Debug.Log("solverIterationCount = 7");
            break;
        case CheatCodeType.ITERATE8 :
            Physics.solverIterationCount = 8;
            Debug.Log("solverIterationCount = 8");
            break;
        case CheatCodeType.ITERATE9 :
            Physics.solverIterationCount = 9;
            Debug.Log("solverIterationCount = 9");
            break;
        case CheatCodeType.TIMESCALE1 :
            Time.timeScale = 1;
            break;
        case CheatCodeType.TIMESCALE2 :
            Time.timeScale = 2;
            break;
        case CheatCodeType.TIMESCALE5 :
            // Alongside the fivefold speed this also turns invulnerability on, and returning to
            // another time scale does not turn it off.
            Time.timeScale = 5;
			INVULNERABLE = true;
            break;
        case CheatCodeType.TIMESCALE05 :
            Time.timeScale = 0.5f;
            break;
        case CheatCodeType.BLUR :
	   		// The motion-blur toggle needs a running game state with a camera and a MotionBlur
	   		// component on that camera; otherwise the cheat does nothing.
	   		Camera cam = (gst != null) ? gst.GetCZCamera() : null;
			if(cam != null)
			{
	 		MotionBlur motion = cam.GetComponent<MotionBlur > ();
            if (motion != null )
            {
				motion.enabled = ! motion.enabled;
            }
			}
			break;
		case CheatCodeType.NO_JERKS :
			NO_JERKS = !NO_JERKS;
            Debug.Log("GameContext.NO_JERKS " + NO_JERKS);
			break;
        case CheatCodeType.GARBAGE_COLLECTOR :
			// Resource release is delegated to GameSingleton.ReleaseLoadedResources.
			GameSingleton.Instance.ReleaseLoadedResources();
            Debug.Log("Garbage Collected !");
            break;
        case CheatCodeType.MEMORY_INFO :
            Debug.Log("RAM : " + SystemInfo.systemMemorySize + " VRAM : " + SystemInfo.graphicsMemorySize);
            break;
		case CheatCodeType.NO_RANGE_EXPLOSION :
			NO_RANGE_EXPLOSION = !NO_RANGE_EXPLOSION;
            Debug.Log("GameContext.NO_RANGE_EXPLOSION " + NO_RANGE_EXPLOSION);
			break;
        case CheatCodeType.NO_DECORS :
				NO_DECORS = !NO_DECORS;

				Debug.Log("GameContext.NO_DECORS " + NO_DECORS);

				// On mobile builds invulnerability is tied to the decor flag, so turning decors
				// off also makes the car invulnerable and turning them back on removes it.
				if(MOBILE_VERSION)
					INVULNERABLE = NO_DECORS;
				break;
        case CheatCodeType.NO_PROPS :
				NO_PROPS = !NO_PROPS;

	            Debug.Log("GameContext.NO_PROPS " + NO_PROPS);
				break;
        case CheatCodeType.NO_POOLS :
				NO_POOLS = !NO_POOLS;
	            Debug.Log("GameContext.NO_POOLS " + NO_POOLS);
				break;
        case CheatCodeType.NO_HUD :
				NO_HUD = !NO_HUD;
				Debug.Log("GameContext.NO_HUD " + NO_HUD);
				break;
        case CheatCodeType.NO_CAR :
				NO_CAR = !NO_CAR;
				Debug.Log("GameContext.NO_CAR " + NO_CAR);
				break;
			case CheatCodeType.NO_ENEMIES :
				NO_ENEMIES = !NO_ENEMIES;
				Debug.Log("GameContext.NO_ENEMIES " + NO_ENEMIES);
				break;
			case CheatCodeType.NO_OBSTACLES :
				NO_OBSTACLES = !NO_OBSTACLES;
				Debug.Log("GameContext.NO_OBSTACLES " + NO_OBSTACLES);
				break;
			case CheatCodeType.NO_BONUS :
				NO_BONUS = !NO_BONUS;
				Debug.Log("GameContext.NO_BONUS " + NO_BONUS);
				break;
			case CheatCodeType.NO_SHOOTS :
				NO_SHOOTS = !NO_SHOOTS;
				Debug.Log("GameContext.NO_SHOOTS " + NO_SHOOTS);
				break;
			case CheatCodeType.NO_FX :
				NO_FX = !NO_FX;
				Debug.Log("GameContext.NO_FX " + NO_FX);
				break;
			case CheatCodeType.NO_ROAD :
				NO_ROAD = !NO_ROAD;
				Debug.Log("GameContext.NO_ROAD " + NO_ROAD);
				break;
			case CheatCodeType.NO_MUSIC :
				NO_MUSIC = !NO_MUSIC;
				Debug.Log("GameContext.NO_MUSIC " + NO_MUSIC);
				break;
			case CheatCodeType.NO_SFX :
				NO_SFX = !NO_SFX;
				Debug.Log("GameContext.NO_SFX " + NO_SFX);
				break;
			case CheatCodeType.NO_CONFIG :
				NO_CONFIG = !NO_CONFIG;
				Debug.Log("GameContext.NO_CONFIG " + NO_CONFIG);
				break;
			case CheatCodeType.NO_SEGMENT :
				NO_SEGMENT = !NO_SEGMENT;
				Debug.Log("GameContext.NO_SEGMENT " + NO_SEGMENT);
				break;
			case CheatCodeType.NO_SKIDMARK :
				NO_SKIDMARK = !NO_SKIDMARK;
				Debug.Log("GameContext.NO_SKIDMARK " + NO_SKIDMARK);
				break;
			case CheatCodeType.NO_PRELOAD :
				NO_PRELOAD = !NO_PRELOAD;
				Debug.Log("GameContext.NO_PRELOAD " + NO_PRELOAD);
				break;
			case CheatCodeType.NO_ALL :
				NO_ALL = !NO_ALL;
				// Each grouped flag copies NO_ALL rather than being flipped, so flags toggled one
				// by one earlier are overwritten.
				NO_PROPS = NO_ALL;
				NO_DECORS = NO_ALL;
				NO_POOLS = NO_ALL;
				NO_HUD = NO_ALL;				
				NO_MUSIC = NO_ALL;
				NO_SFX = NO_ALL;
				NO_ROAD = NO_ALL;
				NO_CAR = NO_ALL;	 				
				NO_CONFIG = NO_ALL;
				NO_SEGMENT = NO_ALL;
				NO_SKIDMARK = NO_ALL;
				Debug.Log("GameContext.NO_ALL " + NO_ALL);
				break;
			case CheatCodeType.NOTHING :
				NOTHING = !NOTHING;
				Debug.Log("GameContext.NOTHING " + NOTHING);
				break;
			case CheatCodeType.TEST_LANGS :
				TEST_LANGS = !TEST_LANGS;
				Debug.Log("GameContext.TEST_LANGS " + TEST_LANGS);
				// The coroutine is started by name so StopCoroutine with the same string can stop
				// it; a coroutine started from an IEnumerator could not be stopped that way.
				if(TEST_LANGS)
                {
					StartCoroutine("StartTestLangs");
                }
                else
                {
					StopCoroutine("StartTestLangs");
                }
				break;
			case CheatCodeType.TEST_SCORE :
                // The reported score is a pseudo value from the clock: at Time.time 12.3456,
                // 123456 % 100 gives 56.
                lwLeaderBoard.ReportScore( (long)((Time.time * 10000)%100), GameSingleton.GetLeaderBoardPrefix() + "FireForget.01" );
                lwLeaderBoard.ShowLeaderBoard( GameSingleton.GetLeaderBoardPrefix() + "FireForget.01" );
				break;
			case CheatCodeType.TEST_SHOWLEADERBOARD :
                lwLeaderBoard.ReportScore( (long)((Time.time * 10000)%100), GameSingleton.GetLeaderBoardPrefix() + "FireForget.02" );
                lwLeaderBoard.ShowLeaderBoard( GameSingleton.GetLeaderBoardPrefix() + "FireForget.02" );
				break;
			case CheatCodeType.TEST_INPUTS :
				TEST_INPUTS = !TEST_INPUTS;
				Debug.Log("GameContext.TEST_INPUTS " + TEST_INPUTS);
				break;
			case CheatCodeType.TUNING :
				TUNING = !TUNING;
				INVULNERABLE = TUNING;
				Debug.Log("GameContext.TUNING " + TUNING);
				break;
			case CheatCodeType.LOW_MESHES :
				LOW_MESHES = !LOW_MESHES;
				Debug.Log("GameContext.LOW_MESHES " + LOW_MESHES);
				break;
			case CheatCodeType.DONT_MOVE :
				DEBUG_DONT_MOVE_CAR = !DEBUG_DONT_MOVE_CAR;
				Debug.Log("GameContext.DEBUG_DONT_MOVE_CAR " + DEBUG_DONT_MOVE_CAR);
				break;
			case CheatCodeType.IPHONE4 :
				// The group is flipped by the current IPHONE4_PLATFORM value, so repeating the
				// cheat switches between simulated low-end iPhone flags and all of them cleared.
				if(IPHONE4_PLATFORM)
				{
					IPHONE_VERSION = false;
					IPHONE_PLATFORM = false;
					IPHONE4_PLATFORM = false;
					MOBILE_VERSION = false;
					LOW_PLATFORM = false;
				}
				else
				{
					IPHONE_VERSION = true;
					IPHONE_PLATFORM = true;
					IPHONE4_PLATFORM = true;
					MOBILE_VERSION = true;
					LOW_PLATFORM = true;
				}
				Debug.Log("CheatCodeType.IPHONE4 " + IPHONE4_PLATFORM);

				break;
			case CheatCodeType.FREEMIUM :

				// The new state is written to PlayerPrefs through SetFreemiumActivation and then
				// read back, so the shared-on-Facebook flag is set to its opposite.
				SetFreemiumActivation(!IsFreemiumActivated());

				bool bFreemiumActivation = IsFreemiumActivated();
				Freemium.SetSharedOnFacebook(!bFreemiumActivation);

				Debug.Log("GameContext.IsFreemiumActivated() " + bFreemiumActivation);
				break;
			case CheatCodeType.FREEMID :
				StartCoroutine(ChangeProductId());
				break;
			case CheatCodeType.FREEMTESTGP :
				TEST_FREEMIUM_GOOGLEPLAY = !TEST_FREEMIUM_GOOGLEPLAY;
				Debug.Log("CC FREEMTESTGP " + TEST_FREEMIUM_GOOGLEPLAY);
				break;
			case CheatCodeType.FREEMCONSUME :
				Freemium.GetInstance().ConsumeProduct();
				Debug.Log("CC FREEMCONSUME !");
				break;
			case CheatCodeType.FREEMTEST :
				Debug.Log("CC FREEMTEST !");
				Application_LoadLevel("TestFreemium");
				break;
			case CheatCodeType.CHARTBOOST :
				Debug.Log("CC CHARTBOOST ! m_nChartBoostTest " + m_nChartBoostTest);
				// Each use starts ChartBoost with the next of three fixed test pairs, taking the
				// counter through 0, 1, 2 and back to 0.
				switch(m_nChartBoostTest)
				{
					case 0 :
                        ASE_ChartBoost.Init("YOUR_CHARTBOOST_TEST_APP_ID_1", "YOUR_CHARTBOOST_TEST_APP_SIGNATURE_1");
						break;
					case 1 :
                        ASE_ChartBoost.Init("YOUR_CHARTBOOST_TEST_APP_ID_2",
                        "YOUR_CHARTBOOST_TEST_APP_SIGNATURE_2");
						break;
					case 2 :
						ASE_ChartBoost.Init("YOUR_CHARTBOOST_TEST_APP_ID_3","YOUR_CHARTBOOST_TEST_APP_SIGNATURE_3");
						break;
				}
				m_nChartBoostTest ++;
				if(m_nChartBoostTest >= 3)
					m_nChartBoostTest = 0;
				break;
		}
	}

	//**************************************************************************
	//**************************************************************************
	// CHANGE PRODUCT ID
	IEnumerator ChangeProductId()
	{
		// Waits three seconds before opening the keyboard, then waits frame by frame until input
		// is done.
		yield return new WaitForSeconds(3);
		TouchScreenKeyboard tsKeyboard = TouchScreenKeyboard.Open("", TouchScreenKeyboardType.Default, false, false, false);
		
		while(tsKeyboard != null && !tsKeyboard.done)
			yield return null;
		
		if(tsKeyboard != null)
		{
			// The typed text is appended to the current base id, so typing "5" sets the product id
			// to INAPP_PRODUCTID followed by "5".
			Freemium.GetInstance().SetProductId(GameContext.INAPP_PRODUCTID+tsKeyboard.text);
		}
		else
		{
			// Without a keyboard object the suffix "10" is used instead.
			Debug.Log("tsKeyboard is null ! Use " + GameContext.INAPP_PRODUCTID + "10");
			Freemium.GetInstance().SetProductId(GameContext.INAPP_PRODUCTID + "10");
		}
	}
	//----------------------------------------------
	private void OnLanguageChange()
	{
		// Speeds show in mph only when the current language name is exactly "EN".
		bShowMph = m_langManager.GetCurrentLanguageName() == "EN";
    }
	//----------------------------------------------
	public void LoadCareerPosition(bool bForceLoad)
	{
		// A race already chosen is kept unless bForceLoad is set; otherwise difficulty and
		// conflict come from the career save.
		if(bForceLoad || selectedRace == -1)
		{
			m_difficulty = (DifficultyLevel)m_GameSave.careerData.CareerNumCurrentdifficulty;
			selectedConflict = m_GameSave.careerData.CareerNumCurrentconflict;
			// The race index is looked up from the conflict through the config's
			// conflictToTrackArray.
			selectedRace = GameSingleton.Instance.config.conflictToTrackArray[selectedConflict];
        }
	}
	//----------------------------------------------
	IEnumerator StartTestLangs()
    {
         // Runs until stopped from OnCheatCode; it ends at once if there is no language manager.
         if (m_langManager != null)
         {
             int nInput = 0;
					int nLangCount = m_langManager.GetLanguageCount();
					while( true )
					{
	             		nInput = 0;
	                    if (Input.GetKeyDown(KeyCode.KeypadPlus))
	                    {
	                        nInput = 1;
	                    }

	                    if (Input.GetKeyDown(KeyCode.KeypadMinus))
	                    {
	                        nInput = -1;
	                    }
	                    
	                    if (nInput != 0)
	                    {
	                        // Adding nLangCount before the modulo keeps the index from going
	                        // negative: with 3 languages at index 0, minus gives (0 - 1 + 3) % 3 =
	                        // 2.
	                        int nNewId = ((m_langManager.GetCurrentLanguageIdx() + nInput + nLangCount) % nLangCount); 
	                        m_langManager.ChangeCurrentLanguage(nNewId);
	                    }
					yield return null;
					}
        }
    }
	//----------------------------------------------
	private void InitializeAudioListener()
	{
		// The saved volumes are needed here, so nothing is set up before the save is loaded.
		if(m_GameSave != null)
		{
			// Takes whatever AudioListener FindObjectOfType returns; its GameObject must carry the
			// ambience and effects AudioSources in that order.
			audioListener = (AudioListener)GameObject.FindObjectOfType(typeof(AudioListener));

			if(audioListener)
			{
				m_bgmAudioSourceArray = audioListener.GetComponents<AudioSource>();

				AudioSource audioSrc = GetAudioSource(GameContext.AUDIOSRC_AMB);
				if(audioSrc != null)
                {
					// Here the saved music volume is applied without the m_fMaxClampBgm factor
					// that PlayAmbiance and SetMusicVolume use.
					audioSrc.volume = m_GameSave.optionData.fBgmVolume;
                }
				// Restores the effects volume to AudioListener.volume without queueing a save.
				SetSfxVolume(m_GameSave.optionData.fSfxVolume, false);
			}
		}
	}
	//----------------------------------------------
    public void TogglePause( bool bPause )
	{
		// Pausing sets Time.timeScale to 0 and unpausing sets it to 1, so any cheat time scale is
		// lost on the next pause toggle.
		isPaused = bPause;
        ScaleTime( bPause ? 0 : 1 );
				
		if(!MOBILE_VERSION || Application.isEditor)
		{
	        if ( !MASTER_VERSION || lwBuildSettings.IsCheatEnabled() )
	        {
	            // On desktop or in the editor, cheat input is enabled only while paused, and only
	            // if the "Flying" button is held at the moment of pausing.
	            m_cheatCodes.m_bIsEnabled = bPause ? Input.GetButton("Flying") : false;
	        }
		}

		if(!bPause)
        {
			m_fQuitPauseTimer = Time.time;
        }
    }
	//----------------------------------------------
    public void ScaleTime( float timescale )
    {
        Time.timeScale = timescale;
    }
    //----------------------------------------------
	public void ResetConcurrentData()
	{
		// Resets only the first nOtherCount slots, keeping the array itself.
		if(others != null)
		{
			for( int i=0; i<nOtherCount; ++i)
			{
				others[i].Reset();
			}
		}
	}
	//----------------------------------------------
	public bool AreAllCarInfosReceived()
	{
		// Returns false when the array is missing and true when it exists with nOtherCount of 0.
		if(others != null)
		{
			for( int i=0; i<nOtherCount; ++i)
			{
				if(others[i].nId < 0)
				{
					return false;
				}
			}
			return true;
		}
		return false;
	}
	//----------------------------------------------
	public bool AreAllOthersReady()
	{
		// Same rules as AreAllCarInfosReceived but tests bIsReady.
		if(others != null)
		{
			for( int i=0; i<nOtherCount; ++i)
			{
				if(!others[i].bIsReady)
				{
					return false;
				}
			}
			return true;
		}
		return false;
	}
	//----------------------------------------------
	public void DestroyConcurrentData()
	{
		// Visual references are cleared across the whole array before it is dropped and the count
		// reset to 0.
		if(others != null)
		{
			int nLength = others.Length;
			for( int i=0; i < nLength; ++i)
     	  	{
				others[i].visualObj = null;
			}
		}

		others = null;
		nOtherCount = 0;
	}
	//----------------------------------------------
	public void DestroyNetworkObject()
	{
		GameObject networkObj = NetworkPrefabInstance;
		if(networkObj != null)
		{
			// The network object is detached from its parent first so it is not tied to the
			// parent's lifetime while its destruction is pending.
			networkObj.transform.parent = null;
			NetworkPrefabInstance = null;
			netRcpMsg = null;

			UDPConnection co = networkObj.GetComponent<UDPConnection>();
			// Assumes the network object carries a UDPConnection, which is disconnected before the
			// object is destroyed.
			co.Disconnect();

			Destroy(networkObj);
			
			sNetDebugLog = string.Empty;
		}
	}
	//----------------------------------------------
	public void ToggleFlightUpDownInversed()
	{
		// Flips the saved inversion and queues a save.
		m_GameSave.optionData.bFlightUpDownInversed = !IsFlightUpDownInversed();
		WriteSaveData();
	}
	//----------------------------------------------
	public float GetFlightCoeff()
	{
		// Mobile builds always return 1, so the inversion option only affects other platforms,
		// where inverted gives -1.
		float fCoeff = 1.0f;
		if(!MOBILE_VERSION)
		{
			fCoeff = IsFlightUpDownInversed() ? -1.0f : 1.0f;
		}
		return fCoeff;
	}
	//----------------------------------------------
	public bool IsFlightUpDownInversed()
	{
		return m_GameSave.optionData.bFlightUpDownInversed;
	}
	//----------------------------------------------
	public void ToggleStraightHorizon()
	{
		m_GameSave.optionData.bStraightHorizon = !IsStraightHorizon();
		WriteSaveData();
	}
	//----------------------------------------------
	public bool IsStraightHorizon()
	{
		return m_GameSave.optionData.bStraightHorizon;
	}
	//**************************************************************************
	//**************************************************************************
	//	MUSIC
	//----------------------------------------------
	//	Return the AudioSource at the given index
	//----------------------------------------------
	public AudioSource GetAudioSource(int nNumAudioSource)
	{
		// Returns null when the sources have not been found or the index is at or past the number
		// of sources.
		if(m_bgmAudioSourceArray != null && m_bgmAudioSourceArray.Length > nNumAudioSource)
			return m_bgmAudioSourceArray[nNumAudioSource];

		return null;
	}
	//----------------------------------------------
	//	Play new Ambiance; loop set on True
	public void PlayAmbiance( AudioClip clip )
	{
		// Passing a null clip does nothing and leaves current music playing.
		if(clip == null)
			return;

		// The listener is looked up on demand here in case no level load has done it yet.
		if(!audioListener)
		{
			InitializeAudioListener();
		}

		if(!audioListener)
		{
			Debug.LogError("AudioListener not found !!!");
			return;
		}

		AudioSource audioSrc = GetAudioSource(AUDIOSRC_AMB);
		if(audioSrc != null)
        {
			// The same clip that is already playing is left running, so repeated calls do not
			// restart the track.
			if(audioSrc.clip != clip ||
                !audioSrc.isPlaying )
			{
	            // Effects volume is held in AudioListener.volume, so the ambience source ignores
	            // it and uses only its own volume.
	            audioSrc.ignoreListenerVolume = true;
				audioSrc.Stop();
				
				audioSrc.clip = clip;
				audioSrc.loop = true;

				audioSrc.volume = m_GameSave.optionData.fBgmVolume;
				// For example, a saved music volume of 0.8 plays at 0.8 × 0.6 = 0.48.
				audioSrc.volume *= m_fMaxClampBgm;

				audioSrc.Play();
			}
        }
		else
			Debug.LogError("audioSrc not set !!!");
	}
	//----------------------------------------------
	//	Stop Music if any
	public void StopAmbiance()
	{
		AudioSource audioSrc = GetAudioSource(AUDIOSRC_AMB);
		if(audioSrc)
		{
			// The volume is also set to 0, and PlayAmbiance sets it again from the save when it
			// starts a clip.
			audioSrc.Stop();
			audioSrc.volume = 0.0f;
		}
		else
			Debug.Log("audioSrc not set !!!");
	}
	//----------------------------------------------
	//	Set new volume to the Music played
	public void SetMusicVolume( float fVolume )
    {
		// The single-argument form saves the new volume.
		SetMusicVolume(fVolume, true);
    }
	public void SetMusicVolume( float fVolume, bool bSave )
    {
		AudioSource audioSrc = GetAudioSource(AUDIOSRC_AMB);
		if(audioSrc != null)
        {
			// The clamped value is what gets saved; only the source volume is scaled by
			// m_fMaxClampBgm.
			float fClampVol = Mathf.Clamp01(fVolume);
			audioSrc.volume = fClampVol * m_fMaxClampBgm;

			// A save is queued only when the clamped value differs from the stored one; without
			// any ambience source nothing is stored either.
			if( bSave && m_GameSave.optionData.fBgmVolume != fClampVol)
			{
				m_GameSave.optionData.fBgmVolume = fClampVol;
				WriteSaveData();
			}
        }
        else
			Debug.Log("audioSrc not set !!!");
    }
	//----------------------------------------------
	//  SoundBox.acSFX[]
	public void PlaySFX( SFX sfx )
    {
		GameObject soundBoxObj = AssetHolder.get().GetSoundBox();
		if(soundBoxObj != null)
		{
			// The SFX value is used as an index into SoundBox.acSFX, so enum order must match the
			// order of that array.
			PlaySFX(soundBoxObj.GetComponent<SoundBox>().acSFX[(int)sfx]);
		}
    }
	//----------------------------------------------
	public void PlaySFX(AudioClip clip)
    {
		if(clip != null)
		{
			AudioSource audioSrc = GetAudioSource(AUDIOSRC_SFX);
			if(audioSrc != null)
			{
				// A request made while the effects source is still playing is dropped; the
				// PlayOneShotSFX overloads play over it instead.
				if(!audioSrc.isPlaying)
				{
					audioSrc.clip = clip;
					audioSrc.loop = false;
					// Effects play at the global listener volume, which SetSfxVolume keeps equal
					// to the saved effects volume.
					audioSrc.volume = AudioListener.volume;

					audioSrc.Play();
				}
			}
		}
	}
	//----------------------------------------------
    // Pour forcer a jouer un sfx independemment de si un est deja en train de se jouer
    public void PlayOneShotSFX( SFX sfx )
    {
        // Defaults are pitch 1 and volume 1.
        PlayOneShotSFX(sfx, 1);
    }
    public void PlayOneShotSFX( SFX sfx, float fPitch )
    {
        PlayOneShotSFX(sfx, fPitch, 1);
    }
	//----------------------------------------------
    public void PlayOneShotSFX( SFX sfx, float fPitch, float fVolume )
    {
		GameObject soundBoxObj = AssetHolder.get().GetSoundBox();
		if(soundBoxObj != null)
		{			
			PlayOneShotSFX(soundBoxObj.GetComponent<SoundBox>().acSFX[(int)sfx], fPitch, fVolume);
		}
    }
	//----------------------------------------------
    public void PlayOneShotSFX( AudioClip clip, float fPitch, float fVolume )
    {
		if(clip != null)
		{
			AudioSource audioSrc = GetAudioSource(AUDIOSRC_SFX);
			if(audioSrc != null)
			{
			    // Pitch and volume are set on the shared effects source and stay there for later
			    // plays through PlaySFX.
			    audioSrc.pitch = fPitch;
				audioSrc.volume = fVolume;
	            audioSrc.PlayOneShot(clip);
			}

		}
    }
	//----------------------------------------------
	public void SetSfxVolume( float fVolume)
	{
		SetSfxVolume(fVolume, true);
	}
	public void SetSfxVolume( float fVolume, bool bSave)
    {
		float fClampVol = Mathf.Clamp01(fVolume);
		// AudioListener.volume is global, so this scales every source that does not ignore
		// listener volume, including the effects source.
		AudioListener.volume = fClampVol;

		// A save is queued only for a requested save that also changes the stored value.
		if( bSave && m_GameSave.optionData.fSfxVolume != fClampVol)
		{
			m_GameSave.optionData.fSfxVolume = fClampVol;
			WriteSaveData();
		}
    }
	//----------------------------------------------
	//	Sensitivy : 0==DEAD A==GOOD
	public void SetSensitivity( float fSensitivity)
	{
		SetSensitivity(fSensitivity, true);
    }
	//	Sensitivy : 0==DEAD A==GOOD
	public void SetSensitivity( float fSensitivity, bool bSave)
    {
		// The value is only clamped to 0..1 and stored; nothing here applies it to input.
		float fClampVol = Mathf.Clamp01(fSensitivity);

        if (m_GameSave.optionData.fSensitivity != fClampVol)
        {
            m_GameSave.optionData.fSensitivity = fClampVol;
            if (bSave)
            {
                WriteSaveData();
            }
        }
    }
	//----------------------------------------------
	public float GetSensitivity( )
    {
        return m_GameSave.optionData.fSensitivity;
    }
	//----------------------------------------------
	//	Quality : 0==DEAD A==GOOD
	public void SetQuality( float fQuality)
	{
		SetQuality(fQuality, true);
    }
	//	Quality : 0==DEAD A==GOOD
	public void SetQuality( float fQuality, bool bSave)
    {
		// Only stores the clamped value; UpdateQuality turns it into an engine quality level.
		float fClampVol = Mathf.Clamp01(fQuality);
        if (m_GameSave.optionData.fQuality != fClampVol)
        {
            m_GameSave.optionData.fQuality = fClampVol;
            if (bSave)
            {
                WriteSaveData();
            }
        }
    }
	//----------------------------------------------
	public void UpdateQuality()
	{
		// Maps 0..1 onto levels 0..4: 0.6 gives RoundToInt(2.4) = 2, and 0.8 gives 3.2, so 3.
		int nQuality = Mathf.Clamp(Mathf.RoundToInt(4 * GetQuality()), 0, 4);
		QualitySettings.SetQualityLevel( nQuality );
	}
	//----------------------------------------------
	public float GetQuality( )
    {
        return m_GameSave.optionData.fQuality;
    }
    //----------------------------------------------
    public void SetVolumeRatio( float fRatio )
    {
        SetVolumeRatio(fRatio, fRatio);
    }
	//----------------------------------------------
	public void SetVolumeRatio( float fMusicRatio, float fSfxRatio)
	{
		// Scales the saved volumes without saving them, so a later ratio of 1 brings back the
		// player's settings; ratio 0.5 with saved music 0.8 plays at 0.4 × 0.6 = 0.24.
		SetMusicVolume(fMusicRatio * m_GameSave.optionData.fBgmVolume, false);
		SetSfxVolume(fSfxRatio * m_GameSave.optionData.fSfxVolume, false);
	}
	//----------------------------------------------
	
	public void Application_LoadLevel(string sName)
	{
		// With a LevelLoader present, the target scene name is stored on it and the "Loading"
		// scene is opened instead; without one the target scene loads directly.
		if(m_levelLoader)
		{
			m_levelLoader.levelName = sName;
			UnityEngine.Application.LoadLevel("Loading");
		}
		else
			UnityEngine.Application.LoadLevel(sName);
    }

#region SAVE_SETTINGS
	//**************************************************************************
	//**************************************************************************
	//	INITIALIZE SAVE DATA
	//----------------------------------------------
	public void InitSaveData()
	{
		// Only the first call loads; later calls return without reading storage again.
		if(IsSaveDataLoaded())
		{
			return;
		}

		m_GameSave = SaveLoad.Load();

		int nlangId = m_GameSave.playerData.LangId;
		// A negative LangId means no language has been saved yet, so the manager's default is
		// chosen and saved; a stored id is applied without writing.
		if(nlangId < 0)
		{
            nlangId = m_langManager.GetDefaultLanguageIdx();
			Debug.Log("Set default language to " + nlangId);
			SetCurrentLanguage(nlangId);
		}
		else
			m_langManager.ChangeCurrentLanguage(nlangId);

		// Only Android builds apply the saved quality level at load time.
		if(ANDROID_VERSION)
		{
			Debug.Log("InitSaveData m_GameSave.optionData.fQuality " + m_GameSave.optionData.fQuality);
			UpdateQuality();
		}
	}
	//----------------------------------------------
	public bool IsSaveDataLoaded()
	{
		return m_GameSave != null;
	}
	//----------------------------------------------
	private bool m_bIsGameSaveDirty = false;
	/// <summary>
	/// m_bIsGameSaveDirty is true while a save coroutine is pending; further requests are dropped
	/// because that coroutine reads m_GameSave when it writes and so picks up later changes too.
	/// </summary>
	private void WriteSaveData()
	{
		if(!m_bIsGameSaveDirty)
			StartCoroutine(EnsureNextFrameSave(false)); //not forcing result
	}
	//----------------------------------------------
	private void ForceWriteSaveData()
	{
		// Asks for a write without the delay, but if a delayed save is already pending, this
		// request is dropped and the data goes out when that delay ends.
		if(!m_bIsGameSaveDirty)
			StartCoroutine(EnsureNextFrameSave(true)); //forcing result
    }
	//----------------------------------------------
	private IEnumerator EnsureNextFrameSave(bool bForceWriting)
	{
		if(LIMITED_VERSION)	yield break;

		m_bIsGameSaveDirty = true;

		// The two-second wait lets changes made in quick succession, such as several achievement
		// counters in one race, share a single write.
		if(!bForceWriting)
			yield return new WaitForSeconds(2.0f);

		//Ensure there's a valid car being saved
		int validCar = EnsureCurrentCarValidity();
		// When the selected car is locked, the file gets an unlocked car for this write and the
		// in-memory selection is restored afterwards so the session keeps it.
		int nSelectedCar = m_GameSave.playerData.CurrentCar;
		if(nSelectedCar != validCar)
		{
			m_GameSave.playerData.CurrentCar = validCar;
			SaveLoad.Save(m_GameSave);
			m_GameSave.playerData.CurrentCar = nSelectedCar;
		}
		else
		{
			SaveLoad.Save(m_GameSave);
		}

		// Cleared only after the write, so requests made during the wait are covered by this save.
		m_bIsGameSaveDirty = false;
	}
	//----------------------------------------------
	private int EnsureCurrentCarValidity()
	{
		// An unlocked selection is returned as it is; otherwise the search starts from the last
		// car and walks down until IsCarUnlocked is true.
		int expectedCarIndex = m_GameSave.playerData.CurrentCar;

		if(!IsCarUnlocked(expectedCarIndex))
		{
			int nCarCount = AssetHolder.get().GetCarCount();
			int newValidCar = nCarCount-1;
			for(; !IsCarUnlocked(newValidCar); newValidCar--){}
			return newValidCar;
		}

		return expectedCarIndex;
	}
	//----------------------------------------------
	public float GetBgmVolume()
	{
		return m_GameSave.optionData.fBgmVolume;
	}
	//----------------------------------------------
	public float GetSfxVolume()
	{
		return m_GameSave.optionData.fSfxVolume;
	}
	//----------------------------------------------
    public string GetPlayerName()
    {
        return m_GameSave.playerData.Name;
    }
	//----------------------------------------------
	public int GetPlayerTotalPoints()
	{
		return m_GameSave.playerData.Total;
	}
	//----------------------------------------------
	public float GetFreeRunBestTime( int nRaceIdx )
	{
		return m_GameSave.freeRun.FreeRunBestTime[nRaceIdx].fTime;
	}
	//----------------------------------------------
    public bool IsPlayerNameValidated()
    {
        return m_GameSave.playerData.bValidateName;
    }
	//----------------------------------------------
    public void ValidatePlayerName ()
    {
        // Marks the name in memory only; it reaches storage with the next save.
        m_GameSave.playerData.bValidateName = true;
    }

	//----------------------------------------------
    // Change the current language and save it
    public void SetCurrentLanguage( int langIdx )
    {
        // The language id is stored, applied and queued for saving together.
        m_GameSave.playerData.LangId = langIdx;
        m_langManager.ChangeCurrentLanguage(langIdx);
        WriteSaveData();
	}
	//----------------------------------------------
    //	Add new PlayerName
    public void SetPlayerName( string sName )
    {
        m_GameSave.playerData.Name = sName;
        // A name change uses the write without delay.
        ForceWriteSaveData();
    }

    //----------------------------------------------
    // Add a scoreData if needed. Lowest will be removed 
    //  if array is full // MAX_ENTRIES
    public void AddScoreData(int nTrack, int nDifficulty, string sPlayerName, int nScore)
    {
      // Rejects tracks from 10 up, an empty or null name, a score of zero or less and difficulties
      // at or past DifficultyLevel.Count.
      if (nTrack >= 10 || 
          sPlayerName == null || sPlayerName.Length <= 0 ||
          nScore <= 0 || nDifficulty >= (int)DifficultyLevel.Count )
      {
        return;
      }

      int nPlayerIdx = 0;
      // Each track and difficulty has its own list: track 3 at difficulty 2 uses list 3 + 2 × 10 =
      // 23.
      int nArrayIdx  = nTrack + (nDifficulty * 10);
      // Finds the lowest score in the list, keeping the earliest index on ties; that slot is the
      // one replaced.
      int nLowestScore = m_GameSave.scoreData.entries[nArrayIdx][0].nScore;
      // First check the size
      for (int i = 1; i < m_GameSave.scoreData.entries[nArrayIdx].Length; ++i)
      {
        if (m_GameSave.scoreData.entries[nArrayIdx][i].nScore < nLowestScore)
        {
          nPlayerIdx = i;
          nLowestScore = m_GameSave.scoreData.entries[nArrayIdx][i].nScore;
        }
      }

      // If new score is better than a second we add it
      if (nScore > nLowestScore)
      {
        // The lowest entry is overwritten only when the new score is strictly higher, and the
        // entry is marked as the player's.
        m_GameSave.scoreData.entries[nArrayIdx][nPlayerIdx].sName = sPlayerName;
        m_GameSave.scoreData.entries[nArrayIdx][nPlayerIdx].nScore = nScore;
        m_GameSave.scoreData.entries[nArrayIdx][nPlayerIdx].bIsPlayerScore = true;
      }

      // SORT
      SortArray(nArrayIdx);
      // The list is sorted and a save forced even when the score was too low to enter.
      ForceWriteSaveData();
    }

    //----------------------------------------------
    //  Sort an array
    //  Not a fast sort, but this array will never be big.
    //----------------------------------------------
    public void SortArray(int nArray)
    {
      // Bubble sort into descending order that repeats full passes until one makes no swap,
      // leaving the highest score at index 0 and the lowest at the end.
      bool bLoopAgain = true;
      while(bLoopAgain == true)
      {
        ScoreEntryData tmp;
        bLoopAgain = false;

        for (int i = 0; i < (m_GameSave.scoreData.entries[nArray].Length - 1); ++i)
        {
          if (m_GameSave.scoreData.entries[nArray][i].nScore <
              m_GameSave.scoreData.entries[nArray][i+1].nScore)
          {
            tmp = m_GameSave.scoreData.entries[nArray][i+1];
            m_GameSave.scoreData.entries[nArray][i+1] = m_GameSave.scoreData.entries[nArray][i];
            m_GameSave.scoreData.entries[nArray][i] = tmp;
            bLoopAgain = true;
          }
        }
      }
    }
    
    //----------------------------------------------
    public void UpdateTotalPlayerScore()
    {
		// Adds up, for each of the 10 tracks and every difficulty up to the career difficulty, the
		// first entry marked as the player's, which after sorting is the player's highest marked
		// score.
		int nTotalMax = GetCareerMaxScoreValue();
			
    	int nArraySize = 10;
    	int nDiffSize = GetCareerDifficulty() + 1;
        int nTotalScore = 0;
        for (int i = 0; i < nArraySize; ++i)
        {
          for (int j = 0; j < nDiffSize; ++j)
          {
            int nArrayIdx = i + (j * nArraySize);
            int z = 0;
            for (; z < ScoreData.MAX_ENTRIES; ++z)
            {
              if (m_GameSave.scoreData.entries[nArrayIdx][z].bIsPlayerScore == true)
              {
                break;
              }
            }
            // A list with no player entry adds nothing to the total.
            if (z < ScoreData.MAX_ENTRIES)
            {
              nTotalScore += m_GameSave.scoreData.entries[nArrayIdx][z].nScore;
            }
          }
        }

        // The stored total is replaced only when the new sum is at least as high, so the recorded
        // total never goes down.
        if (nTotalScore >= nTotalMax)
        {
          m_GameSave.playerData.Total = nTotalScore;
          ForceWriteSaveData();
        }
    }
	//----------------------------------------------
    public int GetCurrentLanguage()
    {
        return m_GameSave.playerData.LangId;
    }
    //----------------------------------------------
    public bool IsUpgradeEquiped(int nCar, int nUpgrade)
    {
      return m_GameSave.carsData[nCar].UpgradeEquiped[nUpgrade];
    }
	
	//----------------------------------------------
	public void EquipUpgrade(int nCar, int nUpgrade, bool bEquip)
	{
		EquipUpgrade(nCar, nUpgrade, bEquip, false);
	}
    //----------------------------------------------
	public void EquipUpgrade(int nCar, int nUpgrade, bool bEquip, bool bTest)
    {
		// With bTest the unlock check is skipped and nothing is saved, so the change lives only in
		// memory until some other save writes it.
		if(bTest || IsUpgradeUnlocked(nCar, nUpgrade))
		{
        	m_GameSave.carsData[nCar].UpgradeEquiped[nUpgrade] = bEquip;
			if(!bTest)
				WriteSaveData();
		}
    }
	//----------------------------------------------
	public bool[] GetCurrentCarUpdateEquipment()
	{
		// Returns the saved array itself, not a copy, for the selected car.
		return m_GameSave.carsData[selectedCar].UpgradeEquiped;
	}
	//----------------------------------------------
    public bool IsUpgradeUnlocked(int nCar, int nUpgrade)
    {
	  // Unlock state is derived from the star count; the saved UpgradeUnlocked flags are not read
	  // here.
	  return IsUpgradeUnlockable(nCar, nUpgrade);
    }
    //----------------------------------------------
    public bool IsUpgradeUnlockable(int nCar, int nUpgrade)
    {
		if(m_bUnlockCheat)
			return true;
		// For example, an upgrade that needs 6 stars is unlocked for a player holding 7.
		return GetStarCountForUpgradeUnlockable( nCar, nUpgrade ) <= GetPlayerStarCount();
    }
    //----------------------------------------------
    public void UnlockUpgrade(int nCar, int nUpgrade)
    {
		// The saved flag and the purchase counter change only when the star check reports the
		// upgrade as not unlocked.
		bool bIsUlocked = IsUpgradeUnlocked(nCar, nUpgrade);
		
		if(!bIsUlocked)
      	{
          	m_GameSave.carsData[nCar].UpgradeUnlocked[nUpgrade] = true;
			m_GameSave.successData.nBoughtUpgradeCount++;
			// Four upgrades per car, so 5 car entries give a target of 20.
			int nMax = m_GameSave.carsData.Length * 4; // 4 upgrades per car
			// Equality means the achievement fires once, at the moment the counter reaches the
			// target.
			if(m_GameSave.successData.nBoughtUpgradeCount == nMax)
			{
				Debug.Log("Success ! You bought all Upgrades !!!");
				GameCenterSuccess(GameCenterIdx.GC_ALL_UPGRADES);
			}
			
          	WriteSaveData();
      	}
    }
    //----------------------------------------------
    public bool IsStickerUnlocked(int nCar, int nSticker)
    {
	  return IsStickerUnlockable(nCar, nSticker);
    }
    //----------------------------------------------
    public bool IsStickerUnlockable(int nCar, int nSticker)
    {
		if(m_bUnlockCheat)
			return true;
		return GetStarCountForStickerUnlockable( nCar, nSticker ) <= GetPlayerStarCount();
    }
    //----------------------------------------------
    public void UnlockSticker(int nCar, int nSticker)
    {
		bool bIsUlocked = IsStickerUnlocked(nCar, nSticker);
		
		if(!bIsUlocked)
      	{
          	m_GameSave.carsData[nCar].StickerUnlocked[nSticker] = true;
			m_GameSave.successData.nBoughtTuningCount++;
			// The target is the number of cars times this car's sticker count, so it assumes every
			// car has as many stickers.
			int nMax = m_GameSave.carsData.Length * m_GameSave.carsData[nCar].StickerUnlocked.Length;
			if(m_GameSave.successData.nBoughtTuningCount == nMax)
			{
				Debug.Log("Success ! You bought all Stickers !!!");
				GameCenterSuccess(GameCenterIdx.GC_ALL_PAINTINGS);
			}
          	WriteSaveData();
      	}
    }

    //----------------------------------------------
    public int GetEquipedSticker(int nCar)
    {
      return m_GameSave.carsData[nCar].stickerId;
    }
	//----------------------------------------------
	public void ToggleEquipSticker(int nCar, int nSticker)
	{
		ToggleEquipSticker(nCar, nSticker, false);
	}
    //----------------------------------------------
    public void ToggleEquipSticker(int nCar, int nSticker, bool bTest)
    {
        if (bTest || IsStickerUnlocked(nCar, nSticker))
        {
          // Selecting the sticker already equipped removes it by storing -1.
          if (m_GameSave.carsData[nCar].stickerId == nSticker)
          {
            m_GameSave.carsData[nCar].stickerId = -1;
          }
          else
          { 
            m_GameSave.carsData[nCar].stickerId = nSticker;
          }

			if(!bTest)
				WriteSaveData();
        }
    }
	//----------------------------------------------
	public void SetEquipSticker(int nCar, int nSticker)
	{
		SetEquipSticker(nCar, nSticker, false);
	}
	//----------------------------------------------
	public void SetEquipSticker(int nCar, int nSticker, bool bTest)
    {
        if (bTest || IsStickerUnlocked(nCar, nSticker))
        {
			m_GameSave.carsData[nCar].stickerId = nSticker;

			if(!bTest)
				WriteSaveData();
        }
    }
	//----------------------------------------------
	public int GetCurrentCarStickerId()
	{
		return m_GameSave.carsData[selectedCar].stickerId;
	}

    //----------------------------------------------
    public StickerSet GetCurrentCarSticker()
    {
	  // AssetHolder resolves the selected car and its equipped sticker id into a StickerSet.
	  return AssetHolder.get().GetStickerSet(selectedCar, m_GameSave.carsData[selectedCar].stickerId);
    }
	//----------------------------------------------
	public void SetCurrentCarBrakeLightsId( int nId )
	{
		SetCurrentCarBrakeLightsId(nId, false);
    }
	//----------------------------------------------
	public void SetCurrentCarBrakeLightsId( int nId, bool bTest )
	{
		// No unlock check is made here; bTest only decides whether a save is queued.
		m_GameSave.carsData[selectedCar].nBrakeLightsId = nId;
		if(!bTest)
			WriteSaveData();
	}
	//----------------------------------------------
	public int GetCurrentCarBrakeLightsId()
	{
		return m_GameSave.carsData[selectedCar].nBrakeLightsId;
	}
	//----------------------------------------------
	public bool IsBrakeLightsUnlocked(int nCar, int nBrakeLights)
	{
		return IsBrakeLightsUnlockable(nCar, nBrakeLights);
	}
	//----------------------------------------------
	public bool IsBrakeLightsUnlockable(int nCar, int nBrakeLights)
	{
		if(m_bUnlockCheat)
			return true;
		return GetStarCountForBrakeLightsUnlockable( nCar, nBrakeLights ) <= GetPlayerStarCount();
	}
	//----------------------------------------------
    public bool IsCarUnlocked(int nCar)
    {
      return m_GameSave.carsData[nCar].isCarUnlocked;
    }
    //----------------------------------------------
    public bool IsCarUnlockable(int nCar)
    {
      // Returns true for any car index.
      return true;
    }
	//----------------------------------------------
	public void UnlockCar(int nCar)
	{
		bool bIsUlocked = IsCarUnlocked(nCar);
		
		if(!bIsUlocked)
		{
			m_GameSave.carsData[nCar].isCarUnlocked = true;
			m_GameSave.successData.nBoughtCarCount++;
			// The all-cars achievement fires when the unlock counter equals the number of car
			// entries.
			if(m_GameSave.successData.nBoughtCarCount == m_GameSave.carsData.Length)
			{
				Debug.Log("Success ! You have unlocked all cars !!!");
				GameCenterSuccess(GameCenterIdx.GC_ALL_CARS);
			}
			
			WriteSaveData();
		}
	}
    //----------------------------------------------
    public SaveData GetSaveGame()
    {
      return m_GameSave;
    }
    //----------------------------------------------
    public void Reinitialize()
    {
      // The language index is read before the reset and applied again afterwards, so resetting
      // progress keeps the current language and saves it.
      int nLangId = m_langManager.GetCurrentLanguageIdx();
      m_GameSave.Reset();
      SetCurrentLanguage(nLangId);

		//FREEMIUM
		Freemium.SetSharedOnFacebook(false);
    }
    //----------------------------------------------
    // STAR Rank
    //----------------------------------------------
    public int GetTotalStarCount()
    {
		int nStarCount = 0;
		// Fixed at 3 × 10 = 30; the save is not read.
		nStarCount = 3 * 10;
		return nStarCount;
    }
	//----------------------------------------------
    public int GetPlayerStarCount()
    {
      int nStarCount = 0;
      // Counts STAR states in every difficulty and conflict slot of the career data.
      for(int i = 0; i < m_GameSave.careerData.CareerConflictStates.Length; i++)
      {
        for(int j = 0; j < m_GameSave.careerData.CareerConflictStates[i].Length; j++)
        {
          if(m_GameSave.careerData.CareerConflictStates[i][j] == ConflictState.STAR)
          {
            nStarCount++;
          }
        }
      }
      return nStarCount;
    }
	//----------------------------------------------
	public int GetDifficultyStarCount(int nDifficulty)
	{
		int nStarCount = 0;
		// An out-of-range difficulty gives 0 instead of an index error.
		if(nDifficulty >= 0 && nDifficulty < (int)DifficultyLevel.Count)
		{
			for(int i = 0; i < m_GameSave.careerData.CareerConflictStates[nDifficulty].Length; ++i)
			{
				if(m_GameSave.careerData.CareerConflictStates[nDifficulty][i] == ConflictState.STAR)
				{
					nStarCount++;
				}
			}
		}
		return nStarCount;
	}
    //----------------------------------------------
    public int GetStarCountForBrakeLightsUnlockable( int nCar, int nBrakeLights )
	{
		GameConfig config = GameSingleton.Instance.config;
		
		// The requirement depends only on the item index; nCar is not used, so every car shares
		// the same star costs.
		int brakeIdx = nBrakeLights;

		if(brakeIdx < config.BrakeLightsStarToUnlock.Length){
			return config.BrakeLightsStarToUnlock[brakeIdx];
		} else {
			// An index past the config array is logged and gets int.MaxValue, which no star count
			// reaches, so the item stays locked.
			Debug.LogError("GetStarCountForBrakeLightsUnlockable nIdx out of range : "+brakeIdx + " / " + config.BrakeLightsStarToUnlock.Length);
		}
		
		return int.MaxValue;
	}

    //----------------------------------------------
    public int GetStarCountForUpgradeUnlockable( int nCar, int nUpgrade )
	{
		GameConfig config = GameSingleton.Instance.config;
		
		int upgradeIdx = nUpgrade;

		if(upgradeIdx < config.UpgradeStarToUnlock.Length){
			return config.UpgradeStarToUnlock[upgradeIdx];
		} else {
			Debug.LogError("GetStarCountForUpgradeUnlockable nIdx out of range : "+upgradeIdx + " / " + config.UpgradeStarToUnlock.Length);
		}

		return int.MaxValue;
	}

    //----------------------------------------------
    public int GetStarCountForStickerUnlockable( int nCar, int nSticker )
	{
		GameConfig config = GameSingleton.Instance.config;
		
		int stickerIdx = nSticker;
		
		if(stickerIdx < config.StickerStarToUnlock.Length){
			return config.StickerStarToUnlock[stickerIdx];
		} else {
			Debug.LogError("GetStarCountForStickerUnlockable nIdx out of range : "+stickerIdx + " / " + config.StickerStarToUnlock.Length);
		}

		return int.MaxValue;
	}
    //----------------------------------------------
    // Return  TRUE/Info if a new star has been added
	public bool IsElementUnlockedAtStar(int nPlayerStarCount,
                                        ref GarageCategory cat,
                                        ref int nNumElem)
  
    {
    	int i;

		// Categories are checked in a fixed order, brake lights first, then upgrades, then
		// stickers, and the first item whose requirement equals the star count is reported; with
		// both brake light 2 and sticker 0 needing 3 stars, 3 reports BRAKELIGHTS, 2.
		for ( i=0; i<5; ++i )
		{
			if ( nPlayerStarCount == GetStarCountForBrakeLightsUnlockable( selectedCar, i ) )
			{
				cat = GarageCategory.BRAKELIGHTS;
				nNumElem = i;
				return true;
			}
		}
		for ( i=0; i<4; ++i )
		{
			if ( nPlayerStarCount == GetStarCountForUpgradeUnlockable( selectedCar, i ) )
			{
				cat = GarageCategory.UPGRADE;
				nNumElem = i;
				return true;
			}
		}
		for ( i=0; i<5; ++i )
		{
			if ( nPlayerStarCount == GetStarCountForStickerUnlockable( selectedCar, i ) )
			{
				cat = GarageCategory.PAINTING;
				nNumElem = i;
				return true;
			}
		}

		// When nothing matches, the ref values are left unchanged.
		return false;
    }
	//----------------------------------------------
	public void RecordRaceRankTime(int nRank, int nCarCount, float time, float fSecondTime)
	{
		// Uses selectedRace, so it must hold a valid race index before this is called.
		float fBestTime = m_GameSave.freeRun.FreeRunBestTime[selectedRace].fTime;
		int nBestRank = m_GameSave.freeRun.FreeRunBestRank[selectedRace].nRank;
		bool pleaseSave = false;

		// A stored time of zero or less counts as no record; otherwise only a faster time replaces
		// it.
		if( fBestTime <= 0.0f || fBestTime > time)
		{
			m_GameSave.freeRun.FreeRunBestTime[selectedRace].fTime = time;
			pleaseSave = true;
		}

		// A rank of zero or less counts as no record; lower is better.
		if( nBestRank <= 0 || nBestRank > nRank)
		{
			m_GameSave.freeRun.FreeRunBestRank[selectedRace].nRank = nRank;

			//0 WIN RACES
			if(nRank == 1)
			{
				// Counted only when the best rank improves to 1, so winning the same race again
				// does not raise the free-run win count.
				m_GameSave.successData.nFreeRunWonRaceCount++;
				int nMax = m_GameSave.freeRun.FreeRunBestRank.Length;
				if(m_GameSave.successData.nFreeRunWonRaceCount == nMax)
				{
					Debug.Log("Success ! You finished first in all FreeRun Races !!!");
					GameCenterSuccess(GameCenterIdx.GC_ALL_FREERUN_WINNED);
				}
			}
			pleaseSave = true;
		}

        #region Success arrive first
		if(nRank == 1)
		{
			// Every first place counts here; the achievements fire when the count is exactly 3 or
			// 25, mapped to GC_WINNER1 plus the threshold index.
			m_GameSave.successData.nArrivedFirstOneCount++;
			int[] nAFOProject = {3,25}; // nb of time first one
			for(int i=0; i<nAFOProject.Length; i++)
			{
				if(m_GameSave.successData.nArrivedFirstOneCount == nAFOProject[i])
				{
					Debug.Log("Success ! You finished first one " + nAFOProject[i] + " times !!!");
					GameCenterSuccess(GameCenterIdx.GC_WINNER1+i);
				}
			}
			
			//ARRIVE D ABORD DE + ou - X SECONDE
			float fSecondDiff = fSecondTime - time;
			// Tracks the smallest winning margin; a new record crossing a threshold fires it, so
			// going from 2.0 s to 0.05 s fires both the 1.0 and 0.1 achievements.
			float fMinEarlyTime = m_GameSave.successData.fMinEarlyTime;
			if(fMinEarlyTime > fSecondDiff)
			{
				m_GameSave.successData.fMinEarlyTime = fSecondDiff;
				float[] fMinEarlyTimeProject = {1.0f,0.1f};
				for(int i=0; i<fMinEarlyTimeProject.Length; i++)
				{
					if(fMinEarlyTime >= fMinEarlyTimeProject[i] && fSecondDiff < fMinEarlyTimeProject[i])
					{
						Debug.Log("Success ! You finished first with minus of " + fMinEarlyTimeProject[i] + "s early !!!");
						GameCenterSuccess(GameCenterIdx.GC_TIME_LATE1+i);
					}
				}
			}

			//ARRIVE D ABORD DE + X SECONDE
			float fMaxEarlyTime = m_GameSave.successData.fMaxEarlyTime;
			// Tracks the largest winning margin; going from 5 s to 35 s crosses both 10 and 30 and
			// fires both achievements.
			if(fMaxEarlyTime < fSecondDiff)
			{
				m_GameSave.successData.fMaxEarlyTime = fSecondDiff;
				float[] fMaxEarlyTimeProject = {10.0f,30.0f};
				for(int i=0; i<fMaxEarlyTimeProject.Length; i++)
				{
					if(fMaxEarlyTime <= fMaxEarlyTimeProject[i] && fSecondDiff > fMaxEarlyTimeProject[i])
					{
						Debug.Log("Success ! You finished first with plus of " + fMaxEarlyTimeProject[i] + "s early !!!");
						GameCenterSuccess(GameCenterIdx.GC_TIME_ADVANCE1+i);
					}
				}
			}
			pleaseSave = true;
		}
        #endregion
		// IDEM POUR DERNIER
		if(nRank == nCarCount)
		{
			// Every last place counts; the achievement fires only when the count is exactly 3.
			m_GameSave.successData.nArrivedLastOneCount++;
			int[] nALOProject = {3};
			for(int i=0; i<nALOProject.Length; i++)
			{
				if(m_GameSave.successData.nArrivedLastOneCount == nALOProject[i])
				{
					Debug.Log("Success ! You finished last one " + nALOProject[i] + " times !!!");
					GameCenterSuccess(GameCenterIdx.GC_LOOSER);
				}
			}
			pleaseSave = true;
		}
		
		if(pleaseSave)
			WriteSaveData();
	}
	//----------------------------------------------
	public void UpdateTotalDistance(float fFrameDistance)
	{
		// The old total is kept to detect crossings of 20, 500 and 40000 km, which are turned into
		// metres before comparing; no save is queued, so the new total reaches storage with the
		// next write made for any other reason.
		float fTotalDistance = m_GameSave.successData.fTotalDistance;
		m_GameSave.successData.fTotalDistance += fFrameDistance;
		
		float fKmValue = 1000.0f;
		float[] fTotalDistanceProject = {20,500,40000};
		for(int i=0; i<fTotalDistanceProject.Length; i++)
		{
			float fTDPInMeter = fTotalDistanceProject[i]*fKmValue;
			if(fTotalDistance < fTDPInMeter && m_GameSave.successData.fTotalDistance >= fTDPInMeter)
			{
				Debug.Log("Success ! You have a total distance of " + fTotalDistanceProject[i] + "km !!!");
				GameCenterSuccess(GameCenterIdx.GC_DISTANCE1+i);
			}
		}
	}
    //----------------------------------------------
	public void UpdateDriftDistance(float fDriftDistance)
	{
		// A single drift of 0.5 km, that is 500 m, fires the big-drift achievement the first time
		// the record passes it.
		float fMaxDriftDistance = m_GameSave.successData.fMaxDriftDistance;
		float fKmValue = 1000.0f;
		if(fMaxDriftDistance < fDriftDistance)
		{
			m_GameSave.successData.fMaxDriftDistance = fDriftDistance;
			float fMaxDriftDistanceProject = 0.5f;
			float fMDDPInMeter = fMaxDriftDistanceProject*fKmValue;
			if(fMaxDriftDistance < fMDDPInMeter && fDriftDistance >= fMDDPInMeter)
			{
				Debug.Log("Success ! You made drift distance of " + fMDDPInMeter + "m !!!");
				GameCenterSuccess(GameCenterIdx.GC_BIG_DRIFT);
			}
		}

		float fTotalDriftDistance = m_GameSave.successData.fDriftDistance;
		m_GameSave.successData.fDriftDistance += fDriftDistance;
		
		// Total drift thresholds in km; each fires once, when one call moves the total from below
		// to at or past it.
		float[] fTotalDriftDistanceProject = {20, 100, 666};
		for(int i=0; i<fTotalDriftDistanceProject.Length; i++)
		{
			float fTDDPInMeter = fTotalDriftDistanceProject[i]*fKmValue;
			if(fTotalDriftDistance < fTDDPInMeter && m_GameSave.successData.fDriftDistance >= fTDDPInMeter)
			{
				Debug.Log("Success ! You made a total drift distance of " + fTotalDriftDistanceProject[i] + "km !!!");
				GameCenterSuccess(GameCenterIdx.GC_DRIFT1+i);
			}
		}
		WriteSaveData();
	}
    //----------------------------------------------
    public int GetScoreToObtainStar(int nConflict, int nDifficulty)
    {
    	// Returns -1 and logs an error when the conflict, the difficulty or the preset's score
    	// array is out of range.
    	if( nConflict >= 0 && nConflict < 10 )
		{
			FF_TrackPreset p = GameSingleton.Instance.assetHolder.GetTrackPreset( nConflict);
			if( nDifficulty >= 0 && nDifficulty < (int)DifficultyLevel.Count &&
				p.m_nScoreToObtainStar != null &&
				nDifficulty < p.m_nScoreToObtainStar.Length )
			{
				return p.m_nScoreToObtainStar[nDifficulty];
			}
		}

    	Debug.LogError("Error in GetScoreToObtainStar( " + nConflict + ", " + nDifficulty + " )");
		return -1;
    }
    //----------------------------------------------
    public void UpdateStarWin(int nTotal)
    {
        if (GameSingleton.Instance.gameState.m_bEndOfRace == true && m_bIsBossEscaped == true)
        {
            // The conflict is won with a star when the total reaches the preset requirement, and
            // won without one otherwise.
            if( GetScoreToObtainStar(selectedConflict, (int)m_difficulty) <= nTotal )
            {
                WinCurrentConflict(true);
            }
            else
            {
                WinCurrentConflict(false);
            }
        }
    }
    //----------------------------------------------
    public void UpdateAirDistance(float fAirDistance)
    {
		// A single jump of 1 km fires the big-jump achievement when the record first passes it;
		// the totals below use thresholds of 10, 25 and 50 km.
		float fMaxAirDistance = m_GameSave.successData.fMaxAirDistance;
		float fKmValue = 1000.0f;
		if(fMaxAirDistance < fAirDistance)
		{
			m_GameSave.successData.fMaxAirDistance = fAirDistance;
			float fMaxAirDistanceProject = 1.0f;
			float fMDPInMeter = fMaxAirDistanceProject*fKmValue;
			if(fMaxAirDistance < fMDPInMeter && fAirDistance >= fMDPInMeter)
			{
				Debug.Log("Success ! You made jump distance of " + fMaxAirDistanceProject + "km !!!");
				GameCenterSuccess(GameCenterIdx.GC_BIG_JUMP);
			}
		}

		float fTotalAirDistance = m_GameSave.successData.fAirDistance;
		m_GameSave.successData.fAirDistance += fAirDistance;
		
		float[] fTotalAirDistanceProject = {10, 25, 50};
		for(int i=0; i<fTotalAirDistanceProject.Length; i++)
		{
			float fTDDPInMeter = fTotalAirDistanceProject[i]*fKmValue;
			if(fTotalAirDistance < fTDDPInMeter && m_GameSave.successData.fAirDistance >= fTDDPInMeter)
			{
				Debug.Log("Success ! You made a total jump distance of " + fTotalAirDistanceProject[i] + "km !!!");
				GameCenterSuccess(GameCenterIdx.GC_JUMP1+i);
			}
		}
	
		WriteSaveData();
	}
    //----------------------------------------------
    public void UpdateBackTrackDuration(float fBackTrackDuration)
    {
		float fMaxBackTrackDuration = m_GameSave.successData.fMaxBackTrackDuration;
		// The longest back-track time is kept, and the achievement fires when a new record first
		// reaches 15 seconds.
		if(fBackTrackDuration > fMaxBackTrackDuration)
		{
			m_GameSave.successData.fMaxBackTrackDuration = fBackTrackDuration;
			float fMaxBackTrackDurationProject = 15.0f;
			if(fMaxBackTrackDuration < fMaxBackTrackDurationProject && fBackTrackDuration >= fMaxBackTrackDurationProject)
			{
				Debug.Log("Success ! You have a back track duration of " + fMaxBackTrackDurationProject + "s !!!");
				GameCenterSuccess(GameCenterIdx.GC_BACK_TRACK);
			}
		}
		WriteSaveData();
	}
    //----------------------------------------------
    public void UpdateHighSpeedDuration(float fHighSpeedDuration)
    {
		float fMaxHighSpeedTime = m_GameSave.successData.fMaxHighSpeedTime;
		if(fHighSpeedDuration > fMaxHighSpeedTime)
		{
			m_GameSave.successData.fMaxHighSpeedTime = fHighSpeedDuration;
			float fMaxHighSpeedTimeProject = 15.0f;
			if(fMaxHighSpeedTime < fMaxHighSpeedTimeProject && fHighSpeedDuration >= fMaxHighSpeedTimeProject)
			{
				Debug.Log("Success ! You have a high speed duration of " + fMaxHighSpeedTimeProject + "s !!!");
				GameCenterSuccess(GameCenterIdx.GC_HIGH_SPEED);
			}
		}
		WriteSaveData();
	}
    //----------------------------------------------
	public void UpdateIncDodgeCount()
	{
		m_GameSave.successData.nDodgedCarCount++;
		int nDodgedCarProject = 250;
		// Fires only when the counter is exactly 250; later dodges do not fire it again.
		if(m_GameSave.successData.nDodgedCarCount == nDodgedCarProject)
		{
			Debug.Log("Success ! You dodged a total of " + nDodgedCarProject + " cars !!!");
			GameCenterSuccess(GameCenterIdx.GC_LOT_OF_DODGES);
		}
		WriteSaveData();
	}
	//----------------------------------------------
	public void UpdateIncSmokeCount()
	{
		m_GameSave.successData.nSmokedCarCount++;
		int nSmokedCarCount = 25;
		if(m_GameSave.successData.nSmokedCarCount == nSmokedCarCount)
		{
			Debug.Log("Success ! You smoked car a total of " + nSmokedCarCount + " times !!!");
			GameCenterSuccess(GameCenterIdx.GC_LOT_OF_SMOKES);
		}
		WriteSaveData();
	}
	//----------------------------------------------
	public void UpdateIncCrashCount()
	{
		m_GameSave.successData.nCrashCount++;
		int nCrashCount = 25;
		if(m_GameSave.successData.nCrashCount == nCrashCount)
		{
			Debug.Log("Success ! You crash your car a total of " + nCrashCount + " times !!!");
			GameCenterSuccess(GameCenterIdx.GC_LOT_OF_CRASH);
		}
		WriteSaveData();
	}
	//----------------------------------------------
	public void UpdateIncTruckBonusCount()
	{
		m_GameSave.successData.nTruckBonusCount++;
		int nTruckBonusCount = 30;
		if(m_GameSave.successData.nTruckBonusCount == nTruckBonusCount)
		{
			Debug.Log("Success ! You made bonus truck a total of " + nTruckBonusCount + " times !!!");
			GameCenterSuccess(GameCenterIdx.GC_BONUS_TRUCK);
		}
		WriteSaveData();
	}
    //----------------------------------------------
    public void UpdateUsedBoost(float fUsedBoost, float fUsedBoostDuringRace)
    {
		bool pleaseSave = false;
		float fTotalUsedBoost = m_GameSave.successData.fTotalUsedBoost;
		m_GameSave.successData.fTotalUsedBoost += fUsedBoost;

		// Saves when the whole-number part of the total grows: 19.6 plus 0.7 gives 20.3, so 19 <
		// 20 queues a save.
		if((int)fTotalUsedBoost < (int)m_GameSave.successData.fTotalUsedBoost)
		{
			pleaseSave = true;
		}
		
		float[] fTotalUsedBoostProject = {20, 50, 100};
		for(int i=0; i<fTotalUsedBoostProject.Length; i++)
		{
			if(fTotalUsedBoost < fTotalUsedBoostProject[i] && m_GameSave.successData.fTotalUsedBoost >= fTotalUsedBoostProject[i])
			{
				Debug.Log("Success ! You used a total of " + (int)fTotalUsedBoostProject[i] + " boost kit !!!");
				// All three total thresholds report GC_BOOST_KIT_TOTAL, unlike the other series,
				// which add the threshold index.
				GameCenterSuccess(GameCenterIdx.GC_BOOST_KIT_TOTAL);
				pleaseSave = true;
			}
		}

		float fMaxUsedBoost = m_GameSave.successData.fMaxUsedBoost;
		// The per-race boost record fires GC_BOOST_KIT_BY_RUN when a race first uses at least 5
		// kits.
		if(fMaxUsedBoost < fUsedBoostDuringRace)
		{
			m_GameSave.successData.fMaxUsedBoost = fUsedBoostDuringRace;
			float[] fMaxUsedBoostProject = {5};
			for(int i=0; i<fMaxUsedBoostProject.Length; i++)
			{
				if(fMaxUsedBoost < fMaxUsedBoostProject[i] && fUsedBoostDuringRace >= fMaxUsedBoostProject[i])
				{
					Debug.Log("Success ! You used " + (int)fMaxUsedBoostProject[i]+ " boost kit during this race !!!");
					GameCenterSuccess(GameCenterIdx.GC_BOOST_KIT_BY_RUN+i);
					pleaseSave = true;
				}
			}
		}

		if(pleaseSave)
			WriteSaveData();
	}
	//----------------------------------------------
	public void LogSaveData()
	{
		if(m_GameSave != null)
		{
			m_GameSave.DebugPrintSaveData();
		}
		else
			Debug.LogWarning("m_GameSave not valid !");
	}
	//----------------------------------------------
	public void UpdateConflictDif(int nConflict, int nDifficulty)
	{
		m_GameSave.careerData.CareerNumCurrentconflict = nConflict;
		m_GameSave.careerData.CareerNumCurrentdifficulty = nDifficulty;

		// The current conflict and difficulty are written without the delay.
		ForceWriteSaveData();
	}
    //----------------------------------------------
	public void UpdateIncAvoidedPoliceCount()
	{
		m_GameSave.successData.nPoliceWithoutAccidentCount++;
		int nPoliceWithoutAccidentCount = 25;
		if(m_GameSave.successData.nPoliceWithoutAccidentCount == nPoliceWithoutAccidentCount)
		{
			Debug.Log("Success ! You avoid police cars " + nPoliceWithoutAccidentCount + " times !!!");
			GameCenterSuccess(GameCenterIdx.GC_POLICE_WITHOUT_CRASH);
		}
		WriteSaveData();
	}
    //----------------------------------------------
	public string GetNameOfHighScoreConflict(int nDifficulty, int nNumConflict)
	{
		int nArrayIdx = nNumConflict + nDifficulty * 10;
		// Index 0 is the highest entry, because SortArray keeps each list in descending order.
		string sHighName =m_GameSave.scoreData.entries[nArrayIdx][0].sName;
		return sHighName;
	}
    //----------------------------------------------
	public int GetHighScoreConflict(int nDifficulty, int nNumConflict)
	{
		int nArrayIdx = nNumConflict + nDifficulty * 10;
		int nHighScore =m_GameSave.scoreData.entries[nArrayIdx][0].nScore;
		return nHighScore;
	}
    //----------------------------------------------
	public bool IsHighScoreDoneByPlayer(int nDifficulty, int nNumConflict)
	{
		int nArrayIdx = nNumConflict + nDifficulty * 10;
		bool bIsByPlayer = m_GameSave.scoreData.entries[nArrayIdx][0].bIsPlayerScore;
		return bIsByPlayer;
	}
    //----------------------------------------------

	public int GetLowScoreConflict(int nDifficulty, int nNumConflict)
	{
		int nArrayIdx = nNumConflict + nDifficulty * 10;
		// The last entry in the sorted list is the lowest score that still made the list.
		int nLenghtArr = m_GameSave.scoreData.entries[nArrayIdx].Length-1;
		int nLowScore = m_GameSave.scoreData.entries[nArrayIdx][nLenghtArr].nScore;
		return nLowScore;
	}
    //----------------------------------------------
	public ConflictState GetConflictState(DifficultyLevel level, int nNumConflict)
	{
		// A conflict outside 0 to 9 reports LOCKED instead of indexing the save.
		if(nNumConflict >= 0 && nNumConflict < 10)
		{
			return m_GameSave.careerData.CareerConflictStates[(int)level][nNumConflict];
		}
		return ConflictState.LOCKED;
	}
    //----------------------------------------------
	public int GetCareerDifficulty()
	{
		return m_GameSave.careerData.CareerNumDifficulty;
	}
	//----------------------------------------------
	public int GetCareerConflict()
	{
		return m_GameSave.careerData.CareerNumConflict;
	}
	//----------------------------------------------
	public int GetCareerCurrentConflict()
	{
		return m_GameSave.careerData.CareerNumCurrentconflict;
	}
	//----------------------------------------------
	public int GetCareerCurrentDifficulty()
	{
		return m_GameSave.careerData.CareerNumCurrentdifficulty;
	}
    //----------------------------------------------
	public int GetCareerMaxScoreValue()
	{
		return m_GameSave.playerData.Total;
	}
    //----------------------------------------------
    public void WinCurrentConflict(bool bWinWithStar)
    {
      // A selected conflict outside 0 to 9 records nothing.
      if(selectedConflict >= 0 && selectedConflict < 10)
      {
        WinConflict((int)m_difficulty, selectedConflict, bWinWithStar);
      }
    }
    //----------------------------------------------
	public void WinNextConflict(bool bWinWithStar)
	{
		// Wins the conflict at the career's progress position rather than the one currently
		// selected.
		WinConflict(m_GameSave.careerData.CareerNumDifficulty, m_GameSave.careerData.CareerNumConflict, bWinWithStar);
	}
	//----------------------------------------------
	private void WinConflict(int nDifficulty, int nNumConflict, bool bWinWithStar)
	{
		bool pleaseSave = false;
		// A STAR is never downgraded, while a WIN can still be raised to STAR later.
		if(m_GameSave.careerData.CareerConflictStates[nDifficulty][nNumConflict] != ConflictState.STAR)
		{
			m_GameSave.careerData.CareerConflictStates[nDifficulty][nNumConflict] =
			(bWinWithStar == true ? ConflictState.STAR : ConflictState.WIN);
			pleaseSave = true;
		}

		// Past conflict 9 the next one wraps to conflict 0 of the next difficulty, so difficulty 0
		// conflict 9 leads to difficulty 1 conflict 0.
		int nNewConflict = nNumConflict + 1; // Next one
		if(nNewConflict == 10)
		{
			nNewConflict = 0;
			nDifficulty ++;
		}
			
		// The next slot is marked NEXT, and career progress moves to it, only when it exists and
		// still holds the zero state; beating the last conflict of the last difficulty opens
		// nothing.
		if(nDifficulty < (int)DifficultyLevel.Count && 
			m_GameSave.careerData.CareerConflictStates[nDifficulty][nNewConflict] == 0)
		{
			m_GameSave.careerData.CareerConflictStates[nDifficulty][nNewConflict] = ConflictState.NEXT;
			m_GameSave.careerData.CareerNumDifficulty = nDifficulty;
			m_GameSave.careerData.CareerNumConflict = nNewConflict;
			pleaseSave = true;
		}
		
		if(pleaseSave)
			ForceWriteSaveData();
	}
#endregion
	//----------------------------------------------
    public void GameCenterSuccess(GameCenterIdx gameCenterIdx)
	{
		//	ADDED IN CASE OF TRIAL, 
		//	THIS AVOID THE SUCESS TO BE WIN EVEN IF WE START THE GAME ON THE TRIAL VERSION
		if(!IsFreemiumActivated())
		{
	    	// The index is padded to two digits, so index 7 gives "success_czc_07", which is
	    	// submitted with the "lws_" prefix as 100 percent done; this happens only while
	    	// freemium is not activated.
	    	string achievementID = "success_czc_" + string.Format("{0:00}",(int)gameCenterIdx);
	     	lwGameCenterBinding.SubmitAchievement("lws_"+achievementID, 100.0f);
		}
  	}
	// CALLED FROM MENU && HUD
	public void BackAndroidButton(RootMenu rootMenu, FF_Hud hud)
	{
		// Acts only on the frame Escape goes down, and it must be polled every frame to catch
		// that.
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			if(rootMenu != null)
			{
				// From the top menu the app quits, except on devices whose name contains the
				// checked text, which get a confirmation coroutine; other menus go back to the
				// title, and the MULTI menu goes back to solo through the first button of menu 2.
				if(rootMenu.nCurrentFocus == 0)
				{
					if(SystemInfo.deviceName.Contains("Amazon"))
						StartCoroutine(rootMenu.ConfirmQuit());
					else
                    	Application.Quit();
				}
				else
				if(rootMenu.nCurrentFocus != (int)MenuIndex.MULTI)
				{
					rootMenu.BackToTitleClicked(rootMenu.m_MenuArray[1].m_ButtonArray[0]);
				}
				else
				{
					rootMenu.BackToSoloClicked(rootMenu.m_MenuArray[2].m_ButtonArray[0]);
				}
			}
			else
			if(hud != null)
			{
				// In a race, Escape leaves from the pause screen or the ending phase and otherwise
				// pauses.
				if(isPaused)
				{
					hud.BackToMenu();
				}
				else
				if(!hud.bEndingPhase)
				{
					hud.Pause();
				}
				else
				{
					hud.BackToMenu();
				}
			}
		}
	}
	//----------------------------------------------
	public bool IsMobileKeyboardTriggered()
	{
		// The gesture needs exactly two touches, one in the bottom-left fifth and one in the
		// top-right fifth of the screen, held for over one second; any frame that breaks it resets
		// the timer.
		if(Input.touchCount == 2 && m_tsKeyboard == null)
		{
			if(IsBottomLeftCornerTouched())
			{
				if(IsTopRightCornerTouched())
				{
					if(m_fTouchesDuration == 0)
					{
						// The first qualifying frame only stores the start time; later frames
						// return true once more than a second has passed.
						m_fTouchesDuration = Time.time;
					}
					else
					if(Time.time - m_fTouchesDuration > 1.0f)
					{
						// Keeps returning true every frame until OpenMobileKeyboard sets
						// m_tsKeyboard, which ends the gesture check.
						return true;
					}
				}
				else
					m_fTouchesDuration = 0.0f;
			}
			else
				m_fTouchesDuration = 0.0f;
		}
		else
			m_fTouchesDuration = 0.0f;
		
		return false;
	}
	//----------------------------------------------
	private bool IsBottomLeftCornerTouched()
	{
		foreach(Touch touch in Input.touches)
		{
			// Touch positions start at the bottom-left, so on a 1000 × 500 screen this corner
			// means x < 200 and y < 100.
			if(touch.position.x < Screen.width*0.2f)
			{
				if(touch.position.y < Screen.height*0.2f)
				{
					return true;
				}
			}
		}
		return false;
	}
	//----------------------------------------------
	private bool IsTopRightCornerTouched()
	{
		foreach(Touch touch in Input.touches)
		{
			// On a 1000 × 500 screen this corner means x > 800 and y > 400.
			if(touch.position.x > Screen.width*0.8f)
			{
				if(touch.position.y > Screen.height*0.8f)
				{
					return true;
				}
			}
		}
		return false;
	}
	//----------------------------------------------
	public void OpenMobileKeyboard()
	{
		m_tsKeyboard = TouchScreenKeyboard.Open("", TouchScreenKeyboardType.Default, false, false, false);
	}
	//----------------------------------------------
	public void UpdateMobileKeyboard()
	{
		// Finished input is lowercased and passed to the cheat tester, then the keyboard is
		// cleared so the gesture can open a new one.
		if(m_tsKeyboard != null && m_tsKeyboard.done)
		{
			if(m_cheatCodes != null)
				m_cheatCodes.TestInputKeys(m_tsKeyboard.text.ToLower());
			m_tsKeyboard = null;
		}
	}

	//**************************************************************************
	//**************************************************************************

	public static bool IsFreemiumActivated()
	{
		if(!FREEMIUM_VERSION)
			return false;

		// PlayerPrefs decides activation, defaulting to activated when nothing has been stored
		// yet.
		return PlayerPrefs.GetInt("FF_FreemiumActivation", (FREEMIUM_VERSION? 1:0)) == 1;
	}
	//----------------------------------------------
	public static void SetFreemiumActivation(bool bFreemium)
	{
		Debug.Log("SetFreemiumActivation " + bFreemium);
		PlayerPrefs.SetInt("FF_FreemiumActivation", bFreemium? 1:0);
	}

	//----------------------------------------------
	public static string GetConflictName(int nNumConflict)
	{
		// The number is one-based and padded to two digits, so conflict 0 reads the string
		// "str_map_conflict01".
		return lwLangManager.GetInstance().GetString("str_map_conflict" + (nNumConflict + 1).ToString("#00"));
	}
    //----------------------------------------------
    public static GameObject Instantiate(GameObject prefab)
    {
		// These helpers default to the origin and no rotation and return the clone already cast to
		// GameObject.
		return Instantiate(prefab, Vector3.zero);
    }
	//----------------------------------------------
	public static GameObject Instantiate(GameObject prefab, Vector3 v3Pos)
	{
		return Instantiate(prefab, v3Pos, Quaternion.identity);
    }
	//----------------------------------------------
    public static GameObject Instantiate(GameObject prefab, Vector3 v3Pos, Quaternion qRotation)
    {
        // The base method is named in full because an unqualified Instantiate with a GameObject
        // here would pick this class's own overload and call itself forever.
        return (GameObject) UnityEngine.Object.Instantiate(prefab, v3Pos, qRotation);
    }
}
