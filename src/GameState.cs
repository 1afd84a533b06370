/*
 * Runs one race scene from loading screen to results. Start chains coroutines in a fixed order:
 * optional network car exchange, object pools, scene construction in Init, texture preloading,
 * launch, countdown, the racing loop and the end of race; each stage sets the public phase field
 * for other components to read. Init registers this object, the path adapter, dynamic road,
 * traffic and explosion managers in GameSingleton, and OnDestroy clears them when a level load
 * destroys the scene. The arrival and ranking arrays built by InitConcurrentInfos use car id 0 for
 * the local player and are updated by finish-line callbacks and the ranking pass. Crash plays a
 * slow-motion replay of the impact, fades, and respawns the player further along the road.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;


[AddComponentMenu("Crazy Cars/Core/Game State")]
public class GameState : MonoBehaviour
{

    // Static functions

    static Dictionary<string, Material> s_materialList = null;

    /// <summary>
    /// Creates the material cache keyed by material name; nSize is only the initial capacity, not a
    /// limit. Until this runs, PreLoadTexAddMaterial does nothing, so InitPools calls it (with 125)
    /// before PreloadAllTextures fills it.
    /// </summary>
    public static void PreLoadTexInit(int nSize)
    {
        s_materialList = new Dictionary<string, Material>(nSize);
    }

    /// <summary>
    /// Drops the cache; a second call finds the field already null and does nothing. After this,
    /// PreLoadTexAddMaterial ignores every material until PreLoadTexInit runs again.
    /// </summary>
    public static void PreLoadTexDestroy()
    {
        if (s_materialList != null)
        {
            s_materialList.Clear();
            s_materialList = null;
        }
    }

    // Cache materials (ignoring doublons)
    public static void PreLoadTexAddMaterial(Material mat)
    {
        // Null materials and calls made while no cache exists are ignored rather than thrown on.
        if ((s_materialList != null) && (mat != null))
        {
            Material tmpMat = null;

            // TryGetValue leaves tmpMat null when the name is absent, so the first material seen
            // under a name is kept; a later, different material with the same name is not cached.
            s_materialList.TryGetValue(mat.name, out tmpMat);

            if (tmpMat == null)
            {
                s_materialList.Add(mat.name, mat);
            }
        }
    }

    // Constants
    const float m_fRespawnFadeDuration = 0.25f;

    // Attributes
    public Phase phase = Phase.None;
    /// <summary>
    /// Race configuration picked in Init; stays null if Init stops early or the race mode matches
    /// no case, which makes GetTrafficFactor return 1 and EndOfRace_ComputeGoals return -1.
    /// </summary>
    RaceConfig m_race = null;
    /// <summary>
    /// Index of the last track config, set in Init to the config count minus one; InitFinishLine
    /// and the path adapter use it to find the finishing track.
    /// </summary>
    int m_nEndTrackIndex = 0;
    /// <summary>
    /// Control point index of the finish along the whole chained path, summed by InitPathServices.
    /// Init multiplies it into m_fRaceLength and InitFinishLine counts back from it to place the
    /// line.
    /// </summary>
    int m_nEndControlPointIndex = 0;

    /// <summary>
    /// Either racing loop stops once this is true; Racing resets it to false on entry.
    /// </summary>
    public bool m_bEndOfRace = false;

    /// <summary>
    /// Added in Awake so it exists before any Start stage uses it; multiplayer gets a NetTimer,
    /// other modes a plain Timer.
    /// </summary>
    public Timer timer { get; private set; }
    public TrackEnvironment environment;
    public FF_Hud hud = null;
    
    /// <summary>
    /// Set while a crash cutscene runs so Crash ignores further hits; the cutscene clears it just
    /// before the fade back in.
    /// </summary>
    bool m_isPlayerExploding = false;

    /// <summary>
    /// Cutscene length in unscaled seconds; the camera move uses the first half, and a replayed hit
    /// caps the elapsed time at this minus one.
    /// </summary>
    public float m_fCutSceneDuration = 2.5f;

    /// <summary>
    /// Holds Time.fixedDeltaTime as it was before a crash cutscene shrank it; -1 means nothing is
    /// saved. OnDestroy restores a saved value if a cutscene was cut short.
    /// </summary>
    float m_previousPhysXStep = -1f;
    /// <summary>
    /// Created in InitLightAndShadows and handed to the player's reflection component in Init.
    /// </summary>
    Light m_MainLight = null;
    /// <summary>
    /// Camera instance from InitCamera; the crash cutscenes move it directly.
    /// </summary>
    GameObject m_CameraObj = null;

    public Light MainLight
    {
        get { return m_MainLight; }
    }

    /// <summary>
    /// Both camera components come from the camera prefab in InitCamera and are null before it
    /// runs.
    /// </summary>
    CZCamera m_CZCamera = null;
    CamSmoothFollow m_CameraSmooth = null;
    public CamSmoothFollow CameraSmooth
    {
        get { return m_CameraSmooth; }
    }

    // player car
    public GameObject playerObj { get; private set; }
    /// <summary>
    /// Stats component of the player car, read by CheckGoalSucceeded for every goal except ranking
    /// and race time.
    /// </summary>
    public lwCar_Stats playerStats { get; private set; }

    // Concurrent car infos
    public IList<int> Ranking { get; private set; }

    /// <summary>
    /// Arrival flag per car id; set once per car by Racing_OnFinishLine.
    /// </summary>
    public bool[] Arrived { get; private set; }
    /// <summary>
    /// Indexed by arrival slot, not car id: slot 0 holds the first car to finish. -1 marks an empty
    /// slot.
    /// </summary>
    public float[] ArrivalRaceTime { get; private set; }
    /// <summary>
    /// Car id per arrival slot, in finishing order; -1 marks an empty slot.
    /// </summary>
    public int[] ArrivalOrder { get; private set; }

    /// <summary>
    /// Number of arrived cars, which is also the next free slot in ArrivalOrder and
    /// ArrivalRaceTime.
    /// </summary>
    int m_nArrivedCount = 0;

    /// <summary>
    /// Z distance the player must reach to finish one lap; set in Init from the path adapter, or 1
    /// when there is none.
    /// </summary>
    float m_fRaceLength = 0.0f;

    public float RaceLength
    {
        get { return m_fRaceLength; }
    }

    /// <summary>
    /// Lap counter; the single-player loop finishes the player once z passes RaceLength times (this
    /// count + 1).
    /// </summary>
    public int m_nRaceLoopCount { get; private set; }

    /// <summary>
    /// Boss fields are public for other components; Awake resets the spawn flag for each race.
    /// </summary>
    public float m_fDistanceToBossRatio = 0f;
    public bool m_bBossSpawned = false;

    /// <summary>
    /// Shared game context, cached in Awake and released in OnDestroy.
    /// </summary>
    GameContext m_context = null;
    /// <summary>
    /// Free rigidbody used only by the traffic crash cutscene as a temporary joint anchor; it has
    /// no gravity or drag, so it drifts only with the velocity given to it.
    /// </summary>
    GameObject m_CutsceneMass = null;
    
    /// <summary>
    /// Runs before Start, so the timer and cutscene mass exist before any coroutine stage needs
    /// them.
    /// </summary>
    void Awake()
    {
        m_context = GameSingleton.Instance.context;

		if(m_context.raceMode == RaceMode.Multi)
        {
			timer = gameObject.AddComponent<NetTimer>();
        }
        else
        {
			timer = gameObject.AddComponent<Timer>();
        }

        m_CutsceneMass = new GameObject("CutSceneMass");

        // Zeroed drag and velocity with gravity off keep the mass from moving on its own between
        // cutscenes.
        Rigidbody rigidbody = m_CutsceneMass.AddComponent<Rigidbody>();
        rigidbody.angularDrag = 0;
        rigidbody.angularVelocity = Vector3.zero;
        rigidbody.drag = 0;
        rigidbody.velocity = Vector3.zero;
        rigidbody.useGravity = false;

        m_nRaceLoopCount = 0;

        m_bBossSpawned = false;

        // Clears the boss escape flag left by a previous race.
        m_context.isBossEscaped = false;
    }

    /// <summary>
    /// Each stage is awaited, so the order below is the order the race goes through; a stage that
    /// throws stops every later one.
    /// </summary>
    IEnumerator Start()
    {
        // With the NOTHING flag no race is built: the loading screen is stopped, the coroutine
        // waits for a left mouse click and loads the menu scene.
        if (GameContext.NOTHING)
        {
            if (GameSingleton.Instance.loading != null)
            {
                GameSingleton.Instance.loading.StopLoading();
            }

            while (!Input.GetMouseButtonDown(0))
            {
                yield return null;
            }

            m_context.Application_LoadLevel("menu");

            yield break;
        }

		// Car infos are sent before local construction so peers receive them while this side
		// builds; Init later waits until every other player's infos have arrived.
		if(m_context.raceMode == RaceMode.Multi)
		{
			m_context.otherScoreData = null;
			m_context.m_bIsGamePausedByOther=false;

            // Send car infos
            yield return StartCoroutine(SendCarInfos());
		}

        m_context.LoadCareerPosition(false);

        // MaterialModifier's dictionary is only used on low-end and mobile builds; OnDestroy
        // releases it under the same condition.
        if ((GameContext.LOW_PLATFORM)
            || (GameContext.MOBILE_VERSION))
        {
            MaterialModifier.InitDictionary();
        }

        if (GameContext.DEBUG_ANDROID_CRASH)
            UnityEngine.Debug.Log("StartCoroutine InitPools");

        // InitPools also creates the material cache that PreloadAllTextures fills, so it has to
        // run first.
        yield return StartCoroutine(InitPools());

        yield return StartCoroutine(GameSingleton.Instance.ReleaseLoadedResourcesAsync());

        if(GameContext.DEBUG_ANDROID_CRASH)
            UnityEngine.Debug.Log("StartCoroutine Init");

        yield return StartCoroutine(Init());


        if(GameContext.DEBUG_ANDROID_CRASH)
            UnityEngine.Debug.Log("StartCoroutine PreloadAllTextures");

        // Runs after Init because it parents a cube to the camera Init creates and needs the
        // scene's renderers to exist.
        yield return StartCoroutine(PreloadAllTextures());

        yield return StartCoroutine(GameSingleton.Instance.ReleaseLoadedResourcesAsync());

        // On return the loading screen is gone and, in single player, the user has clicked.
        yield return StartCoroutine(LaunchCar());

        // Once both sides are ready, each side sends a freshly allocated network view id for its
        // own vehicle.
        if (m_context.raceMode == RaceMode.Multi && m_context.netRcpMsg != null)
        {
            // Both sides ready (so both have their cars): each car gets its network view on every side
            yield return StartCoroutine(WaitOtherPlayer());
            m_context.netRcpMsg.SendRcpMsgNetVehicle(m_context.nNetPlayerId, Network.AllocateViewID());
        }

        // Countdown, racing and end of race run in strict sequence; EndOfRace begins only after
        // Racing's loop exits.
        yield return StartCoroutine(DoCountDown());

        yield return StartCoroutine(Racing());

        yield return StartCoroutine(EndOfRace());
    }

    /// <summary>
    /// Restores the physics step if a crash cutscene was interrupted while it had shortened it.
    /// </summary>
    void OnDestroy()
    {
        if (m_previousPhysXStep != -1f)
        {
            Time.fixedDeltaTime = m_previousPhysXStep;
            m_previousPhysXStep = -1f;
        }

        // Release static things
        if (Application.isLoadingLevel)
        {
            GameSingleton gSingleton = GameSingleton.Instance;
            gSingleton.trafficManager = null;
            gSingleton.pathAdapter = null;
            gSingleton.dynamicRoad = null;
            gSingleton.gameState = null;
        }

        hud = null;
        m_MainLight = null;
        m_CameraObj = null;
        m_CameraSmooth = null;
        m_CZCamera = null;
        playerObj = null;
        playerStats = null;
        Ranking = null;

        // Pools are static and outlive the scene, so they are torn down here.
        DestroyPools();

        if ((GameContext.LOW_PLATFORM)
            || (GameContext.MOBILE_VERSION))
        {
            MaterialModifier.DestroyDictionary();
        }
        
        m_context = null;
    }

    /// <summary>
    /// Sends the selected car, brake light id, sticker id, four upgrade flags (body, motor, rims,
    /// wings) and the player name; without a message object nothing is sent. The single yield lets
    /// Start resume next frame.
    /// </summary>
    IEnumerator SendCarInfos()
    {
        NetRcpMsg netMsg = m_context.netRcpMsg;

        if (netMsg != null)
        {
            netMsg.SendRcpMsgCarInfos(m_context.nNetPlayerId, m_context.selectedCar,
                                      m_context.GetCurrentCarBrakeLightsId(),
                                      m_context.GetCurrentCarStickerId(),
                                      m_context.IsUpgradeEquiped(m_context.selectedCar, (int)UpgradeType.BODY),
                                      m_context.IsUpgradeEquiped(m_context.selectedCar, (int)UpgradeType.MOTOR),
                                      m_context.IsUpgradeEquiped(m_context.selectedCar, (int)UpgradeType.RIMS),
                                      m_context.IsUpgradeEquiped(m_context.selectedCar, (int)UpgradeType.WINGS),
                                      m_context.GetPlayerName());
        }

        yield return null;
    }

    /// <summary>
    /// Gathers every distinct-named material from scene renderers and explosion prefabs and puts
    /// them all on one cube twenty units ahead of and two units above the camera for a frame, so
    /// each material is drawn once before racing; the cube and the cache are then destroyed.
    /// </summary>
    IEnumerator PreloadAllTextures()
    {
        // With NO_PRELOAD the whole pass is skipped.
        if (GameContext.NO_PRELOAD)
            yield break;

        GameObject go = GameObject.CreatePrimitive(PrimitiveType.Cube);
        go.transform.parent = m_CZCamera.transform;
        go.transform.localPosition = Vector3.forward * 20.0f + Vector3.up * 2.0f;

        Renderer[] AllRenderers = FindObjectsOfType(typeof(Renderer)) as Renderer[];

        UnityEngine.Debug.Log("AllRenderers " + AllRenderers.Length);

        Stopwatch stopwatch = new Stopwatch();
        stopwatch.Start();

        foreach (Renderer rd in AllRenderers)
        {
            Material[] materials = rd.sharedMaterials;

            if (materials != null)
            {
                foreach (Material mat in materials)
                {
                    PreLoadTexAddMaterial(mat);
                }
            }
        }

        // Walks every explosion type from 0 to the enum's Count value; types without a prefab are
        // skipped.
        int nExplosionCount = (int)FF_ExplosionType.Count;

        for (int i = 0; i < nExplosionCount; ++i)
        {
            GameObject prefab = AssetHolder.get().GetExplosion((FF_ExplosionType)i);

            if (prefab != null)
            {
                // Prefabs with their own renderer give their materials; otherwise the seven
                // Detonator materials are used, and any null slot is dropped by
                // PreLoadTexAddMaterial.
                if (prefab.renderer != null)
                {
                    Material[] materials = prefab.renderer.sharedMaterials;

                    foreach (Material mat in materials)
                    {
                        PreLoadTexAddMaterial(mat);
                    }
                }
                else
                {
                    Detonator detonator = prefab.GetComponent<Detonator>();

                    if (detonator != null)
                    {
                        Material[] materials = new Material[7];

                        materials[0] = detonator.fireballBMaterial;
                        materials[1] = detonator.smokeAMaterial;
                        materials[2] = detonator.smokeBMaterial;
                        materials[3] = detonator.shockwaveMaterial;
                        materials[4] = detonator.sparksMaterial;
                        materials[5] = detonator.glowMaterial;
                        materials[6] = detonator.heatwaveMaterial;

                        foreach (Material mat in materials)
                        {
                            PreLoadTexAddMaterial(mat);
                        }
                    }
                }
            }
        }
        
        UnityEngine.Debug.Log("Preload s_materialList.Count " + s_materialList.Count);
        
        // The dictionary values become the cube's material list; Unity draws extra materials
        // beyond the cube's single submesh over that same submesh.
        Material[] tmpMaterialArray = new Material[s_materialList.Count];

        s_materialList.Values.CopyTo(tmpMaterialArray, 0);

        go.renderer.sharedMaterials = tmpMaterialArray;

        stopwatch.Stop();
        UnityEngine.Debug.Log("GameState : PreloadAllTextures in " + stopwatch.ElapsedMilliseconds + " ms");
        stopwatch = null;

        // One frame with the cube in view, then it is destroyed and the cache released.
        yield return null;

        Destroy(go);

        PreLoadTexDestroy();

        // Cleanup cached things
        AllRenderers = null;
        tmpMaterialArray = null;
    }

    /// <summary>
    /// Sets up the static pools, yielding after each factory so the work is spread over several
    /// frames. Low-end and iPad 3 builds then patch each pool.
    /// </summary>
    private IEnumerator InitPools()
    {
        // Material cache init even if no pool
        PreLoadTexInit(125);

        FF_ExplosiveObstacle.CreateMineMaterial();

        // Per-type counts for the obstacle pool; the same array is reused for the shoot pool
        // below.
        int[] nCountArray = new int[8] { 50, 665, 50, 20, 22, 20, 10, 10 };

        FF_ObstacleFactory.InitPool(nCountArray);

        if (GameContext.LOW_PLATFORM || GameContext.IPAD3_PLATFORM)
            FF_ObstacleFactory.PatchPools(); 
        yield return null;

        int[] nEnemyCountArray = new int[6] { 8, 5, 7, 12, 7, 1 };

        FF_EnemyFactory.InitPool(nEnemyCountArray, 20);

        if (GameContext.LOW_PLATFORM || GameContext.IPAD3_PLATFORM)
            FF_EnemyFactory.PatchPools();
        yield return null;

        int[] nColCountArray = new int[10] { 15, 10, 5, 15, 10, 5, 25, 15, 10, 2 };

        FF_CollectibleFactory.InitPool(nColCountArray);

        if (GameContext.LOW_PLATFORM || GameContext.IPAD3_PLATFORM)
            FF_CollectibleFactory.PatchPools();
        yield return null;

        RoadBorderProps.InitPool(0);
        yield return null;

        FF_ExplosionManager.InitPool(15);
        yield return null;

        // Only the first two entries are replaced, so the shoot pool receives 120, 50, 50, 20, 22,
        // 20, 10, 10: the last six still hold the obstacle values.
        nCountArray[0] = 120; // bullets
        nCountArray[1] = 50; // rockets
        FF_ShootsBase.InitPool(nCountArray);

        // The shoot pool is patched on low-end or mobile builds, a different condition from the
        // other pools.
        if (GameContext.LOW_PLATFORM || GameContext.MOBILE_VERSION)
        FF_ShootsBase.PatchPools();
        yield return null;

        FF_TextEffects.InitPool(20);
        yield return null;
    }

    /// <summary>
    /// Called from OnDestroy; it pairs with InitPools for every pool created there except the text
    /// effects pool.
    /// </summary>
    void DestroyPools()
    {
        FF_ObstacleFactory.DestroyPool();
        FF_EnemyFactory.DestroyPool();
        FF_CollectibleFactory.DestroyPool();
        RoadBorderProps.DestroyPool();
        FF_ExplosionManager.DestroyPool();
        FF_ShootsBase.DestroyPool();
    }

    /// <summary>
    /// Builds the race scene step by step, yielding between steps so loading is spread over frames.
    /// Later steps rely on earlier ones: the camera before decors, path services before race length
    /// and finish line, the dynamic road before the player, the player before traffic.
    /// </summary>
    private IEnumerator Init()
    {
        // Don't update during the game initialization
        phase = Phase.Initialization;

        GameSingleton singleton = GameSingleton.Instance;

        // Circular references
        singleton.gameState = this;

        AssetHolder assetHolder = AssetHolder.get();

        if (GameContext.ANDROID_VERSION)
        {
            m_context.UpdateQuality();
        }

        // Sound is muted during construction and restored to full near the end of Init.
        m_context.TogglePause(false);
        m_context.SetVolumeRatio(0.0f);

        // HUD first, so it behind other GUI elements, because of fading
        if (!GameContext.NO_HUD)
        {
            InitHUD();
        }

        yield return null;


        // Get race configuration
        m_race = null;
        TrackConfig[] trackConfigs = null;
        // A race index of -1 is only handled in the editor, where free-run config 0 and any
        // TrackConfig objects already in the scene are used; in a build Init stops here.
        if (m_context.selectedRace == -1)
        {
            if (Application.isEditor)
            {
                m_race = assetHolder.GetFreeRunConfig(0);

                trackConfigs = FindObjectsOfType(typeof(TrackConfig)) as TrackConfig[];
            }
            else
            {
                yield break;
            }
        }
        else
        {
            // Career, get the cup, get the race, get the current track
            switch (m_context.raceMode)
            {
                case RaceMode.Career:
                    CupConfig cupConfig = assetHolder.GetCupConfig(m_context.cupIdx);

                    m_race = cupConfig.m_Races[m_context.cupRaceIdx];
                    break;

				case RaceMode.Multi:
			case RaceMode.FreeRun:
                    m_race = assetHolder.GetFreeRunConfig(m_context.selectedRace);
                    break;
            }
        }

        bool bNeedDecorInstantiation = false;

        // With no TrackConfig in the scene, one config prefab is instantiated per track id, and
        // their decors are cloned later; a missing prefab leaves a null entry.
        if ((trackConfigs == null)
            || (trackConfigs.Length == 0))
        {
            TrackID[] nTrackIDs = m_race.tracks;
            trackConfigs = new TrackConfig[nTrackIDs.Length];

            for (int i = 0; i < nTrackIDs.Length; ++i)
            {
                GameObject prefab = assetHolder.GetTrackConfig(nTrackIDs[i]);

                if (prefab != null)
                {
                    GameObject gotc = GameContext.Instantiate(prefab);
                    trackConfigs[i] = gotc.GetComponent<TrackConfig>();
                }
            }

            bNeedDecorInstantiation = true;
        }
        else
        {
            // This is for Decor1 and Decor2 testing
            foreach (Transform tr in FindObjectsOfType(typeof(Transform)))
            {
                if (tr.parent == null)
                {
                    if (tr.name.Contains("Decor1"))
                    {
                        trackConfigs[0].Decor1 = tr;
                    }

                    if (tr.name.Contains("Decor2"))
                    {
                        trackConfigs[0].Decor2 = tr;
                    }
                }
            }
        }

        // The first config supplies the environment, light, camera effects, cube map and render
        // settings for the whole race.
        m_nEndTrackIndex = trackConfigs.Length - 1;

        if (trackConfigs[0] != null)
        {
             environment = trackConfigs[0].environment;
        }

        InitLightAndShadows(trackConfigs[0]);
        InitCamera(trackConfigs[0]);

        yield return null;

        // Init decors
        foreach (TrackConfig trackConfig in trackConfigs)
        {
                    InitDecors(trackConfig, bNeedDecorInstantiation);
        }

        yield return null;

        FF_EnemyFactory.PatchCubeMapInPools(trackConfigs[0].CubeMap);
        yield return StartCoroutine(GameSingleton.Instance.ReleaseLoadedResourcesAsync());


        yield return null;

        if (GameContext.DEBUG_ANDROID_CRASH)
            yield return new WaitForSeconds(2.0f);

        // Init path service
        InitPathServices(trackConfigs);

        yield return null;

        // Get endofrace infos
        NeverEndingPath pathAdapter = GameSingleton.Instance.pathAdapter;
        // Example: visual subdivision level 2 and an end control point index of 30 give a race
        // length of 4 * 30 = 120 units of player z. Without a path adapter the length is 1.
        m_fRaceLength = (pathAdapter != null)
            ? Mathf.Pow(2, pathAdapter.VisualSubdivisionLevel) * m_nEndControlPointIndex
            : 1;
        
        // Init dynamic road
        if (!GameContext.NO_ROAD)
            InitDynamicRoad();

        yield return null;

        // Init skidmarks
        if (!GameContext.NO_SKIDMARK)
            InitSkidmarks();

        // In multiplayer the player is not built until every other player's car infos are in,
        // since InitPlayer spawns their cars from them.
        if (m_context.raceMode == RaceMode.Multi && !GameContext.NET_USE_SINGLE_TEST)
        {
            while (!m_context.AreAllCarInfosReceived())
                yield return null;
        }

        // Init player
        FF_CarGameplay playerCar = InitPlayer(singleton.dynamicRoad);
        yield return null;

        if (!GameContext.NO_ROAD)
            InitTrafficManager(playerCar);
        yield return null;

        if (!GameContext.NO_ROAD)
            InitFinishLine(singleton.pathAdapter, singleton.trafficManager);

        if (GameContext.DEBUG_ANDROID_CRASH)
            UnityEngine.Debug.Log("call InitExplosionManager");

        if(!GameContext.NO_POOLS && !GameContext.NO_FX)
            InitExplosionManager();

        yield return null;

        if (GameContext.DEBUG_ANDROID_CRASH)
            yield return new WaitForSeconds(2.0f);

        if(GameContext.DEBUG_ANDROID_CRASH)
            UnityEngine.Debug.Log("call InitConcurrentInfos");

        // Multiplayer counts every other player plus the local car; other modes track only the
        // player.
        if (m_context.raceMode == RaceMode.Multi)
        {
            InitConcurrentInfos(m_context.nOtherCount);
        }
        else
        {
            InitConcurrentInfos(0);
        }

        yield return null;

        InitHudValues();

        yield return null;

        // Update render settings according to per track configuration
        UpdateRenderSettings(trackConfigs[0]);

        yield return null;

        // Set player car unique id and player color
        if (playerCar != null)
        {
            playerCar.SetHud(hud);
        }

        // Reflections
        if (Shader.globalMaximumLOD > 200)
        {
            DynCubeMap reflect = playerObj.AddComponent<DynCubeMap>();
            reflect.mainLight = MainLight;
            reflect.m_bIsForPlayer = true;
        }
        else
        {
            Renderer[] RendererArray = playerObj.GetComponentsInChildren<Renderer>();

            foreach (Renderer rd in RendererArray)
                rd.gameObject.layer = LayerMask.NameToLayer("PlayerCarRenderer");

            if (playerCar != null)
                playerCar.VisualRoot.gameObject.layer = LayerMask.NameToLayer("PlayerCarRenderer");
        }

        yield return null;

        lwCar_Control control = playerObj.GetComponent<lwCar_Control>();
        if (control != null
            && m_CameraSmooth != null)
        {
            // Set camera target when player is fully initialized
            m_CameraSmooth.SetTarget(control.CenterOfMass, playerCar);
        }

        yield return null;

        // On low-end builds both the player's and remote cars' reflective paint switches to mobile
        // diffuse and the shadow shader to a particle multiply shader.
        Shader tmpBumpedDiffuse = Shader.Find("Mobile/Diffuse");
        Shader tmpBumpedDiffuseSpec = Shader.Find("Car Paint Reflective Bumped Specular");
        Shader tmpBlitzTransparentMultiply = Shader.Find("CrazyCars/Shadow");
        Shader tmpParticlesMultiply = Shader.Find("Mobile/Particles/Multiply");

        lwCar_Custom custom = playerObj.GetComponent<lwCar_Custom>();
        if (custom != null)
        {
            if (GameContext.LOW_PLATFORM)
            {
                MaterialModifier.ReplaceMaterialShader(playerObj.transform, tmpBumpedDiffuseSpec, tmpBumpedDiffuse);
                MaterialModifier.ReplaceMaterialShader(playerObj.transform, tmpBlitzTransparentMultiply, tmpParticlesMultiply);
            }

            custom.UpdateMaterials(trackConfigs[0]);
            custom.UpdateCustom();
        }

        // Remote cars get the same shader swap and material refresh as the player car.
        if (m_context.raceMode == RaceMode.Multi)
        {
            for (int i = 0; i < m_context.nOtherCount; i++)
            {
                custom = m_context.others[i].visualObj.GetComponent<lwCar_Custom>();
                if (custom != null)
                {
                    if (GameContext.LOW_PLATFORM)
                    {
                        MaterialModifier.ReplaceMaterialShader(m_context.others[i].visualObj.transform, tmpBumpedDiffuseSpec, tmpBumpedDiffuse);
                        MaterialModifier.ReplaceMaterialShader(m_context.others[i].visualObj.transform, tmpBlitzTransparentMultiply, tmpParticlesMultiply);
                    }

                    custom.UpdateMaterials(trackConfigs[0]);
                    custom.UpdateCustom();
                }
            }
        }
        
        yield return null;
        
        if (GameContext.LOW_PLATFORM || GameContext.IPAD3_PLATFORM)
            RoadBorderProps.PatchPools();

        yield return null;

        // The camera follows the player car only from here on.
        if (m_CZCamera != null)
        {
            m_CZCamera.targetCar = playerCar;
        }
        yield return null;

        InitBackgroundMusic();

        m_context.SetVolumeRatio(1);

        yield return null;
        
        // Count 1 takes the camera out of cutscene mode, which InitCamera had switched on.
        CameraCountDown(1);
    }

    /// <summary>
    /// Picks an ambiance clip from the selected conflict; conflicts not listed get no ambiance.
    /// </summary>
    private void InitBackgroundMusic()
    {
        AssetHolder assetHolder = AssetHolder.get();

        AudioClip ambiantClip = null;

        switch (m_context.selectedConflict)
        {
            case (int)Conflict.WASTELAND:
            case (int)Conflict.ALPINE:
            case (int)Conflict.DESERT:
            case (int)Conflict.LASVEGAS:
                ambiantClip = assetHolder.GetAmbianceSound((int)CLIP_AMBIANCE.WASTELANDS);
                break;
            case (int)Conflict.OLDCITY:
            case (int)Conflict.SNOW:
            case (int)Conflict.MARS:
                ambiantClip = assetHolder.GetAmbianceSound((int)CLIP_AMBIANCE.CITY);
                break;
            case (int)Conflict.CASINO:
            case (int)Conflict.PARC:
            case (int)Conflict.BOSS2:
                ambiantClip = assetHolder.GetAmbianceSound((int)CLIP_AMBIANCE.UNITY);
                break;
        }

        if (ambiantClip != null)
        {
            m_context.PlayAmbiance(ambiantClip);
        }
    }

    /// <summary>
    /// The camera prefab must carry CZCamera, CamSmoothFollow, GlowEffect and ContrastStretchEffect
    /// components, as each is used without a null check. Both cutscene flags start on, so the
    /// camera does not follow until CameraCountDown(1).
    /// </summary>
    private void InitCamera(TrackConfig trackConfig)
    {
        m_CameraObj = GameContext.Instantiate(AssetHolder.get().Camera_Prefab);
        m_CZCamera = m_CameraObj.GetComponent<CZCamera>();
        m_CameraSmooth = m_CameraObj.GetComponent<CamSmoothFollow>();

        m_CZCamera.CutScenePlaying = true;
        m_CameraSmooth.m_bCutScenePlaying = true;

        if (trackConfig != null)
        {
            GlowEffect glow = m_CameraObj.GetComponent<GlowEffect>();
            glow.glowIntensity = trackConfig.glowIntensity;
            glow.glowTint = trackConfig.glowTint;
        }

        if (trackConfig != null)
        {
            ContrastStretchEffect contrastStretch = m_CameraObj.GetComponent<ContrastStretchEffect>();
            contrastStretch.limitMinimum = trackConfig.contrastLimitMin;
            contrastStretch.limitMaximum = trackConfig.contrastLimitMax;
        }

        // The flare layer is removed when the track turns flares off.
        if ((trackConfig != null)
            && (!trackConfig.flareLayer))
        {
            Destroy(m_CameraObj.GetComponent("FlareLayer"));
        }
    }

    /// <summary>
    /// Only valid after InitCamera has run.
    /// </summary>
    public Camera GetCZCamera()
    {
        return m_CZCamera.camera;
    }

    /// <summary>
    /// Sizes all four per-car arrays to nAICount + 1. Ranking starts reversed and zero-based: with
    /// 3 cars it is 2, 1, 0, until DoCountDown rewrites it.
    /// </summary>
    private void InitConcurrentInfos(int nAICount)
    {
        int nCarCount = nAICount + 1;

        Ranking = new int[nCarCount];
        ArrivalRaceTime = new float[nCarCount];
        ArrivalOrder = new int[nCarCount];
        Arrived = new bool[nCarCount];

        for (int i = 0; i < nCarCount; ++i)
        {
            Ranking[i] = nCarCount - i - 1;
            ArrivalRaceTime[i] = -1;
            ArrivalOrder[i] = -1;
            Arrived[i] = false;
        }
    }

    void InitDecors(TrackConfig trackConfig, bool bInstantiate)
    {
        if (trackConfig == null)
            return;

        // Hack required for special topology
        GameSingleton.Instance.terrainInfos = null;
        if (GameContext.MOBILE_VERSION)
        {
            GameSingleton.Instance.terrainInfos = trackConfig.gameObject.GetComponent<TerrainInfos>();
        }

        // Desktop builds with NO_DECORS never clone decors; without cloning, Decor1 and Decor2
        // must already be assigned, because the batching below uses them.
        if (GameContext.NO_DECORS && !GameContext.MOBILE_VERSION)
        {
            bInstantiate = false;
        }
        
        // Instantiate (reset pos ?)
        if (bInstantiate)
        {
            if (trackConfig.Decor1 != null)
            {
                trackConfig.Decor1 = (Transform)Instantiate(trackConfig.Decor1);
            }
            else
            {
                GameObject tmpGO = new GameObject("Decor1");
                trackConfig.Decor1 = tmpGO.transform;
            }

            if (trackConfig.Decor2 != null)
            {
                trackConfig.Decor2 = (Transform)Instantiate(trackConfig.Decor2);
            }
            else
            {
                GameObject tmpGO = new GameObject("Decor2");
                trackConfig.Decor2 = tmpGO.transform;
            }

            // Disable terrains
            if (GameContext.MOBILE_VERSION)
            {
                Terrain[] terrains = FindObjectsOfType(typeof(Terrain)) as Terrain[];

                if (terrains != null)
                {
                    foreach (Terrain terrain in terrains)
                        terrain.gameObject.SetActiveRecursively(false);
                }

                // Low-end and iPad 3 builds swap heavier shaders on both decors for simpler ones;
                // Android builds skip the mobile optimisation pass.
                if (GameContext.LOW_PLATFORM || GameContext.IPAD3_PLATFORM)
                {
                    Shader tmpDiffuse = Shader.Find("iPhone/Diffuse");
                    Shader tmpTransparentDiffuse = Shader.Find("Transparent/Diffuse");
                    Shader tmpMobileDiffuse = Shader.Find("Mobile/Diffuse");

                    Shader tmpStandardShaderDiffuse = Shader.Find("Diffuse");
                    Shader tmpStandardShaderSpecular = Shader.Find("Specular");
                    Shader tmpStandardShadererRoad = Shader.Find("CrazyCars/Road");
                    Shader tmpStandardShaderTunnel = Shader.Find("CrazyCars/Tunnel");
                    Shader tmpStandardShaderTransSpec = Shader.Find("Transparent/Specular");
                    Shader tmpStandardShaderAlphaCutout = Shader.Find("iPhone/Diffuse-Double-SolidAlpha");
                    Shader tmpStandardShaderAlphaAlpha = Shader.Find("Unlit/Transparent Double");

                    MaterialModifier.ReplaceMaterialShader(trackConfig.Decor1, tmpStandardShaderDiffuse, tmpDiffuse);
                    MaterialModifier.ReplaceMaterialShader(trackConfig.Decor2, tmpStandardShaderDiffuse, tmpDiffuse);

                    MaterialModifier.ReplaceMaterialShader(trackConfig.Decor1, tmpStandardShaderSpecular, tmpDiffuse);
                    MaterialModifier.ReplaceMaterialShader(trackConfig.Decor2, tmpStandardShaderSpecular, tmpDiffuse);

                    MaterialModifier.ReplaceMaterialShader(trackConfig.Decor1, tmpStandardShadererRoad, tmpDiffuse);
                    MaterialModifier.ReplaceMaterialShader(trackConfig.Decor2, tmpStandardShadererRoad, tmpDiffuse);

                    MaterialModifier.ReplaceMaterialShader(trackConfig.Decor1, tmpStandardShaderTunnel, tmpDiffuse);
                    MaterialModifier.ReplaceMaterialShader(trackConfig.Decor2, tmpStandardShaderTunnel, tmpDiffuse);

                    MaterialModifier.ReplaceMaterialShader(trackConfig.Decor1, tmpStandardShaderTransSpec, tmpTransparentDiffuse);
                    MaterialModifier.ReplaceMaterialShader(trackConfig.Decor2, tmpStandardShaderTransSpec, tmpTransparentDiffuse);

                    MaterialModifier.ReplaceMaterialShader(trackConfig.Decor1, tmpStandardShaderAlphaCutout, tmpStandardShaderAlphaAlpha);
                    MaterialModifier.ReplaceMaterialShader(trackConfig.Decor2, tmpStandardShaderAlphaCutout, tmpStandardShaderAlphaAlpha);

                    if (!GameContext.ANDROID_VERSION)
                    {
                        MaterialModifier.OptimiseMaterialShader(trackConfig.Decor1, tmpDiffuse, tmpMobileDiffuse, Color.white);
                        MaterialModifier.OptimiseMaterialShader(trackConfig.Decor2, tmpDiffuse, tmpMobileDiffuse, Color.white);
                    }

                    // Colliders are removed on iPhone 4, or on Android at quality 0 or 1.
                    if (GameContext.IPHONE4_PLATFORM
                        || (GameContext.ANDROID_VERSION && (QualitySettings.GetQualityLevel( ) <= 1)))
                    {
						RemoveCollidersOnDecors(trackConfig.Decor1);
                        RemoveCollidersOnDecors(trackConfig.Decor2);
                    }
                }
                // With NO_DECORS on mobile, only children whose names contain _Road_ are moved
                // under new root objects; the original decor objects are then destroyed and the
                // new roots take their place.
                if (GameContext.NO_DECORS)
                {
                    GameObject go1 = new GameObject("RoadRoot1");
                    GameObject go2 = new GameObject("RoadRoot2");
                    foreach (Transform obj in trackConfig.Decor1)
                    {
                        if (obj.name.Contains("_Road_"))
                        {
                            obj.parent = go1.transform;
                        }
                    }
                    foreach (Transform obj in trackConfig.Decor2)
                    {
                        if (obj.name.Contains("_Road_"))
                        {
                            obj.parent = go2.transform;
                        }
                    }

                    Destroy(trackConfig.Decor1.gameObject);
                    Destroy(trackConfig.Decor2.gameObject);
                    trackConfig.Decor1 = go1.transform;
                    trackConfig.Decor2 = go2.transform;
                }
            }

            // Needs the camera from InitCamera, which Init runs before InitDecors.
            if (GameSingleton.Instance.terrainInfos != null)
            {
                // Perform data initialisation
                GameSingleton.Instance.terrainInfos.Init(trackConfig.Decor1, trackConfig.Decor2, m_CameraSmooth.GetComponent<Camera>());
            }
        }

        // Regroup static meshes
        StaticBatchingUtility.Combine(trackConfig.Decor1.gameObject);
        StaticBatchingUtility.Combine(trackConfig.Decor2.gameObject);

        // On non-mobile builds terrainInfos is never assigned, so this branch is taken every time.
        if (GameSingleton.Instance.terrainInfos == null)
        {
            if (trackConfig != null)
            {
				lwUtils.SetRendererRecursively(trackConfig.Decor1, false);
                lwUtils.SetRendererRecursively(trackConfig.Decor2, false);
            }
        }
    }

	/// <summary>
	/// Walks the hierarchy depth first and destroys every collider whose own object name lacks
	/// Road; a child's name is checked on its own, so it can lose its collider even under a Road
	/// parent.
	/// </summary>
	void RemoveCollidersOnDecors(Transform tr)
    {
        Collider c = tr.collider;
        if (c != null)
        {
            if (!tr.name.Contains("Road"))
            {
                Destroy(c);
            }
        }

        foreach (Transform child in tr)
        {
            RemoveCollidersOnDecors(child);
        }
    }

    /// <summary>
    /// In the editor an existing DynamicRoad or DynamicVisual in the scene is reused; otherwise new
    /// ones are created, both on the same object. The road is initialised before the visual and
    /// then registered in the singleton.
    /// </summary>
    private void InitDynamicRoad()
    {
        DynamicRoad dynamicRoad = null;

        if (Application.isEditor)
        {
            dynamicRoad = FindObjectOfType(typeof(DynamicRoad)) as DynamicRoad;
        }

        if (dynamicRoad == null)
        {
            GameObject dynamicRoadObj = new GameObject("DynamicRoad");
            dynamicRoad = dynamicRoadObj.AddComponent<DynamicRoad>();
        }

        DynamicVisual dynamicVisual = null;

        if (Application.isEditor)
        {
            dynamicVisual = FindObjectOfType(typeof(DynamicVisual)) as DynamicVisual;
        }

        if (dynamicVisual == null)
        {
            dynamicVisual = dynamicRoad.gameObject.AddComponent<DynamicVisual>();
        }

        GameConfig gameConfig = GameSingleton.Instance.config;

		// Mobile builds see 1 segment ahead on iPhone 4 and 2 elsewhere, with 1 behind, and use
		// the iOS prop counts from the game config.
		if(GameContext.MOBILE_VERSION)
        {
            dynamicVisual.segmentVisibility.forwardCount = GameContext.IPHONE4_PLATFORM ? 1 : 2;
            dynamicVisual.segmentVisibility.backwardCount = 1;
            dynamicVisual.visiblePropsSegmentCount = gameConfig.visiblePropsSegmentCountiOS;
            dynamicVisual.propsCountPerSegment = gameConfig.propsCountPerSegmentiOS;
			UnityEngine.Debug.Log("dynamicVisual.visiblePropsSegmentCount "+dynamicVisual.visiblePropsSegmentCount);
			UnityEngine.Debug.Log("dynamicVisual.propsCountPerSegment "+dynamicVisual.propsCountPerSegment);
        }
        else
        {
            dynamicVisual.visiblePropsSegmentCount = gameConfig.visiblePropsSegmentCount;
            dynamicVisual.propsCountPerSegment = gameConfig.propsCountPerSegment;
        }

        dynamicRoad.Init();
        dynamicVisual.Init();

        GameSingleton.Instance.dynamicRoad = dynamicRoad;
    }

    /// <summary>
    /// Places the finish line on the last track, counting back from the end control point by that
    /// track's finish offset (1 if its config is missing). Needs the path adapter and end indices
    /// from InitPathServices.
    /// </summary>
    private void InitFinishLine(NeverEndingPath pathAdapter, TrafficManager trafficManager)
    {
        if (pathAdapter == null)
        {
            return;
        }

        int nFinishLineOffset = 1;
        TrackConfig trackConfig = pathAdapter.pathService.GetTrackConfig(m_nEndTrackIndex);

        if (trackConfig != null)
        {
            nFinishLineOffset = trackConfig.finishControlPointIndex;
        }

        Transform parent;
        Vector3 offset;
        IList<PathPoint> pathWrapper = pathAdapter.GetWrapperForLevel(m_nEndControlPointIndex - nFinishLineOffset, 1, pathAdapter.VisualSubdivisionLevel, out offset, out parent);

        // Example: a finish offset of 2 gives path index 33; the index must fall between 1 and
        // Count - 2, otherwise an error is logged and no line is placed.
        int nLineSpawnIndex = nFinishLineOffset * 16 + 1;

        if (nLineSpawnIndex < 1 || nLineSpawnIndex >= pathWrapper.Count - 1)
        {
            UnityEngine.Debug.LogError("InitFinishLine : nPathIndex is out of bounds " + nLineSpawnIndex + "/" + pathWrapper.Count);
            return;
        }

        PathPoint pathPoint = pathWrapper[nLineSpawnIndex];
        GameObject finishLine = GameContext.Instantiate(AssetHolder.get().GetFinishLine());

        Transform lineTransform = finishLine.transform;
        lineTransform.parent = parent;
        lineTransform.localPosition = offset + pathPoint.v3Position;
        lineTransform.localRotation = Quaternion.LookRotation(pathPoint.v3Tangent, pathPoint.v3Normal);

		Vector3 lineScale = lineTransform.localScale;
        // Scales the line to the road: a point 12 wide with a lane width of 4 gives 0.5 * 12 / 4 =
        // 1.5 on x and z.
        float fLineScaleMult = 0.5f * pathPoint.fWidth / GameContext.LANE_WIDTH;

        lineScale.x *= fLineScaleMult;
        lineScale.z *= fLineScaleMult;

        lineTransform.localScale = lineScale;

		// The line object stays in the scene but is not drawn.
		Renderer[] renderers = finishLine.GetComponentsInChildren<Renderer>();
		foreach (Renderer renderer in renderers)
		{
			renderer.enabled = false;
		}

        // Multiplayer replaces the delegate with one that only informs the server; other modes
        // record the arrival locally and also notify the boss.
        if (m_context.raceMode == RaceMode.Multi)
        {
            FinishLineTrigger.SetOnFinishLineDelegate(Racing_OnFinishLineMulti);
        }
        else
        {
            FinishLineTrigger.SetOnFinishLineDelegate(Racing_OnFinishLine);
            FinishLineTrigger.AddOnFinishLineDelegate(FF_EnemyBoss.OnFinishLine);
        }
    }

    private void InitHUD()
    {
        AssetHolder assetHolder = AssetHolder.get();
        GameObject go = GameContext.Instantiate(assetHolder.Hud_Prefab);
        hud = go.GetComponent<FF_Hud>();
    }

    private void InitHudValues()
    {
        if (hud != null)
        {
            hud.InitValues();
        }
    }

    /// <summary>
    /// With no config, or with NO_DECORS, a plain directional light pointing straight down is
    /// created and nothing else is set up. Otherwise the editor reuses any Light in the scene and
    /// builds instantiate the track's light prefab.
    /// </summary>
    void InitLightAndShadows(TrackConfig trackConfig)
    {
        if ((trackConfig == null)
            || (GameContext.NO_DECORS))
        {
            GameObject mainLight = new GameObject("MainLight");
            m_MainLight = mainLight.AddComponent<Light>();
            m_MainLight.type = LightType.Directional;
            m_MainLight.transform.localRotation = Quaternion.Euler(90.0f, 0.0f, 0.0f);
            return;
        }

        m_MainLight = null;

        if (Application.isEditor)
        {
            m_MainLight = FindObjectOfType(typeof(Light)) as Light;
        }

        if (m_MainLight == null)
        {
            GameObject goML = GameContext.Instantiate(trackConfig.MainLight);
            m_MainLight = goML.GetComponentInChildren<Light>();
        }

        // Soft shadows at 0.8 strength above LOD 200, none below.
        if (Shader.globalMaximumLOD > 200)
        {
            m_MainLight.shadows = LightShadows.Soft;
            m_MainLight.shadowStrength = 0.80f;
        }
        else
        {
            m_MainLight.shadows = LightShadows.None;
        }

        // Low-end builds drop the lens flare and light only the Road layer; Android adds layers by
        // quality, so quality 2 also lights Default, Decor and PlayerCarRenderer, and quality 3
        // adds AI. The & 31 keeps each shift within the 32 layer bits.
        if (GameContext.LOW_PLATFORM)
        {
            LensFlare lensFlare = m_MainLight.GetComponentInChildren<LensFlare>();
            if (lensFlare != null)
            {
                Destroy(lensFlare.gameObject);
            }

            m_MainLight.cullingMask = 1 << LayerMask.NameToLayer("Road");

            if (GameContext.ANDROID_VERSION)
            {
                if (QualitySettings.GetQualityLevel() >= 1)
                {
                    m_MainLight.cullingMask += 1 << (LayerMask.NameToLayer("Default") & 31);
                    m_MainLight.cullingMask += 1 << (LayerMask.NameToLayer("Decor") & 31);
                }

                if (QualitySettings.GetQualityLevel() >= 2)
                {
                    m_MainLight.cullingMask += 1 << (LayerMask.NameToLayer("PlayerCarRenderer") & 31);	// should be updated in any circonstances to get player car infos
                }

                if (QualitySettings.GetQualityLevel() >= 3)
                {
                    m_MainLight.cullingMask += 1 << (LayerMask.NameToLayer("AI") & 31);
                }
            }
        }
    }

    /// <summary>
    /// Builds the path service and its NeverEndingPath adapter over all track configs, then derives
    /// the finish control point. It returns without a path when the first config is null, or under
    /// NO_ROAD when none is already in the scene.
    /// </summary>
    void InitPathServices(TrackConfig[] trackConfigs)
    {
        if (trackConfigs == null
            || trackConfigs[0] == null)
        {
            return;
        }

        PathService pathService = null;

        if (Application.isEditor)
        {
            pathService = FindObjectOfType(typeof(PathService)) as PathService;
        }

        if ((pathService == null) && (!GameContext.NO_ROAD))
        {
            GameObject pathObj = new GameObject("PathService");
            pathService = pathObj.AddComponent<PathService>();
        }

        if (pathService == null)
            return;

        pathService.tracks.AddRange(trackConfigs);
        pathService.Init();

        NeverEndingPath pathAdapter = null;

        if (Application.isEditor)
        {
            pathAdapter = FindObjectOfType(typeof(NeverEndingPath)) as NeverEndingPath;
        }

        if ((pathAdapter == null) && (!GameContext.NO_ROAD))
        {
            pathAdapter = pathService.gameObject.AddComponent<NeverEndingPath>();
        }

        if (pathAdapter == null)
            return;

        pathAdapter.Init(pathService);
        GameSingleton.Instance.pathAdapter = pathAdapter;

        // Remember track count to moove finish line
        m_nEndControlPointIndex = 0;
        int i;

        // Adds each track's control point count minus one for every track but the last; i ends on
        // the last track's index.
        for (i = 0; i < trackConfigs.Length - 1; ++i)
        {
            m_nEndControlPointIndex += pathAdapter.pathService.GetControlPointCount(i) - 1;
        }

        TrackConfig trackConfig = pathAdapter.pathService.GetTrackConfig(i);

        // Example: tracks of 10 and 12 control points, last finishSegmentIndex 3 and
        // finishControlPointIndex 2: 9 + 3 * 4 = 21 goes to the adapter, and 21 + 2 = 23 is kept
        // for race length and finish line.
        m_nEndControlPointIndex += trackConfig.finishSegmentIndex * 4;

        pathAdapter.endTrackIndex = m_nEndTrackIndex;
        pathAdapter.endControlPointIndex = m_nEndControlPointIndex;

        m_nEndControlPointIndex += trackConfig.finishControlPointIndex;
    }

    /// <summary>
    /// Spawns the player car at the dynamic road's spawn point, or at the origin with no road, and
    /// adds shadows and flying parts. In multiplayer it first spawns every remote car as a ghost.
    /// Returns null if the car has no FF_CarGameplay.
    /// </summary>
    private FF_CarGameplay InitPlayer(DynamicRoad dynamicRoad)
    {
        Vector3 vSpawnPos = Vector3.zero;
        Quaternion qSpawnRot = Quaternion.identity;

        if (dynamicRoad != null)
        {
            dynamicRoad.GetValidSpawn(out vSpawnPos, out qSpawnRot);
        }

        AssetHolder assetHolder = AssetHolder.get();

        if (m_context.raceMode == RaceMode.Multi)
        {
            // Cars are spread on x by network id, three units apart and centred on the spawn: with
            // one other player, the offset is -1.5, so id 0 sits at -1.5 and id 1 at +1.5.
            float fSpawnXSpacing = 3.0f;
            float fMaxSpawnXPos = m_context.nOtherCount * fSpawnXSpacing;
            float fSpawnXOffset = -fMaxSpawnXPos * 0.5f;

            for (int i = 0; i < m_context.nOtherCount; ++i)
            {
                float fSpawnXPos = fSpawnXOffset + fSpawnXSpacing * m_context.others[i].nId;
                Vector3 vCarSpawnPos = vSpawnPos + Vector3.right * fSpawnXPos;

                GameObject go = GameContext.Instantiate(AssetHolder.get().GetMenu_Car(m_context.others[i].nCarId),
                                             vCarSpawnPos, qSpawnRot);
                go.tag = "Ghost";
                go.layer = LayerMask.NameToLayer("Ghost");

                lwCar_Custom custom = go.GetComponent<lwCar_Custom>();
                if (custom != null)
                {
                    custom.SetSticker(assetHolder.GetStickerSet(m_context.others[i].nCarId, m_context.others[i].nStickerId));
                }

                lwCar_Upgrades upgrades = go.GetComponent<lwCar_Upgrades>();
                if (upgrades != null)
                {
                    // Upgrade slots here run rims, motor, wings, body, which is not the order
                    // SendCarInfos sends them in.
                    bool[] launchUpgradesUnlocked = new bool[4];
                    launchUpgradesUnlocked[3] = m_context.others[i].bIsBodyUpgraded;
                    launchUpgradesUnlocked[1] = m_context.others[i].bIsMotorUpgraded;
                    launchUpgradesUnlocked[0] = m_context.others[i].bAreRimsUpgraded;
                    launchUpgradesUnlocked[2] = m_context.others[i].bAreWingsUpgraded;
                    upgrades.UpdateUpgrades(launchUpgradesUnlocked);
                }

                NetVehicleNumber netNumber = go.AddComponent<NetVehicleNumber>();
                netNumber.nNumPlayerId = m_context.others[i].nId;

                m_context.others[i].visualObj = go;
            }

            // The local car takes the slot matching its own network id.
            vSpawnPos += Vector3.right * (fSpawnXOffset + fSpawnXSpacing * m_context.nNetPlayerId);
        }

        playerObj = GameContext.Instantiate(AssetHolder.get().GetPlayable_Car(m_context.selectedCar), vSpawnPos, qSpawnRot);

        // NO_CAR keeps the car's behaviour but destroys its renderers.
        if (GameContext.NO_CAR)
        {
            Renderer[] renderers = playerObj.GetComponentsInChildren<Renderer>();
            foreach (Renderer renderer in renderers)
            {
                Destroy(renderer);
            }
        }

        if (GameContext.LOW_PLATFORM)
        {
            lwCar_DodgeTrigger dodgeTrigger = playerObj.GetComponentInChildren<lwCar_DodgeTrigger>();
            if (dodgeTrigger != null)
            {
                Destroy(dodgeTrigger);
            }

            // On iPhone 4 each capsule collider becomes a box. A capsule along Z (direction 2)
            // with radius 0.5 and height 3 gives a 1 x 1 x 3 box; any other direction is laid out
            // along X.
            if (GameContext.IPHONE4_PLATFORM)
            {
                Collider[] playerColliders = playerObj.GetComponentsInChildren<Collider>();
                foreach (Collider coll in playerColliders)
                {
                    if (coll is CapsuleCollider)
                    {
                        CapsuleCollider capCollider = (CapsuleCollider)coll;
                        BoxCollider boxCollider = coll.gameObject.AddComponent<BoxCollider>();
                        Vector3 boxSize = boxCollider.size;

                        if (capCollider.direction == 2)
                        {
                            boxSize.x = boxSize.y = capCollider.radius * 2.0f;
                            boxSize.z = capCollider.height;
                        }
                        else
                        {
                            boxSize.z = boxSize.y = capCollider.radius * 2.0f;
                            boxSize.x = capCollider.height;
                        }

                        boxCollider.center = capCollider.center;
                        boxCollider.size = boxSize;

                        Destroy(capCollider);
                    }
                }
            }
        }

        playerStats = playerObj.GetComponent<lwCar_Stats>();

        if (dynamicRoad != null)
        {
            dynamicRoad.playerTransform = playerObj.transform;
        }

        // Init player specific components
        FF_CarGameplay cargp = playerObj.GetComponent<FF_CarGameplay>();

        // Without FF_CarGameplay the shadows and flying setup are skipped.
        if (cargp == null)
        {
            return null;
        }

        cargp.DynRoad = dynamicRoad;
        cargp.DifficultyPreset = assetHolder.GetDifficultyPreset((int)m_context.m_difficulty);

        // The hard shadow follows the car's interpolated root, scaled 2.7 by 2.2 and raised 0.1
        // units.
        GameObject hardShadow = null;

        hardShadow = GameContext.Instantiate(AssetHolder.get().GetHardShadowPrefab(), cargp.VisualRoot.position);
        hardShadow.transform.parent = cargp.m_interpolateRoot;
        hardShadow.transform.localScale = new Vector3(2.7f, 1, 2.2f);
        hardShadow.transform.localPosition += Vector3.up * 0.1f;

        bool bUseBlobShadow = false;
        GameObject softShadow = null;

        // The projector shadow is used on iPhone and desktop above quality 1, and never on
        // Android; the alternative is the soft shadow scaled by 2.5.
        if (GameContext.IPHONE_VERSION)
        {
            bUseBlobShadow = QualitySettings.GetQualityLevel() > 1;
        }
        else if (GameContext.ANDROID_VERSION)
        {
            bUseBlobShadow = false;
        }
        else
        {
            bUseBlobShadow = QualitySettings.GetQualityLevel() > 1;
        }

        // blob shadow test
        if (bUseBlobShadow)
        {
            softShadow = GameContext.Instantiate(AssetHolder.get().GetProjShadowPrefab(), cargp.VisualRoot.position);
        }
        else
        {
            softShadow = GameContext.Instantiate(AssetHolder.get().GetSoftShadowPrefab(), cargp.VisualRoot.position);
        }

        softShadow.transform.parent = cargp.m_interpolateRoot;

        if (bUseBlobShadow)
        {
            softShadow.transform.localRotation = Quaternion.Euler(90.0f, 0.0f, 0.0f);
            softShadow.transform.localPosition += Vector3.up * 5f;
        }
        else
        {
            softShadow.transform.localScale = Vector3.one * 2.5f;
        }

        lwCar_FX playerfx = playerObj.GetComponent<lwCar_FX>();
        if (playerfx != null)
        {
            playerfx.m_softShadowObj = softShadow;
            playerfx.m_hardShadowObj = hardShadow;
            playerfx.m_bUseBlobShadow = bUseBlobShadow;
        }

        lwCar_Visuals Carvisuals = playerObj.GetComponent<lwCar_Visuals>();
        // The car model must contain the two wing paths below, since Find's result is used without
        // a check.
        FF_FlyingCar FlyingComponent = playerObj.AddComponent<FF_FlyingCar>();

        if ((FlyingComponent != null)
            && (Carvisuals != null))
        {
            FlyingComponent.m_carVisuals = Carvisuals;

            // set wings at car body level
            FlyingComponent.m_leftWing = cargp.VisualRoot.Find("InterpolateRoot/TM_Body_Default/Wing_L").gameObject;
            FlyingComponent.m_leftWing.name = "LeftWing";
            FlyingComponent.m_leftWing.layer = LayerMask.NameToLayer("PlayerCarRenderer");

            FlyingComponent.m_rightWing = cargp.VisualRoot.Find("InterpolateRoot/TM_Body_Default/Wing_R").gameObject;
            FlyingComponent.m_rightWing.name = "RightWing";
            FlyingComponent.m_rightWing.layer = LayerMask.NameToLayer("PlayerCarRenderer");

            FlyingComponent.m_leftWheelArray = new GameObject[2];
            FlyingComponent.m_leftWheelArray[0] = Carvisuals.PivotFL.gameObject;
            FlyingComponent.m_leftWheelArray[1] = Carvisuals.PivotRL.gameObject;

            FlyingComponent.m_rightWheelArray = new GameObject[2];
            FlyingComponent.m_rightWheelArray[0] = Carvisuals.PivotFR.gameObject;
            FlyingComponent.m_rightWheelArray[1] = Carvisuals.PivotRR.gameObject;

            FlyingComponent.Init();

            cargp.FlyingCar = FlyingComponent;
        }

        return cargp;
    }

    private void InitSkidmarks()
    {
        GameContext.Instantiate(AssetHolder.get().GetSkidmarksPrefab());
    }

    // Tentative to fix lightmap, but text file is not readable :(
    private void InitLightmaps(TrackConfig trackConfig)
    {
        // Keeps only the first eight characters of the track asset's name to build the lightmap
        // folder path.
        string sTrackPath = trackConfig.TrackAsset.name;
        sTrackPath = sTrackPath.Remove(8);

        LightmapData[] Lightmap = new LightmapData[2];
        for (int i = 0; i < 2; ++i)
        {
            Lightmap[i] = new LightmapData();
        }

        // Loads two far lightmaps from Resources; a missing texture leaves that entry null.
        for (int i = 0; i < 2; ++i)
        {
            UnityEngine.Debug.Log("Lightmap and path : Graphs/Lightmaps/" + sTrackPath + "/LightmapFar-" + i);

            Lightmap[i].lightmapFar = ((Texture2D)Resources.Load("Graphs/Lightmaps/" + sTrackPath + "/LightmapFar-" + i, typeof(Texture2D)));
        }

        LightmapSettings.lightmaps = Lightmap;
    }

    /// <summary>
    /// The editor reuses any TrafficManager already in the scene; it is registered before Init so
    /// the singleton is set while traffic initialises.
    /// </summary>
    private void InitTrafficManager(FF_CarGameplay playerCar)
    {
        TrafficManager traffic = null;

        if (Application.isEditor)
        {
            traffic = FindObjectOfType(typeof(TrafficManager)) as TrafficManager;
        }

        if (traffic == null)
        {
            GameObject trafficObj = new GameObject("TrafficManager");
            traffic = trafficObj.AddComponent<TrafficManager>();
        }

        GameSingleton.Instance.trafficManager = traffic;
        traffic.Init(playerCar);
    }

    /// <summary>
    /// Registered before Init so the crash cutscenes can find it through the singleton.
    /// </summary>
    private void InitExplosionManager()
    {
        GameObject explosionObj = new GameObject("ExplosionManager");
        FF_ExplosionManager explosion = explosionObj.AddComponent<FF_ExplosionManager>();

        GameSingleton.Instance.explosionManager = explosion;
        explosion.Init();
    }

    /// <summary>
    /// iPhone 4 turns fog off, yet every fog value is still copied, so turning fog back on uses
    /// this track's settings.
    /// </summary>
    public void UpdateRenderSettings(TrackConfig trackConfig)
    {
        if (trackConfig == null || GameContext.NO_DECORS)
            return;

        if (GameContext.IPHONE4_PLATFORM)
        {
            RenderSettings.fog = false;
        }

        RenderSettings.fogColor = trackConfig.fogColor;
        RenderSettings.fogMode = trackConfig.fogMode;
        RenderSettings.fogDensity = trackConfig.fogDensity;
        RenderSettings.fogStartDistance = trackConfig.fogStartDistance;
        RenderSettings.fogEndDistance = trackConfig.fogEndDistance;
        RenderSettings.ambientLight = trackConfig.ambientLight;
        RenderSettings.skybox = trackConfig.SkyBox;
    }

    #region Phase Methods

    /// <summary>
    /// The server waits for all others before announcing itself ready, while clients announce first
    /// and then wait; the clients' messages let the server proceed, and its message then releases
    /// the clients.
    /// </summary>
    IEnumerator WaitOtherPlayer()
    {
        NetRcpMsg netMsg = m_context.netRcpMsg;

        if (Network.isServer)
        {
            while (!m_context.AreAllOthersReady())
                yield return null;
        }

        if (netMsg != null)
        {
            netMsg.SendRcpMsgReady(m_context.nNetPlayerId);
        }

        if (Network.isClient)
        {
            while (!m_context.AreAllOthersReady())
                yield return null;
        }

        yield return null;
    }

    /// <summary>
    /// When a loading screen is shown, multiplayer closes it without a click while other modes wait
    /// for one; phase becomes LaunchCar and two seconds pass before the countdown.
    /// </summary>
    private IEnumerator LaunchCar()
    {
        Loading loading = GameSingleton.Instance.loading;

        if ((loading != null)
            && (loading.gameObject.active))
        {
            bool bIsInMulti = (m_context.raceMode == RaceMode.Multi);

            if (bIsInMulti)
            {
                loading.DontWaitForUserClick();
            }

            loading.StopLoading();

            if (!bIsInMulti)
            {
                while (!loading.HasUserClicked())
                {
                    yield return null;
                }
            }

            phase = Phase.LaunchCar;

            yield return new WaitForSeconds(2.0f);
        }

        if (!Application.isEditor)
        {
            Screen.showCursor = false;
        }
    }

    /// <summary>
    /// Resets Ranking to one-based values (3 cars give 3, 2, 1), shows GO at once, turns on traffic
    /// and starts the timer before switching to Racing.
    /// </summary>
    private IEnumerator DoCountDown()
    {
        phase = Phase.CountDown;

        // Count level start
        int nCarCount = Ranking.Count;
        float[] distanceRatioArray = new float[nCarCount];

        for (int i = 0; i < nCarCount; ++i)
        {
            distanceRatioArray[i] = 0;
            Ranking[i] = nCarCount - i;
        }

        if (hud != null)
        {
            hud.SetCountDown(Hud.CountDownType.GO);
        }

        if (GameSingleton.Instance.trafficManager != null)
        {
            GameSingleton.Instance.trafficManager.SetActive(true);
        }

        timer.StartTimer();
        phase = Phase.Racing;

        yield return StartCoroutine(WaitToRemoveGO());
    }

    /// <summary>
    /// One second after GO the HUD switches to its Count display.
    /// </summary>
    private IEnumerator WaitToRemoveGO()
    {
        yield return new WaitForSeconds(1.0f);

        if (hud != null)
        {
            hud.SetCountDown(Hud.CountDownType.Count);
        }
    }
    
    /// <summary>
    /// Tracks progress and arrivals until m_bEndOfRace is set or phase leaves Racing.
    /// </summary>
    private IEnumerator Racing()
    {
        phase = Phase.Racing;
        m_bEndOfRace = false;

        int nCarCount = m_context.nOtherCount + 1;
        float[] distanceRatioArray = new float[nCarCount];
        SortedList<float, int> sortedDistanceRatios = new SortedList<float, int>(nCarCount);

        if (hud != null)
        {
            hud.SetReticleVisible(true);
        }

        if (m_context.raceMode == RaceMode.Multi)
        {
            // Each frame the player's progress is its z over race length, clamped to 0..1; remote
            // cars use the z their NetworkCar reports, and the player's z is written into its own
            // NetworkCar.
            while (!m_bEndOfRace && phase == Phase.Racing)
            {
                // Update ai/player ratio values from player and ais
                float fPlayerZ = playerObj.GetComponent<VehicleAdapter>().Position.z;
                distanceRatioArray[0] = Mathf.Clamp01(fPlayerZ / m_fRaceLength);

                for (int i = 0; i < m_context.nOtherCount; ++i)
                {
                    if(m_context.others[i].visualObj != null)
                    {
                        NetworkCar netCar = m_context.others[i].visualObj.GetComponentInChildren<NetworkCar>();
                        if (netCar != null)
                        {
                            float fOtherZ = netCar.PlayerZ;
                            distanceRatioArray[i+1] = Mathf.Clamp01(fOtherZ / m_fRaceLength);
                        }
                    }
                }

                if(m_context.NetworkPrefabInstance != null)
                {
                    NetworkCar netCar = playerObj.GetComponentInChildren<NetworkCar>();
                    if (netCar != null)
                    {
                        netCar.PlayerZ = fPlayerZ;
                    }
                }
            
                // Update ranking
                Racing_UpdateRanking(distanceRatioArray, sortedDistanceRatios);

                // server
                if (Network.isServer)
                {
                    if (IsOneCarArrived())
                    {
                        // first arrived
                        float fTime = timer.time;
                        int nAIArrivalStatsCount = sortedDistanceRatios.Values.Count;

                        // Sorted values run from least to most progress, so walking backwards
                        // assigns arrival slots from the leader down; cars that already arrived
                        // are not in the list.
                        for (int i = nAIArrivalStatsCount - 1; i >= 0; --i)
                        {
                            int nID = sortedDistanceRatios.Values[i];
                            Racing_OnFinishLine(nID, fTime / distanceRatioArray[nID]);
                        }

                        // Each arrival becomes "id#time#" with invariant culture, so a decimal
                        // point is always used: e.g. 0#60.5#1#80#.
                        string sRankData = string.Empty;
                        for (int i = 0; i < m_nArrivedCount; ++i)
                        {
                            sRankData += ArrivalOrder[i] + "#" + ArrivalRaceTime[i].ToString(System.Globalization.CultureInfo.InvariantCulture) + "#";
                        }
                        m_context.netRcpMsg.SendRcpMsgEndGame(sRankData);

                        m_bEndOfRace = true;
                    }
                }
                else
                {
                    // Clients end only once every car is flagged as arrived.
                    if (AreAllCarsArrived())
                    {
                        m_nRaceLoopCount++;
                        m_bEndOfRace = true;
                    }
                }

                yield return null;
            }
        }
        else
        {
            // Wait for end
            VehicleAdapter adapter = playerObj.GetComponent<VehicleAdapter>();

            while (!m_bEndOfRace && phase == Phase.Racing && adapter != null)
            {
                float fPlayerZ = adapter.Position.z;

                if (fPlayerZ < m_fRaceLength * (m_nRaceLoopCount + 1))
                {
                    if (m_nEndControlPointIndex == 0)
                    {
                        m_nRaceLoopCount++;
                    }

                    Racing_CalculateAIRatio(fPlayerZ, m_fRaceLength, distanceRatioArray);
                    yield return null;
                }
                else
                {
                    if (!Arrived[0])
                    {
                        Racing_OnFinishLine(0);
                    }
                    Racing_UpdateRanking(distanceRatioArray, sortedDistanceRatios);
                    m_nRaceLoopCount++;
                }
            }
        }
    }

    /// <summary>
    /// Writes only the player's ratio, unclamped: z 150 on a length of 120 gives 1.25.
    /// </summary>
    private bool Racing_CalculateAIRatio(float fPlayerZ, float fRaceLength, float[] distanceRatioArray)
    {
        // Update ratios and ranking
        bool bCheckArrival = false;
        distanceRatioArray[0] = fPlayerZ / fRaceLength;

        return bCheckArrival;
    }
  
    /// <summary>
    /// Only the own car reports its finish to the server; other ids are ignored.
    /// </summary>
    private void Racing_OnFinishLineMulti(int nID)
    {
        // The own car (0) tells the server, which decides the end of the race
        if (nID == 0 && m_context.netRcpMsg != null)
        {
            m_context.netRcpMsg.SendRcpMsgFinishLine(m_context.nNetPlayerId);
        }
    }

    /// <summary>
    /// Uses the timer's current time as the arrival time.
    /// </summary>
    public void Racing_OnFinishLine(int nID)
    {
        Racing_OnFinishLine(nID, timer.time);
    }

    /// <summary>
    /// Ignores out-of-range ids and repeat arrivals. Example: if car 2 is the second to arrive,
    /// ArrivalOrder[1] = 2 and Ranking[2] = 2.
    /// </summary>
    public void Racing_OnFinishLine(int nID, float fTime)
    {
        if (nID >= Arrived.Length)
            return;

        if (Arrived[nID])
            return;

        Arrived[nID] = true;

        ArrivalOrder[m_nArrivedCount] = nID;
        ArrivalRaceTime[m_nArrivedCount++] = fTime;

        Ranking[nID] = m_nArrivedCount;
    }

    /// <summary>
    /// False while the arrival array has not been created yet.
    /// </summary>
    public bool IsOneCarArrived()
    {
        if (Arrived != null)
        {
            int nCount = Arrived.Length;

            for (int i = 0; i < nCount; ++i)
            {
                if (Arrived[i])
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// False before the arrays exist, true only when every car has arrived.
    /// </summary>
    public bool AreAllCarsArrived()
    {
        if (Arrived != null)
        {
            int nCount = Arrived.Length;

            for (int i = 0; i < nCount; ++i)
            {
                if (!Arrived[i])
                    return false;
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Ranks cars that have not arrived by progress, behind those that have. Equal ratios are
    /// nudged up by 0.0001 in the caller's array so each key is unique. Example: ratios 0.5, 0.8,
    /// 0.2 sort as ids 2, 0, 1, giving Ranking[2] = 3, Ranking[0] = 2, Ranking[1] = 1.
    /// </summary>
    private void Racing_UpdateRanking(float[] distanceRatioArray, SortedList<float, int> sortedDistanceRatios)
    {
        sortedDistanceRatios.Clear();
        int nCarCount = Ranking.Count;

        for (int i = 0; i < nCarCount; ++i)
        {
            if (Arrived[i])
                continue;

            while (sortedDistanceRatios.ContainsKey(distanceRatioArray[i]))
            {
                distanceRatioArray[i] += 0.0001f;
            }

            sortedDistanceRatios.Add(distanceRatioArray[i], i);
        }

        IList<int> sortedDRValues = sortedDistanceRatios.Values;

        // Only as many entries as remaining cars are ranked, so arrived cars keep the rank set
        // when they crossed.
        for (int i = 0; i < nCarCount - m_nArrivedCount; ++i)
        {
            Ranking[sortedDRValues[i]] = nCarCount - i;
        }
    }

    /// <summary>
    /// Pauses the timer, stops the player's flying, shooting and sound, hides the HUD targeting and
    /// clears enemies, then waits for the HUD's ending message.
    /// </summary>
    IEnumerator EndOfRace()
    {
        phase = Phase.EndOfRace;

        timer.PauseTimer();

        yield return null;

        FF_CarGameplay playerCar = null;

        playerCar = playerObj.GetComponent<FF_CarGameplay>();

        if (playerCar != null)
        {
            if (playerCar.isFlying)
                playerCar.ChangeFlyingState(false);
            playerCar.StopShoots();
            playerCar.StopSFX();
        }

        if (hud != null)
        {
            hud.SetReticleVisible(false);
            hud.SetEnemyLockVisible(false);
        }
        
        if (GameSingleton.Instance.trafficManager != null)
        {
            GameSingleton.Instance.trafficManager.DestroyEnemies();
        }

        // Without a player car, life and precision are zero and the score data is empty.
        float fLife = (playerCar != null) ? playerCar.PlayerLife : 0.0f;
        EndScoreData data = (playerCar != null) ? playerCar.CurrentScoreData : new EndScoreData();
        float fPrecision = (playerCar != null) ? playerCar.ComputeShootPrecisionRatio() : 0.0f;
        
        if (hud != null)
        {
            // Ranking[0] - 1 is the player's arrival slot: a player who finished second reads
            // ArrivalRaceTime[1].
            yield return StartCoroutine(hud.ShowEndingMessage(ArrivalRaceTime[Ranking[0] - 1], fLife, data, fPrecision, m_CZCamera));
        }
    }

    /// <summary>
    /// Moves the visual with a speed factor falling linearly from 1 to 0 over fTimeMax, so halfway
    /// through it moves at half speed.
    /// </summary>
    IEnumerator EndOFRace_MoveAI(AIVisual visual, Vector3 v3Velocity, float fTimeMax)
    {
        float fTime = Time.time;

        while (Time.time - fTime < fTimeMax)
        {
            visual.transform.localPosition += v3Velocity
                    * Time.deltaTime
                    * Mathf.Lerp(1f, 0, (Time.time - fTime) / fTimeMax);

            yield return null;
        }
    }

    /// <summary>
    /// Returns a new empty list whatever the star counts are.
    /// </summary>
    List<string> ChangesInPlayerStats(int nbPlayerStars, int nNbStarsWin)
    {
        List<string> list = new List<string>();
        return list;
    }

    /// <summary>
    /// True only when the win crosses the upgrade's star threshold: with a threshold of 5, 4 stars
    /// plus 2 returns true, while 5 stars already returns false.
    /// </summary>
    private bool IsUpgradeRewardable(GameContext context, int nNbCurrentStar, int nNbStarAfterWin, int nCarName, int nUpgrade)
    {
        int nUpgradeStarCount = m_context.GetStarCountForUpgradeUnlockable(nCarName, nUpgrade);
        if (nNbCurrentStar < nUpgradeStarCount
            && nNbCurrentStar + nNbStarAfterWin >= nUpgradeStarCount)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Star tiers are nested: a tier is checked only if the one below passed, so the result is 0 to
    /// 3, or -1 without a race config.
    /// </summary>
    private int EndOfRace_ComputeGoals()
    {
        if (m_race != null)
        {
            if (CheckStarGoals(m_race.Star1Goals))
            {
                if (CheckStarGoals(m_race.Star2Goals))
                {
                    if (CheckStarGoals(m_race.Star3Goals))
                    {
                        return 3;
                    }
                    return 2;
                }
                return 1;
            }
            return 0;
        }
        return -1;
    }

    /// <summary>
    /// A null goal list fails and an empty one passes; checking stops at the first failed goal.
    /// </summary>
    private bool CheckStarGoals(Goal[] goals)
    {
        if (goals != null)
        {
            bool bRealGoalSucceeded = true;
            foreach (Goal goal in goals)
            {
                bRealGoalSucceeded &= CheckGoalSucceeded(goal);
                if (!bRealGoalSucceeded)
                {
                    break;
                }
            }
            return bRealGoalSucceeded;
        }
        return false;
    }

    /// <summary>
    /// Index 0 is the player; race time is read from its arrival slot. Goal types not listed fail.
    /// </summary>
    private bool CheckGoalSucceeded(Goal goal)
    {
        switch (goal.goal)
        {
            case RaceGoal.Ranking:
                return Ranking[0] <= goal.value;
            case RaceGoal.RaceTime:
                return ArrivalRaceTime[Ranking[0] - 1] <= goal.value;
            case RaceGoal.MaxCrashCount:
                return playerStats.CrashCount <= goal.value;
            case RaceGoal.TotalDriftCash:
                return playerStats.GetStats(Stats.Drift) >= goal.value;
            case RaceGoal.TotalJumpCash:
                return playerStats.GetStats(Stats.Jump) >= goal.value;
            case RaceGoal.TotalTruckCount:
                // The truck goal counts trucks by dividing truck cash by the configured cash per
                // truck: 1500 with 500 per truck counts as 3.
                return playerStats.GetStats(Stats.Truck) / GameSingleton.Instance.config.truckCash >= goal.value;
            case RaceGoal.TotalSmokeCash:
                return playerStats.GetStats(Stats.Smoke) >= goal.value;
            case RaceGoal.TotalStickCash:
                return playerStats.GetStats(Stats.Stick) >= goal.value;
            case RaceGoal.TotalDodgeCash:
                return playerStats.GetStats(Stats.Dodge) >= goal.value;
            case RaceGoal.SingleDriftCash:
                return playerStats.GetStats(Stats.LongestDrift) >= goal.value;
            case RaceGoal.SingleJumpCash:
                return playerStats.GetStats(Stats.nRewardCount) >= goal.value;
            case RaceGoal.TotalCash:
                return playerStats.GetCashGain() >= goal.value;
            case RaceGoal.PoliceWithoutCrash:
                return playerStats.PoliceAvoidedCount >= goal.value;
            default:
                return false;
        }
    }

    /// <summary>
    /// Counts 3, 2 and -1 snap the camera to fixed points in the player's local space and keep
    /// cutscene mode on; count 1 hands the camera back to the follow scripts. Other values do
    /// nothing.
    /// </summary>
    private void CameraCountDown(int nCount)
    {
        if (m_CameraSmooth == null)
        {
            return;
        }

        Transform camTransform = m_CameraSmooth.transform;
        Transform playerTransform = playerObj.transform;

        Vector3 v3InitPosition = Vector3.zero;
        Vector3 v3FinalPosition = Vector3.zero;
        Vector3 pos = new Vector3(0.0f, 1.5f, 5.0f);
        Vector3 pos2 = new Vector3(2.2f, 1.5f, 3.7f);
        Vector3 pos3 = new Vector3(2.71f, 1.5f, -0.35f);

        switch (nCount)
        {
            case -1:
                {
                    m_CameraSmooth.m_bCutScenePlaying = true;
                    v3InitPosition = camTransform.position;
                    v3FinalPosition = playerTransform.TransformPoint(pos);
                    StartCoroutine(CameraChangeTargetPosition(v3InitPosition, v3FinalPosition, 0.0f));
                    break;
                }
            case 3:
                {
                    m_CameraSmooth.m_bCutScenePlaying = true;
                    v3InitPosition = camTransform.position;
                    v3FinalPosition = playerTransform.TransformPoint(pos2);
                    StartCoroutine(CameraChangeTargetPosition(v3InitPosition, v3FinalPosition, 0.0f));
                    break;
                }
            case 2:
                {
                    m_CameraSmooth.m_bCutScenePlaying = true;
                    v3InitPosition = camTransform.position;
                    v3FinalPosition = playerTransform.TransformPoint(pos3);
                    StartCoroutine(CameraChangeTargetPosition(v3InitPosition, v3FinalPosition, 0.0f));
                    break;
                }
            case 1:
                {
                    m_CameraSmooth.m_bCutScenePlaying = false;
                    m_CameraSmooth.enabled = true;
                    m_CZCamera.CutScenePlaying = false;
                    m_CZCamera.enabled = true;
                    m_CZCamera.UpdateCamera();
                    m_CameraSmooth.ComputeCamera(1);
                    break;
                }
        }
    }

    /// <summary>
    /// With a duration of zero the loop is skipped and the camera jumps straight to the final
    /// point, facing the car's centre of mass.
    /// </summary>
    private IEnumerator CameraChangeTargetPosition(Vector3 v3InitPosition, Vector3 v3FinalPosition, float fDuration)
    {
        Transform cameraTransform = m_CameraSmooth.transform;
        float fTime = 0.0f;

        while (fTime < fDuration)
        {
            cameraTransform.position = Vector3.Slerp(v3InitPosition, v3FinalPosition, fTime / fDuration);

            cameraTransform.transform.LookAt(playerObj.GetComponent<lwCar_Control>().CenterOfMass, Vector3.up);

            fTime += Time.deltaTime;
            yield return null;
        }

        cameraTransform.position = v3FinalPosition;
        cameraTransform.transform.LookAt(playerObj.GetComponent<lwCar_Control>().CenterOfMass, Vector3.up);

        yield return null;
    }

    #endregion

    /// <summary>
    /// Race traffic factor, or 1 when no race config is loaded.
    /// </summary>
    public float GetTrafficFactor()
    {
        if (m_race != null)
        {
            return m_race.trafficFactor;
        }
        return 1.0f;
    }

    #region Crash management

    /// <summary>
    /// Ignores hits during a running cutscene or after the race ended; otherwise applies crash
    /// damage and plays the cutscene, with the other body when there is one.
    /// </summary>
    public void Crash(Transform playerTransform, Transform trafficCar, Vector3 contactPosition, Vector3 relativeVelocity, bool balanceEnergy)
    {
        if (!m_isPlayerExploding && phase != Phase.EndOfRace)
        {
            m_isPlayerExploding = true;

            FF_CarGameplay gameplay = playerObj.GetComponent<FF_CarGameplay>();
            gameplay.AddDamages(gameplay.DifficultyPreset.m_fCrashDamages);

            if (trafficCar != null)
            {
                StartCoroutine(CrashCutScenePhysX(playerTransform, trafficCar, contactPosition, relativeVelocity, balanceEnergy));
            }
            else
            {
                StartCoroutine(CrashCutScenePhysX(playerTransform, contactPosition, relativeVelocity));
            }
        }
    }

    /// <summary>
    /// Replays the impact in slow motion from the player's buffered state, then fades, respawns the
    /// player at a point computed before the replay, and restores time.
    /// </summary>
    private IEnumerator CrashCutScenePhysX(Transform playerTransform, Vector3 contactPosition, Vector3 relativeVelocity)
	{
		GameSingleton singleton = GameSingleton.Instance;
		Vector3 spawnPos;
		Quaternion spawnRot;
		
		// The respawn point is taken before the replay moves the car.
		singleton.dynamicRoad.GetValidSpawnAtForward(out spawnPos, out spawnRot);
		
		m_context.ScaleTime(0.1f);
		
		m_previousPhysXStep = Time.fixedDeltaTime;
		// The physics step is scaled by the new time scale, so physics keeps stepping as often per
		// real second: 0.02 at scale 0.1 becomes 0.002.
		Time.fixedDeltaTime *= Time.timeScale;
		
		float fWaited = 0f;
		Rigidbody playerRb = playerTransform.gameObject.rigidbody;
		FF_CarGameplay cargp = playerTransform.gameObject.GetComponent<FF_CarGameplay>();
		
		cargp.bUsedInCutScene = true;
		cargp.m_DodgingCollider = null;
		
		PathPoint playerpathpoint = GameSingleton.Instance.dynamicRoad.PlayerPathPoint;		
		// A sideways road vector pointing to the opposite side of the contact, relative to the
		// road point: a contact on the left gives the right vector.
		Vector3 LateralVector = -Mathf.Sign(Vector3.Dot(contactPosition - playerpathpoint.v3Position, playerpathpoint.v3Left)) * playerpathpoint.v3Left;
		
		
		m_CZCamera.CutScenePlaying = true;
		m_CameraSmooth.m_bCutScenePlaying = true;
		
		// The camera starts one normal above that side offset and rises to three normals over the
		// first half of the cutscene.
		Vector3 camFrom = contactPosition + 3.0f * LateralVector + playerpathpoint.v3Normal;
		Vector3 camTo   = contactPosition + 3.0f * LateralVector + playerpathpoint.v3Normal * 3.0f;
		
		m_CameraObj.transform.position = camFrom;
		
		// spring and hud fix
		m_CameraObj.transform.LookAt(contactPosition, Vector3.up);
		
		
		// build the previous frame's velocity
		playerRb.position = cargp.v3PrevFramePosition[2];
		playerRb.rotation = cargp.qPrevFrameRotation[2];
		
		playerRb.velocity = cargp.v3PrevFrameVelocity[2];
		playerRb.angularVelocity = cargp.v3PrevFrameAngularV[2];
		
		// After one physics step the car starts looking for the replayed hit.
		yield return new WaitForFixedUpdate();
		
		cargp.m_bIsSeekingReplayHit = true;
		
		GameObject SplinterParticles = null;
		
		float firstCutscenePart = m_fCutSceneDuration * 0.5f;
		
		bool explosionTriggered = false;
		
		// fWaited counts real seconds by undoing the time scale: a 0.0017 s frame at scale 0.1
		// adds 0.017 s. At scale zero it does not advance.
		while (fWaited < m_fCutSceneDuration)
		{
			if(Time.timeScale != 0.0f)
			{
				fWaited += Time.deltaTime / Time.timeScale;
			}

			// After the first half the ratio passes 1 and Vector3.Lerp clamps it, so the camera
			// stays at camTo.
			float ratio = fWaited / firstCutscenePart;
			
			m_CameraObj.transform.position = Vector3.Lerp(camFrom, camTo, ratio);
			
			// spring and hud fix
			m_CameraObj.transform.LookAt(contactPosition, Vector3.up);
			
			// On the first replayed hit only: an explosion at the first contact point, splinters,
			// and when grounded the car's velocity is cancelled and a flip torque applied.
			if(cargp.m_bReplayHit && !explosionTriggered)
			{
				Vector3 position = contactPosition;
				if(cargp.contacts != null)
					position = cargp.contacts[0].point;
				
				FF_ExplosionManager exploMng = GameSingleton.Instance.explosionManager;
				if (exploMng != null && !GameContext.NO_POOLS)
				{
					exploMng.AddExplosion(FF_ExplosionType.MISSILE, position);
				}
				
				SplinterParticles = GameContext.Instantiate(GameSingleton.Instance.assetHolder.GetSplinterPrefab()
					, cargp.transform.position + cargp.transform.forward + cargp.transform.up
					, cargp.transform.rotation);
				
				if (cargp.isGrounded)
				{
					// Relative speed 50 gives 500 * 10 = 5000 around local x; below 40 the value
					// turns negative and the torque reverses.
					float fTorquePower = 500f * (relativeVelocity.magnitude - 40f);
					
					playerRb.AddForce   (playerRb.velocity * -1.0f, ForceMode.VelocityChange);
					playerRb.AddTorque  (playerRb.transform.TransformDirection(new Vector3(fTorquePower, 0,0)), ForceMode.Impulse);
				}
				
				{
					m_context.ScaleTime(0.05f);
					
					// Re-derived from the saved step rather than the current one, so the step
					// stays matched to the new scale.
					Time.fixedDeltaTime = m_previousPhysXStep * Time.timeScale;
					
					// Caps elapsed time so at least one more real second of slow motion follows
					// the hit.
					fWaited = Mathf.Min(m_fCutSceneDuration - 1f, fWaited);
					
					lwCar_FX carfx = playerTransform.gameObject.GetComponent<lwCar_FX>();
					if(carfx != null)
						carfx.PlaySFX(CLIP.SLOW_MOTION);
				}
				
				explosionTriggered = true;
			}
			
			yield return null;
		}
		
		// Time is frozen while the screen fades out; the respawn runs at scale 0.1.
		m_context.ScaleTime(0.0f);
		
		yield return StartCoroutine(hud.FadeOut(m_fRespawnFadeDuration, Color.white));
		
		m_context.ScaleTime(0.1f);
		
		cargp.Respawn(spawnPos, spawnRot);
		
		yield return new WaitForFixedUpdate();
		
		cargp.m_bReplayHit = false;
		cargp.bUsedInCutScene = false;

		cargp.m_ReplayRigidbody = null;
		playerRb.velocity = Vector3.zero;
		playerRb.angularVelocity = Vector3.zero;
		
		m_isPlayerExploding = false;
		
		m_CZCamera.CutScenePlaying = false;
		m_CameraSmooth.m_bCutScenePlaying = false;
		
		if (SplinterParticles!= null)
			Destroy(SplinterParticles);
		
		m_context.ScaleTime(0.0f);
		
		yield return StartCoroutine(hud.FadeIn(m_fRespawnFadeDuration, Color.white));
		
		// Full speed resumes only after the fade in, and the saved physics step is restored with
		// the sentinel reset.
		m_context.ScaleTime(0.1f);
		m_context.ScaleTime(1.0f);
		
		Time.fixedDeltaTime = m_previousPhysXStep;
		m_previousPhysXStep = -1f;
		
		// Reapplies the HUD pause if the game was paused during the cutscene.
		if (GameContext.isPaused)
            hud.Pause();
	}

    /// <summary>
    /// Same replay as the solo version, but the other body is also rewound from its buffers and
    /// given gravity, more drag, a temporary joint anchor and, when balanceEnergy is set, a changed
    /// mass; all of these are restored around the respawn.
    /// </summary>
    private IEnumerator CrashCutScenePhysX(Transform playerTransform, Transform cutSceneObj, Vector3 contactPosition, Vector3 relativeVelocity, bool balanceEnergy)
	{
		m_context.ScaleTime(0.1f);

		m_previousPhysXStep = Time.fixedDeltaTime;
		Time.fixedDeltaTime *= Time.timeScale;

		Vector3 spawnPos;
		Quaternion spawnRot;
		GameSingleton.Instance.dynamicRoad.GetValidSpawnAtForward(out spawnPos, out spawnRot);
		
		float fWaited = 0.0f;
		Rigidbody playerRb = playerTransform.gameObject.rigidbody;
		Rigidbody otherRb = cutSceneObj.gameObject.rigidbody;
		FF_CarGameplay cargp = playerTransform.gameObject.GetComponent<FF_CarGameplay>();
		
		cargp.bUsedInCutScene = true;
		cargp.m_ReplayRigidbody = otherRb;
		
		ICutSceneable cutSceneable = cutSceneObj.GetComponent(typeof(ICutSceneable)) as ICutSceneable;
		
		PathPoint playerpathpoint = GameSingleton.Instance.dynamicRoad.PlayerPathPoint;		
		Vector3 LateralVector = -Mathf.Sign(Vector3.Dot(contactPosition - playerpathpoint.v3Position, playerpathpoint.v3Left)) * playerpathpoint.v3Left;
		
		m_CZCamera.CutScenePlaying = true;
		m_CameraSmooth.m_bCutScenePlaying = true;
		
		Vector3 camFrom = contactPosition + 2.0f * LateralVector + playerpathpoint.v3Normal;
		Vector3 camTo   = contactPosition + 2.0f * LateralVector + playerpathpoint.v3Normal * 3.0f;
		
		m_CameraObj.transform.position = camFrom;
		// spring and hud fix
		m_CameraObj.transform.LookAt(contactPosition, Vector3.up);
		
		// build the previous frame's velocity
		playerRb.position = cargp.v3PrevFramePosition[2];
		playerRb.rotation = cargp.qPrevFrameRotation[2];
		
		playerRb.velocity = cargp.v3PrevFrameVelocity[2];
		playerRb.angularVelocity = cargp.v3PrevFrameAngularV[2];
		
		// Saved here and restored only after the respawn.
		float otherOldMass = otherRb.mass;
		
		otherRb.position = cutSceneable.v3PrevFramePosition[2];
		otherRb.rotation = cutSceneable.qPrevFrameRotation[2];
		
		otherRb.velocity = cutSceneable.v3PrevFrameVelocity[2];
		otherRb.angularVelocity = cutSceneable.v3PrevFrameAngularV[2];
		
		float fOtherSpeed = cutSceneable.v3PrevFrameVelocity[2].magnitude;
		
		bool otherOrigUseGravity = otherRb.useGravity;
		otherRb.useGravity = true;
		
		Joint joint = cutSceneObj.gameObject.GetComponent<Joint>();
		Rigidbody jointBody = joint ? joint.connectedBody : null;
		
		// The joint is moved onto the free cutscene mass, set to the joint object's pose and
		// velocity, for the length of the cutscene.
		if(joint)
		{
			m_CutsceneMass.transform.position		= joint.transform.position;
			m_CutsceneMass.transform.rotation		= joint.transform.rotation;
			m_CutsceneMass.rigidbody.velocity		= otherRb.velocity;
			m_CutsceneMass.rigidbody.angularVelocity= otherRb.angularVelocity;
			
			joint.connectedBody = m_CutsceneMass.rigidbody;
		}
		
		float otherOrigDrag = otherRb.drag;
		float otherOrigAngularDrag = otherRb.angularDrag;
		// High angular drag damps the other body's spin during the replay.
		otherRb.drag = 0.5f;
		otherRb.angularDrag = 10f;
		
		// Sets the other mass so its kinetic energy is a quarter of the player's: a 1000 kg player
		// at 30 m/s and another at 10 m/s give 1000 * 900 / (100 * 4) = 2250. A zero velocity
		// leaves the mass alone, since it would divide by zero.
		if(balanceEnergy && otherRb.velocity.sqrMagnitude > 0.0f)
		{
			otherRb.mass = (playerRb.velocity.sqrMagnitude * playerRb.mass) / (otherRb.velocity.sqrMagnitude * 4.0f);
		}
		
		yield return new WaitForFixedUpdate();
		
		cargp.m_bIsSeekingReplayHit = true;
		
		GameObject SplinterParticles = null;
	
		float firstCutscenePart = m_fCutSceneDuration * 0.5f;
		
		bool explosionTriggered = false;
		
		while (fWaited < m_fCutSceneDuration)
		{
			if(Time.timeScale != 0.0f)
			{
				fWaited += Time.deltaTime / Time.timeScale;
			}

			float ratio = fWaited / firstCutscenePart;
			
			m_CameraObj.transform.position = Vector3.Lerp(camFrom, camTo, ratio);
			
			// spring and hud fix
			m_CameraObj.transform.LookAt(contactPosition, Vector3.up);
			
			if(cargp.m_bReplayHit && !explosionTriggered)
			{
				// The hit car's head and tail lights go off at impact.
				TrafficVisual[] visuals = cutSceneObj.GetComponents<TrafficVisual>();
				foreach(TrafficVisual visual in visuals)
				{
					visual.SetHeadLights(false);
					visual.SetTailLights(false);
				}
				
				Vector3 position = contactPosition;
				if(cargp.contacts != null)
					position = cargp.contacts[0].point;
				
				FF_ExplosionManager exploMng = GameSingleton.Instance.explosionManager;
				if (exploMng != null)
				{
					exploMng.AddExplosion(FF_ExplosionType.MISSILE, position);
				}
				
				SplinterParticles = GameContext.Instantiate(GameSingleton.Instance.assetHolder.GetSplinterPrefab()
					, cargp.transform.position + cargp.transform.forward + cargp.transform.up
					, cargp.transform.rotation);
				
				if (cargp.isGrounded)
				{
					float fTorquePower = 500f * (relativeVelocity.magnitude - 40f);
					playerRb.AddTorque(playerRb.transform.TransformDirection(new Vector3(fTorquePower, 0,0)), ForceMode.Impulse);
				}
				
				{
					m_context.ScaleTime(0.05f);
					
					Time.fixedDeltaTime = m_previousPhysXStep * Time.timeScale;
					
					fWaited = Mathf.Min(m_fCutSceneDuration - 1f, fWaited);
					
					lwCar_FX carfx = playerTransform.gameObject.GetComponent<lwCar_FX>();
					if(carfx != null)
						carfx.PlaySFX(CLIP.SLOW_MOTION);
				}
				
				explosionTriggered = true;
			}
			
			// Wheels keep spinning at the other body's pre-crash speed for the whole cutscene.
			foreach(TrafficVisual visual in cutSceneObj.GetComponents<TrafficVisual>())
			{
				visual.UpdateWheelsRotation(fOtherSpeed, 0f);
			}
			
			yield return null;
		}
		
		m_context.ScaleTime(0.0f);
		
		yield return StartCoroutine(hud.FadeOut(m_fRespawnFadeDuration, Color.white));
		
		m_context.ScaleTime(0.1f);
		
		cargp.Respawn(spawnPos, spawnRot);
		
		// The cutscene mass is parked at the origin, at rest, before the joint goes back to its
		// original body.
		if(joint)
		{
			m_CutsceneMass.transform.position = Vector3.zero;
			m_CutsceneMass.transform.rotation = Quaternion.identity;
			m_CutsceneMass.rigidbody.velocity = Vector3.zero;
			m_CutsceneMass.rigidbody.angularVelocity = Vector3.zero;
			
			joint.connectedBody = jointBody;	// back on its own body: an enemy car races on
		}
		
		otherRb.useGravity = otherOrigUseGravity;
		otherRb.drag = otherOrigDrag;
		otherRb.angularDrag = otherOrigAngularDrag;
		
		yield return new WaitForFixedUpdate();
		
		cargp.m_bReplayHit = false;
		cargp.bUsedInCutScene = false;
		
		cargp.m_ReplayRigidbody = null;
		playerRb.velocity = Vector3.zero;
		playerRb.angularVelocity = Vector3.zero;
		
		m_isPlayerExploding = false;
		
		m_CZCamera.CutScenePlaying = false;
		m_CameraSmooth.m_bCutScenePlaying = false;
		
		if (SplinterParticles!= null)
			Destroy(SplinterParticles);
		
		// Restore other mass... weird
		otherRb.mass = otherOldMass;
		cutSceneable.bUsedInCutScene = false;
		
		m_context.ScaleTime(0.0f);
		
		yield return StartCoroutine(hud.FadeIn(m_fRespawnFadeDuration, Color.white));
		
		m_context.ScaleTime(1.0f);
		
		Time.fixedDeltaTime = m_previousPhysXStep;
		m_previousPhysXStep = -1f;
		
		if (GameContext.isPaused)
            hud.Pause();
	}

    /// <summary>
    /// Multiplayer only, and only before the end of race: every coroutine on this object stops,
    /// including the Start chain and any cutscene. A saved physics step is then restored by
    /// OnDestroy when the menu loads.
    /// </summary>
    private void GoBackToMenuOnDisconnection()
    {
        if (phase != Phase.EndOfRace && m_context.netRcpMsg != null)
        {
            // Stop remaining coroutines
            StopAllCoroutines();

            m_context.DestroyConcurrentData();
            m_context.DestroyNetworkObject();

            m_context.m_bIsInDeconnection = true;

            m_context.Application_LoadLevel("menu");

            if (!Application.isEditor)
            {
                Screen.showCursor = true;
            }
        }
    }

    /// <summary>
    /// Unity's legacy networking sends this message on the server when a client leaves.
    /// </summary>
    void OnPlayerDisconnected(NetworkPlayer player)
    {
        GoBackToMenuOnDisconnection();
    }

    /// <summary>
    /// Unity's legacy networking sends this message on a client when its server connection ends.
    /// </summary>
    void OnDisconnectedFromServer(NetworkDisconnection info)
    {
        GoBackToMenuOnDisconnection();
    }

    #endregion

    // Enums
    public enum Phase
    {
        /// <summary>
        /// None lasts until Init starts; the later values are set in the order Start runs its
        /// stages, with Racing set by both DoCountDown and Racing.
        /// </summary>
        None = 0,
        Initialization,
        LaunchCar,
        CountDown,
        Racing,
        EndOfRace
    }
}
