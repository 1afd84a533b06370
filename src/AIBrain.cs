/*
 * Holds one opponent's difficulty tier and current tuning level, and passes speed settings on to
 * the required SteeringAI. Init sets the ID and resets the rank. It sets Difficulty, which reads
 * that tier's start and end levels from the game config. It then clamps the requested level into
 * that range, loads the level's data row, places the steering on the path and gives it a default
 * top speed. Difficulty must be assigned before Level, because the clamp reads the range that the
 * Difficulty setter fills in.
 */
using UnityEngine;
using UnitySteer.Helpers;

///
/// AI data for each level
///
[System.Serializable]
public class AIBrainLevelData {
    public float speedDelta;
    public float visibleCrashProbability;
    public float hiddenCrashProbabilityPlayerFirst;
    public float hiddenCrashProbabilityAIFirst;
    public int levelUpThreshold;
    public int levelDownThreshold;
    public int levelUpDeltaTime;
    public int levelDownDeltaTime;
}

[AddComponentMenu("Crazy Cars/AI/Brain")]
[RequireComponent(typeof(SteeringAI))]
public class AIBrain : MonoBehaviour
{
    DifficultyLevel m_difficulty;
    AIBrainLevelData m_currentData;
    /// <summary>
    /// -1 until Init assigns a level.
    /// </summary>
    int m_nCurrentLevel = -1;
    int m_nStartLevel;
    int m_nEndLevel;

    public float m_fDistanceToPlayer = -1.0f;

    public SpriteText positionText;

    public DifficultyLevel Difficulty {
        get {
            return m_difficulty;
        }

        private set {
            m_difficulty = value;
            GameConfig config = GameSingleton.Instance.config;

            // The enum's integer value indexes two parallel config arrays; a difficulty whose
            // value is 1 reads AIDifficultyStartLevel[1] and AIDifficultyEndLevel[1].
            m_nStartLevel = config.AIDifficultyStartLevel[(int)value];
            m_nEndLevel = config.AIDifficultyEndLevel[(int)value];
        }
    }

    public int Level {
        get {
            return m_nCurrentLevel;
        }

        set {
            // The row is reloaded only when the level changes or no row is cached yet, so the
            // first assignment always loads data even if the number matches.
            if (m_nCurrentLevel != value || m_currentData == null) {
                m_nCurrentLevel = value;
                GameConfig config = GameSingleton.Instance.config;
                m_currentData = config.AIBrainLevels[value];
            }
        }
    }

    public SteeringAI Steering {
        get; private set;
    }

    /// <summary>
    /// Rank in the current race
    /// </summary>
    public int Rank {
        get; private set;
    }

    public int ID {
        get; private set;
    }
    
    void Awake()
    {
        Steering = GetComponent<SteeringAI>();
    }

    public void Init(int nID, DifficultyLevel difficulty, int nLevel, float fGlobalPathIndex, float fLaneIndex, float fHeight)
    {
        GameSingleton gs = GameSingleton.Instance;
        ID = nID;
        Rank = -1;
        Difficulty = difficulty;
        // With a tier range of 2..5, a requested level of 7 becomes 5 and a level of 0 becomes 2.
        Level = Mathf.Clamp(nLevel, m_nStartLevel, m_nEndLevel);
        Steering.InitInstance(fGlobalPathIndex, fLaneIndex, fHeight);
        // The default top speed is 40 scaled by the path adapter's meter2VisualPathIndex factor.
        Steering.MaxSpeed = 40f * gs.pathAdapter.meter2VisualPathIndex;	
	}

    void OnDestroy()
    {
        positionText = null;
        Steering = null;
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <param name="fMaxSpeed">Max speed.</param>
    public void SetMaxSpeed(float fMaxSpeed) {
        // Changes only the cap and leaves the current speed to the steering.
        Steering.MaxSpeed = fMaxSpeed;
    }

    /// <param name="fSpeed">Speed.</param>
    public void SetSpeed(float fSpeed)
    {
        // Setting both the cap and the current speed makes the car run at fSpeed at once instead
        // of accelerating toward it.
        Steering.MaxSpeed = fSpeed;
        Steering.Speed = fSpeed;
    }

    /// <returns>The player distance2 d.</returns>
    public float GetPlayerDistance2D() {
        // The result is the gap along world z only; it is positive when the player is ahead, for
        // example 150 - 120 = 30.
        IVehicle playerSteering = (IVehicle)(GameSingleton.Instance.gameState.playerObj.GetComponent(typeof(IVehicle)));
        if(playerSteering != null)
            return playerSteering.Position.z - Steering.Position.z;
        // Falls back to 1 when the player object has no IVehicle component.
        return 1.0f;
    }

}
