/*
 * Shared vocabulary for the game: enums name sound clips, cheat codes, menus, tracks, upgrades,
 * weapons, pickups and quality tiers. Delegates and interfaces fix the shapes that asset loaders,
 * UI controls, sprites, traffic AI and radar listeners must match. Nothing here runs on its own.
 * Most enums number their members from 0 in declaration order and end with a Count-style member
 * equal to how many members came before it, so inserting or reordering a member shifts the value
 * of every later one.
 */
using System;
using UnityEngine;

/// <summary>
/// Shares its first five names and values with Std_QualityLevel but has no Fantastic, so its Count
/// is 5 while Std_QualityLevel.Count is 6; the two can't be cast one to the other at the top tier.
/// </summary>
public enum Android_QualityLevel
{
	Fastest,
	Fast,
	Simple,
	Good,
	Beautiful,
	Count
}

/// <summary>
/// Has the same signature as LoadAssetDelegate but is a distinct type: a method group converts to
/// either, yet an instance of one can't be assigned to a variable of the other.
/// </summary>
public delegate UnityEngine.Object AssetLoaderDelegate(string path, Type type);

public enum BarMode
{
	None,
	BrakeLights,
	Sticker,
	Upgrade,
	Lang
}

public enum BrakeLightsType
{
    LINES,
    POINTS,
    RADIUS,
    TRIANGLES,
    SPHERE,
    HEARTS,
    Count
};

public enum BumperElements
{
	FIRE,
	FORGET,
	AND,
	TITLE_ON,
	SUB_OFF,
	SUB_ON,
	Count
}
/// <summary>
/// Each value is its position counted from BOOST_BEGIN at 0, so DAMAGE_ALARM is 52 and nClipCount
/// is 53.
/// </summary>
public enum CLIP
{
	BOOST_BEGIN,
	BOOST_LOOP,
	BOOST_END,
	DRIFT,
	COL_CAR,
	COL_TUN,
	COL_WAL,
	COL_OBS,
	UNUSED_08,
	UNUSED_09,
	UNUSED_10,
	UNUSED_11,
	LANDING,
	GEARS,
	TUNNEL_IN,
	SLOW_MOTION,
	REVERB,
	WIND,
	FRICTION,
	MOTOR_LOW,
	MOTOR_MED,
	MOTOR_COM,
	BRAKE,
	SUCTION,
	EXPLO_ENEMY1,
	EXPLO_ENEMY2,
	EXPLO_ENEMY3,
	EXPLO_ENEMY4,
	UNUSED_02,
	UNUSED_03,
	UNUSED_04,
	UNUSED_05,
	UNUSED_06,
	UNUSED_07,
	SHOOT_BULLET,
	SHOOT_MISSILE,
	SHOOT_BOMB,
	EXPLO_BULLET,
	EXPLO_MISSILE,
	EXPLO_BOMB,
	UNUSED_00,
	TELEPORT,
	TELEPORT_END,
	MISSILE_SEARCH,
	MISSILE_FIND,
	MISSILE_LOCKED,
	MISSILE_NOMORE,
	COLLECTIBLE_PICKUP,
	WINGS_OPEN,
	WINGS_CLOSE,
	START_FLIGHT,
	OVERHEAT,
	DAMAGE_ALARM,
	nClipCount
};

public enum CLIP_AMBIANCE
{
	WASTELANDS,
	CITY,
	UNITY,
	Count
};

