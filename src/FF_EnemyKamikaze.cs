/*
 * Kamikaze enemy that waits until the player is within its detection range and then dives. During
 * the dive its speed cap eases from its forward maximum down to its reverse speed over the state
 * duration, while it matches the player's flying height and lane position. It destroys itself once
 * it falls more than 2 units behind the player along the path. CreateAIBrain overwrites the
 * default tuning values with the preset's values.
 */
using UnityEngine;

public class FF_EnemyKamikaze : FF_EnemyBase
{
    enum EnemyKamikazeState
    {
        START,
        DIVE,
        END,

        COUNT
    };

    // state
    EnemyKamikazeState m_state = EnemyKamikazeState.START;

    // properties
    float m_fSwitchStateRange = 10000f;
    float m_fDeceleratingDuration = 3f;
    float m_fLaneSpeed = 8f;
    float m_fMinSpeed = -40f;
    float m_fMaxSpeed = 60f;

    // chase
    float m_fDiveStartTime = 1f;

    protected override void Start()
    {
        base.Start();

        m_type = FF_EnemyType.KAMIKAZE;
		SetSkirtObstacles(!GameContext.LOW_PLATFORM);
    }

    public override void CreateAIBrain()
    {
        base.CreateAIBrain();

        // Stored squared so it can be compared directly with sqrMagnitude; a detect range of 100
        // gives the default 10000.
        m_fSwitchStateRange = m_enemyPreset.m_fDetectRange * m_enemyPreset.m_fDetectRange;
        m_fDeceleratingDuration = m_enemyPreset.m_fStateDuration;
        m_fLaneSpeed = m_enemyPreset.m_fLaneSpeed;
        m_fHeightSpeed = m_enemyPreset.m_fHeightSpeed;
        m_fMinSpeed = m_enemyPreset.m_fReverseSpeed;
        m_fMaxSpeed = m_enemyPreset.m_fMaxSpeed;
    }

    protected override void Update()
    {
        base.Update();

        // Manage state
        if (m_visualTransform != null)
            UpdateState();
    }

    void UpdateState()
    {
        if (m_visualTransform != null)
        {
            switch (m_state)
            {
                case EnemyKamikazeState.START:
                    Vector3 v3PlayerApart = (this.m_interpolateRoot.position - m_playerCar.m_interpolateRoot.position);
                    if (v3PlayerApart.sqrMagnitude < m_fSwitchStateRange)
                    {
                        m_fDiveStartTime = Time.time;
						// Obstacle skirting is turned off for the whole dive.
						SetSkirtObstacles(false);
                        m_state = EnemyKamikazeState.DIVE;
                    }
                    break;

                case EnemyKamikazeState.DIVE:
                    // Mathf.Lerp clamps its factor to 0..1. With max 60, reverse -40 and duration
                    // 3, the cap is 10 at 1.5 s into the dive and stays at -40 from 3 s on. The
                    // value is in meters and is converted to path units.
                    m_aiBrain.SetMaxSpeed(Mathf.Lerp(m_fMaxSpeed, m_fMinSpeed, (Time.time - m_fDiveStartTime) / m_fDeceleratingDuration) * GameSingleton.Instance.pathAdapter.meter2VisualPathIndex);
                    CloseInHeight(m_playerCar.FlyingHeight);
                    ChangeLaneIndex(GetPlayerPosition().x, m_fLaneSpeed);

                    // Ends the enemy once its steering z is more than 2 below the player's; END
                    // has no case, so nothing further runs.
                    if (m_aiBrain.Steering.Position.z - GetPlayerPosition().z < -2f)
                    {
                        m_state = EnemyKamikazeState.END;
                        Destroy();
                    }
                    break;
            }
        }
    }

    public override void Explode()
    {
        base.Explode();
    }
}
