/*
 * Keeps one persistent object that holds references to game-wide managers and to the AssetHolder
 * and GameConfig assets loaded from Resources, sets quality, frame rate and physics at startup,
 * prepares Chartboost caching and builds leaderboard IDs. Instance finds or creates the object on
 * demand, and Awake then overwrites the static reference with itself. Awake loads the assets and
 * initializes save data through the required GameContext before Start sets up the ad services.
 * OnDestroy clears the references and the static instance, so a later Instance call finds or
 * creates a fresh object.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Crazy Cars/Core/Game Singleton")]
[RequireComponent(typeof(GameContext))]
public class GameSingleton : MonoBehaviour
{
    public GameState gameState = null;
	public DynamicRoad dynamicRoad  = null;
	public NeverEndingPath pathAdapter  = null;
	public TrafficManager trafficManager  = null;
	public FF_ExplosionManager explosionManager  = null;
	public TerrainInfos terrainInfos  = null;
	public Loading loading = null;

    // Singleton Instance
	private static GameSingleton s_instance = null;
	/// <summary>
	/// Looks for a scene object named "GameSingleton" first and creates one only if none exists,
	/// then adds the component if it is missing; adding it runs Awake, which also assigns
	/// s_instance.
	/// </summary>
	public static GameSingleton Instance {
		get {
			if (s_instance == null )
			{
				GameObject go = GameObject.Find("GameSingleton");
				if (go == null) {
					go = new GameObject("GameSingleton");
				}
				
				s_instance = go.GetComponent<GameSingleton>();
				if (s_instance == null)
					s_instance = go.AddComponent<GameSingleton>();
				DontDestroyOnLoad(go);
			}
		
			return s_instance;
		}
	}

    public AssetHolder assetHolder { get; private set; }
    public GameConfig config { get; private set; }
    public GameContext context { get; private set; }

	private void Awake () 
	{
		// The most recently awakened copy becomes the instance, and no other copy is destroyed
		// here.
		s_instance = this;
		DontDestroyOnLoad(gameObject);
		
		UIManager.UseAlignTexel = false;
		
		QualitySettings.SetQualityLevel( 0, true ); // 0 : LowFastest
		
		Shader.globalMaximumLOD = 200;
		
		GameContext.LOW_PLATFORM = GameContext.IPHONE4_PLATFORM || GameContext.ANDROID_VERSION || QualitySettings.GetQualityLevel() == 0;
		GameContext.USE_NO_WALL_COLLIDERS = GameContext.IPHONE4_PLATFORM;

		Debug.Log( "GameContext.LOW_PLATFORM " + GameContext.LOW_PLATFORM );

        if (GameContext.MOBILE_VERSION)
        {
            if (GameContext.IPHONE4_PLATFORM)
            {
                // IPhone 4 config
                Application.targetFrameRate = 18;
                // Sets the physics step to the frame time at the 18 fps target (1/18 ≈ 0.0556 s),
                // so the target rate gives about one fixed step per frame.
                Time.fixedDeltaTime = 0.055555555555555555555555555555556f; // 1 / 18 fps
                Physics.solverIterationCount = 6;
            }
            else
            {
                Application.targetFrameRate = 30;
            }
        }
        else
        {
			// Desktop builds rely on vSync instead of a target frame rate.
			QualitySettings.vSyncCount = 1;
        }

        // Retrive asset Holder
        assetHolder = Resources.Load("AssetHolder", typeof(AssetHolder)) as AssetHolder;
		lwAssetHolder.Init();
        assetHolder.GetSoundBox(); // Just check the soundbox exists at startup

        // Retrive Game Config
        config = Resources.Load("GameConfig", typeof(GameConfig)) as GameConfig;

        // Save GameContext
        context = this.GetComponent<GameContext>();
        // The GetComponent call above cannot return null because RequireComponent makes Unity add
        // GameContext with this component.
        context.InitSaveData();
	}

	private void Start() 
	{
        // GameCenter Binding
		if ( GameContext.IsFreemiumActivated() )
			lwGameCenterBinding.Init();

		if (GameContext.DEBUG_ANDROID_FREEMIUM)
			Debug.Log("Init ASE_ChartBoost");
		// Chartboost init and More Apps caching run in every build, while interstitials are cached
		// only when freemium and the matching flag are both on.
		ASE_ChartBoost.Init(GameContext.CHARTBOOST_APPID, GameContext.CHARTBOOST_SIGNATURE);

		if (GameContext.DEBUG_ANDROID_FREEMIUM)
			Debug.Log("Init CacheMoreApps");
		ASE_ChartBoost.CacheMoreApps();

		if ( GameContext.IsFreemiumActivated() )
		{
			if (GameContext.USE_CHARTBOOST_BEFORE_RUN)
			{
				if (GameContext.DEBUG_ANDROID_FREEMIUM)
					Debug.Log("Init CacheInterstitial EndLoading");
				ASE_ChartBoost.CacheInterstitial("EndLoading");
			}
			if (GameContext.USE_CHARTBOOST_AFTER_SCORE)
			{
				if (GameContext.DEBUG_ANDROID_FREEMIUM)
					Debug.Log("Init CacheInterstitial AfterScore");
				ASE_ChartBoost.CacheInterstitial("AfterScore");
			}
		}
    }

    public void ReleaseLoadedResources()
    {
        // Start Coroutine
        StartCoroutine(ReleaseLoadedResourcesAsync());
    }

    public IEnumerator ReleaseLoadedResourcesAsync()
    {
		// Waits for the unload operation to finish before forcing garbage collection.
		yield return Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    private void OnDestroy()
    {
        assetHolder = null;
        config = null;
        context = null;
        gameState = null;
		dynamicRoad = null;
		pathAdapter = null;
		trafficManager = null;
		explosionManager = null;

        s_instance = null;

        StopAllCoroutines();
    }

    public void Cleanup()
    {
        // Unity's bool conversion treats destroyed objects as false, so an already destroyed
        // GameState is skipped.
        if (gameState && gameState.gameObject)
            Destroy(gameState.gameObject);
        
        gameState = null;
    }
	
	public static string GetLeaderBoardID(int nTrack, int nDifficulty)
	{
		if (!GameContext.MASTER_VERSION) nDifficulty = 0;
		
		// Example: track 3 at difficulty 2 in a master build gives 2*10+3+1 = 24, which produces
		// "grp.FireForget.24"; outside master builds, track 0 gives "FireForget.01".
		int id = (nDifficulty * 10) + nTrack + 1;
		
		string leaderboardid = GetLeaderBoardPrefix() + "FireForget." + string.Format( "{0:00}", id ); 
		
		return leaderboardid;
	}
	
	public static string GetLeaderBoardPrefix()
	{
		if( !GameContext.MASTER_VERSION )
		{
			return string.Empty;
		}
		return "grp.";
	}
	
	public static void ShowLeaderBoardID(int nTrack, int nDifficulty)
	{
		string leaderboardid = GetLeaderBoardID(nTrack, nDifficulty);
		
		Debug.Log("ShowLeaderBoardID " + leaderboardid);
		
		lwLeaderBoard.ShowLeaderBoard(leaderboardid);
	}
}