/// <summary>
/// Values follow declaration order, not the number in a name: ITERATE2 is 29, ITERATE3 is 30,
/// ITERATE5 is 31 and ITERATE4 is 32, and Count comes to 90.
/// </summary>
public enum CheatCodeType
{
	HEART_BRAKELIGHTS,
	VERSION,
	SHOW_FPS,
	MENU_BKG,
	MENU_LIGHT0,
	MENU_LIGHT1,
	MENU_CAR,
	MENU_FOG,
	UNLOCK_ALL,
	INVULNERABLE,
	MAP_NEXT,
	VSYNCH,
	FPS_NO,
	FPS10,
	FPS15,
	FPS20,
	FPS25,
	FPS30,
	FPS50,
	FPS60,
	FPS100,
	PHYSIC10,
	PHYSIC15,
	PHYSIC20,
	PHYSIC25,
	PHYSIC30,
	PHYSIC50,
	PHYSIC60,
	PHYSIC100,
	ITERATE2,
	ITERATE3,
	ITERATE5,
	ITERATE4,
	ITERATE6,
	ITERATE7,
	ITERATE8,
	ITERATE9,
	TIMESCALE1,
	TIMESCALE2,
	TIMESCALE5,
	TIMESCALE05,
	BLUR,
	NO_JERKS,
	TELEPORT,
	TELEPORT_TO_BOSS,
	DAMAGE_BOSS,
	KILL_BOSS,
	EXPLODE,
	WINBOSS,
	WINSTAR,
	GAIN_POINTS,
	GAIN_MISSILES,
	GAIN_LIFE,
	GAIN_SHOOT,
	GARBAGE_COLLECTOR,
	MEMORY_INFO,
	NO_RANGE_EXPLOSION,
	NO_DECORS,
	NO_PROPS,
	NO_POOLS,
	NO_HUD,
	NO_CAR,
	NO_ENEMIES,
	NO_OBSTACLES,
	NO_BONUS,
	NO_SHOOTS,
	NO_FX,
	NO_ROAD,
	NO_MUSIC,
	NO_SFX,
	NO_SEGMENT,
	NO_CONFIG,
	NO_SKIDMARK,
	NO_PRELOAD,
	NO_ALL,
	NOTHING,
	TEST_LANGS,
	TEST_SCORE,
	TEST_SHOWLEADERBOARD,
	TEST_INPUTS,
	TUNING,
	LOW_MESHES,
	DONT_MOVE,
	IPHONE4,
	FREEMIUM,
	FREEMID,
	FREEMTESTGP,
	FREEMCONSUME,
	FREEMTEST,
	CHARTBOOST,
	Count
};

public enum Conflict
{
	WASTELAND,
	ALPINE,
	DESERT,
	LASVEGAS,
	OLDCITY,
	SNOW,
	MARS,
	CASINO,
	PARC,
	BOSS2,
	Count
};

public enum ConflictState
{
	LOCKED,
	NEXT,
	WIN,
	STAR,
	Count
};

public enum DifficultyLevel
{
	EASY,
	NORMAL,
	HARD,
	Count
};

public delegate void EZDragDropDelegate(EZDragDropParams parms);

public enum EZDragDropEvent
{
	Begin,
	Update,
	DragEnter,
	DragExit,
	Cancelled,
	CancelDone,
	Dropped
}

/// <summary>
/// The pointer data is passed by ref, so changes a handler makes to the POINTER_INFO struct are
/// seen by the caller, and the struct isn't copied for each handler call.
/// </summary>
public delegate void EZInputDelegate(ref POINTER_INFO ptr);

public delegate void EZKeyboardCommitDelegate(IKeyFocusable control);

public delegate void EZValueChangedDelegate(IUIObject obj);

/// <summary>
/// Being a struct, assigning or passing it copies both the float value and the int score, so
/// changing a copy leaves the original unchanged.
/// </summary>
public struct EndScoreByTypeData
{
	public float fValue;
	public int nScore;
};

public enum EndScoreType
{
	PLAYERLIFE,
	MISSILES,
	ENEMIES,
	OBSTACLES,
	BONUS,
	DISTANCE,
	PRECISION,
	Count
};

public enum FF_CollectibleLevel
{
	LEVEL1,
	LEVEL2,
	LEVEL3,
	Count
};

/// <summary>
/// Grouped as three levels each of LIFE (0 to 2), MISSILE (3 to 5) and POINT (6 to 8), then SHOOT
/// at 9 and Count at 10. The kinds come in a different order from FF_CollectibleType, where LIFE is
/// 1: type * 3 + level gives 1 * 3 + 0 = 3 for LIFE at LEVEL1, and 3 here is MISSILE1, not LIFE1.
/// </summary>
public enum FF_CollectiblePoolType
{
	LIFE1,
	LIFE2,
	LIFE3,
	MISSILE1,
	MISSILE2,
	MISSILE3,
	POINT1,
	POINT2,
	POINT3,
	SHOOT,
	Count
};

public enum FF_CollectibleType
{
    POINT,
    LIFE,
    MISSILE,
    SHOOT,
    Count
};

public enum FF_EnemyType
{
	MOVING,
	STICKY,
	TELEPORTING,
	BOMBER,
	KAMIKAZE,
	BOSS,
	Count
};

public enum FF_ExplosionSource
{
	ENEMY,
	SHOOT,
	OBSTACLE,
	Count
};

// Les joueurs non concernés ne prennent pas de dégats des projectiles d'un autre joueur.
public enum FF_ExplosionTarget : byte
{
	/// <summary>
	/// Each member is its own bit, so targets combine with a bitwise OR: ENEMY | PLAYER is 3, and a
	/// mask m includes players when (m &amp; PLAYER) != 0. The byte base leaves room for eight such
	/// bits.
	/// </summary>
	ENEMY = 1,// => 2^0 = 1   // Si oui, on ajoute 1
	PLAYER = 2,// => 2^1 = 2  // Si oui, on ajoute 2
};

public enum FF_ExplosionType
{
	BULLET,
	MISSILE,
	BOMB,
	ENEMY,
	RANGE,
	APPEAR,
	BULLET_BONUS,
	BULLET_ENEMY,
	Count
};

public enum FF_ObstacleAlign
{
	CENTER,
	LEFT,
	RIGHT,
	Count
};

public enum FF_ObstacleType
{
	BARRIER,
	MINE,
	BARRELS,
	CAR,
	TANKTRUCK,
	CONTAINER,
	HIGHWAY_BB_FULL,
	HIGHWAY_BB_SIDE,
	BOSSMINE,
	Count
};

/// <summary>
/// Holds only references, so copying this struct gives a second handle to the same GameObject,
/// emitter and collider, not new objects.
/// </summary>
[Serializable]
public struct FF_Shoot
{
	public GameObject m_shootObj;
	public ParticleEmitter m_smokeEmitter;
	public FF_ShootCollider m_collider;

}

public enum FF_ShootMesh
{
	BULLET,
	MISSILE,
	Count
};

public enum FF_ShootPrefab
{
	BULLET_PLAYER,
	BULLET_PLAYER_BONUS,
	BULLET_ENEMY,
	MISSILE,
	Count
};

public enum FF_ShootSource
{
	PLAYER,
	ENEMY,
	Count
};

public enum FF_ShootType
{
	BULLET,
	MISSILE,
	BOMB,
	Count
};

public enum FF_TextEffectType
{
	DAMAGES,
	LIFE,
	MISSILES,
	POINTS,
	SHOOT,
	Count
};

public enum FollowDirection
{
	/// <summary>
	/// The values are signs, so multiplying a step by (int)direction moves along or against the
	/// path: a step of 2 becomes 2 or -2.
	/// </summary>
	Forward = 1,
	Back = -1,
};

public delegate string GUIDFromPathDelegate(string guid);

public enum GameCenterIdx
{
	GC_CAREER_FINISHED,
	GC_ALL_CARS,
	GC_ALL_UPGRADES,
	GC_ALL_PAINTINGS,
	GC_LOT_OF_CASH,
	GC_ALL_FREERUN_WINNED,
	GC_BIG_DRIFT,
	GC_LOT_OF_SMOKES,
	GC_LOT_OF_DODGES,
	GC_BIG_JUMP,
	GC_BACK_TRACK,
	GC_HIGH_SPEED,
	GC_LOT_OF_CRASH,
	GC_WINNER1,
	GC_WINNER2,
	GC_LOOSER,
	GC_POLICE_WITHOUT_CRASH,
	GC_ALL_STARS_IN_CAREER,
	GC_BOOST_KIT_BY_RUN,
	GC_BOOST_KIT_TOTAL,
	GC_DISTANCE1,
	GC_DISTANCE2,
	GC_DISTANCE3,
	GC_DRIFT1,
	GC_DRIFT2,
	GC_DRIFT3,
	GC_JUMP1,
	GC_JUMP2,
	GC_JUMP3,
	GC_BONUS_TRUCK,
	GC_TIME_ADVANCE1,
	GC_TIME_ADVANCE2,
	GC_TIME_LATE1,
	GC_TIME_LATE2,
	Count
};

public enum GarageCategory
{
	UPGRADE,
	PAINTING,
	BRAKELIGHTS,
	Count
};

public delegate string GetAssetPathDelegate(UnityEngine.Object asset);

/// <summary>
/// Instance is read-write while Speed and GlobalPathIndex are read-only, so through this interface
/// path progress changes only via UpdateGlobalPathIndex.
/// </summary>
public interface IAI {
	TrafficInstance Instance { get;  set; }
	float Speed { get; }
	float GlobalPathIndex { get; }
	void SetTrafficBubble(TrafficBubble bubble);
	void UpdateGlobalPathIndex();
}

public interface ICutSceneable
{
	bool bUsedInCutScene { get; set; }
	Vector3[] v3PrevFrameVelocity { get; }
	Vector3[] v3PrevFrameAngularV { get; }
	Vector3[] v3PrevFramePosition { get; }
	Quaternion[] qPrevFrameRotation { get; }
}

/// <summary>
/// prev and next are typed as T, letting an implementer link to its own type directly without
/// casts, the same shape ISpriteAnimatable declares for itself.
/// </summary>
public interface IEZLinkedListItem<T>
{
	T prev { get; set; }

	T next { get; set; }
}

public interface IGUIScriptSelector
{
	MonoBehaviour DrawScriptSelection(MonoBehaviour script, ref string method);
}

public interface IKinematic
{
	Vector3 kinematicVelocity { get; }
}

public interface IRadarReceiver
{
	void OnRadarEnter(Collider other, Radar sender);
	void OnRadarExit(Collider other, Radar sender);
	void OnRadarStay(Collider other, Radar sender);
}

/// <summary>
/// UnityEngine.Object already has a public read-write name property, so a MonoBehaviour
/// implementing this interface gets that member without extra code.
/// </summary>
public interface IRadioButton
{
	// Properties
	bool Value { get; set; }
	string name { get; set; }
}

/// <summary>
/// Aggregate is handed the path, load and GUID converters as delegates rather than choosing them
/// itself. Because errString is an out parameter, every implementation of GetPackedMaterial must
/// assign it on every return path.
/// </summary>
public interface ISpriteAggregator
{
	void Aggregate(PathFromGUIDDelegate guid2Path, LoadAssetDelegate load, GUIDFromPathDelegate path2Guid);
	Texture2D[] SourceTextures { get; }
	CSpriteFrame[] SpriteFrames { get; }
	Material GetPackedMaterial(out string errString);
	CSpriteFrame DefaultFrame { get; }
	void SetUVs(Rect uvs);
	GameObject gameObject { get; }
	bool DoNotTrimImages { get; }
}

public interface ISpriteAnimatable {
	bool StepAnim(float time);
	ISpriteAnimatable prev { get; set; }
	ISpriteAnimatable next { get; set; }
}

public interface ISpriteMesh {
	SpriteRoot sprite { get; set; }
	Texture texture { get; }
	Material material { get; }
	Vector3[] vertices { get; }
	Vector2[] uvs { get; }
	Vector2[] uvs2 { get; }
	bool UseUV2 { get; set; }
	void Init();
	void UpdateVerts();
	void UpdateUVs();
	void UpdateColors( Color color );
	void Hide( bool tf );
	bool IsHidden();
}

public interface ISpritePackable
{
	GameObject gameObject { get; }
	TextureAnim[] States { get; set; }
	SpriteRoot.ANCHOR_METHOD Anchor { get; }
	Color Color { get; set; }
	bool SupportsArbitraryAnimations { get; }
}

public interface IUIContainer : IEZDragDrop, IUIObject
{
	void AddChild(GameObject go);
	void RemoveChild(GameObject go);
	void AddSubject(GameObject go);
	void RemoveSubject(GameObject go);
}

public interface IUseCamera
{
	void SetCamera();
	void SetCamera( Camera c );

	Camera RenderCamera { get; set; }
}

public struct KEYBOARD_INFO
{
	public iPhoneKeyboardType type;
	public bool autoCorrect;
	public bool multiline;
	public bool secure;
	public bool alert;
	public bool hideInput;
	public int insert;
}

public enum LangID
{
	EN,
	FR,
	IT,
	GE,
	SP,
	Count// Always keep this as the last enum
};

public delegate UnityEngine.Object LoadAssetDelegate(string path, Type type);

/// <summary>
/// The two negative entries sit outside the run that starts at 0: TITLE is 0, MULTI is 5 and Count
/// is 6. Count therefore covers only the non-negative menus, and an array sized by it has no slot
/// for FROM_RACE or WORLDMAP.
/// </summary>
public enum MenuIndex
{
	FROM_RACE = -2,
    WORLDMAP = -1,
    TITLE,
	SOLO,
	RECORDS,
	GARAGE,
	OPTIONS,
	MULTI,
	Count
};

public enum Obstacle
{
	ConstructionPipe,
	TreeTrunk,
	Accident,
	Count
}

public delegate void OnEndCallback();

/// <summary>
/// None is 0, so a step multiplied by it becomes 0, while Forwards and Backwards give +1 and -1
/// like FollowDirection.
/// </summary>
public enum PathDirection
{
	None = 0,
	Forwards = 1,
	Backwards = -1
};

public delegate string PathFromGUIDDelegate(string path);

public enum PopBtn
{
	OK,
	BUY,
	CANCEL,
	Count
};

public enum Props
{
	Bush01,
	Cactus01,
	Cactus02,
	Cactus03,
	Palm01,
	Palm02,
	Palm03,
	Tree01,
	Tree02,
	Tree03,
	Tree04,
	Count
};

public enum RaceGoal {
	/// <summary>
	/// ATTENTION: Cet enum doit être ordonné dans l'ordre croissant de la difficulté des objectifs
	/// </summary>

	Ranking,
	RaceTime,
	MaxCrashCount,
	TotalDriftCash,
	TotalJumpCash,
	TotalTruckCount,
	TotalSmokeCash,
	TotalStickCash,
	TotalDodgeCash,
	SingleDriftCash,
	SingleJumpCash,
	TotalCash,

	// GC ONLY
	PoliceWithoutCrash
}

public enum RaceMode
{
	Career,
	FreeRun,
	Multi,
}

public enum RateCbk
{
	DO_RATE,
	DONT_RATE,
	RATE_LATER
};

public enum RoadBorderMaterial
{
	Sand,
	Concrete,
	DesertSand,
	Grass,
	Mountain,
	Snow,
	SandOutrun
};
public enum SFX
{
	Back,
	Volume,
	Spending,
	Warning,
	Validate,
	Rollover,
	LogoFlight,
	UpgradeCar,
	TunningCar,
	ChangeCar,
	Spray,
	JingleWin,
	JingleLose,
	CountDown,
	LogoCrash,
	Count
};
		
public enum SceneMode
{
	None,
	Logo,
	Menu,
	Race,
	Loading,
	Trailer,
	WorldMap,
	Intro,
	Outro,
    TestCompat
}

public enum StableHorizonType
{
	NONE			= 0,
	DIRECT			= 1,
	CONTINOUS		= 2,
	THRESHOLD		= 3,

	Count
};

/// <summary>
/// nRewardCount is 6, the number of members before it, and LongestJump reuses that value, so the
/// two compare equal. LongestDrift is 7 and nStatsCount is 8, so a 6-slot array covers Drift to
/// Truck and an 8-slot array also holds the two records.
/// </summary>
public enum Stats
{
	Drift,
	Smoke,
	Dodge,
	Jump,
	Stick,
	Truck,
	
	nRewardCount,
	LongestJump = nRewardCount,
	LongestDrift,
	
	nStatsCount
};

public enum Std_QualityLevel
{
	Fastest,
	Fast,
	Simple,
	Good,
	Beautiful,
	Fantastic,
	Count
}

public enum StickerType
{
	NORMAL,
	ORIGINAL,
	MILITARY,
	ONYX,
	DEATHRACE,
	Count
};

public enum TEXEL_ALIGN
{
	DONT_CHANGE,
	YES,
	NO
}

public enum TrackEnvironment
{
	None,
	Beach,
	City,
	Country,
	Desert,
	Mountain
}

/// <summary>
/// Ten members valued 0 to 9, the same range as TrackLevel.TRACK_01 to TRACK_10; unlike most enums
/// here it has no Count member.
/// </summary>
public enum TrackID
{
	City_1,
	Country_1,
	Mountain_1,
	Desert_1,
	Country_2,
	City_2,
	Beach_1,
	Moutain_2,
	Beach_2,
	Desert_2
};//10

public enum TrackLevel {
	TRACK_01,
	TRACK_02,
	TRACK_03,
	TRACK_04,
	TRACK_05,
	TRACK_06,
	TRACK_07,
	TRACK_08,
	TRACK_09,
	TRACK_10,
	
	Count
}

public enum UpgradeCategory
{
	WHEELRIMS,
	MOTOR,
	WINGS,
	BODY,
	Count
};

public enum UpgradeType
{
	RIMS,
	MOTOR,
	WINGS,
	BODY,
	Count
};

public enum WallMaterial
{
	Invisible,
	Slide
};

public enum eEndPointsMode
{
	AUTO,
	AUTOCLOSED,
	EXPLICIT
}

public enum eOrientationMode
{
	NODE,
	TANGENT
}

public enum eWrapMode
{
	ONCE,
	LOOP
}

public enum iOS_QualityLevel
{
	IPAD_3GS,
	IPHONE4,
	IPHONE4S,
	IPAD2,
	IPAD3,
	Count
}

public delegate void lwLanguageChangedDelegate();
public delegate void lwLanguageInitializedDelegate();
