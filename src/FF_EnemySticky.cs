/*
 * Ground enemy that waits until the player is inside its detection range. It then raises its speed
 * cap, matches the player's speed and fires bullets at the player for the chase duration, after
 * which it stops firing and drops to a lower cap for good. CreateAIBrain reads the preset values,
 * attaches and configures a bullet shooter on the interpolation root, and collects the wheels.
 * Update spins the wheels every frame.
 */
using UnityEngine;

public class FF_EnemySticky : FF_EnemyBase
{
    enum EnemyStickyState
    {
        START,
        STICKING,
        END,

        COUNT
    };

    const int m_nWheelCount = 4;

    // state
    EnemyStickyState        m_state = EnemyStickyState.START;
    Transform[]             m_wheelsTrArray;

    // properties
    float m_fSwitchStateRange = 4225f;
    float m_fFireDamage = 0.02f;
    float m_fFireDelay = 0.2f;
    float m_fFireSpeed = 300f;
    float m_fFireMagnetization = 1f;
    float m_fFirePrecision = 0.8f;

    // chase
    float m_fChaseDuration = 10f;
    float m_fChaseStartTime = -1f;


    protected override void Start()
    {
        base.Start();
        // Forced to zero; the factory also skips the data height for this type.
        m_fHeightOnRoad = 0f;
        m_type = FF_EnemyType.STICKY;
		SetSkirtObstacles(!GameContext.LOW_PLATFORM);
    }

    public override void CreateAIBrain()
    {
        base.CreateAIBrain();

        m_fSwitchStateRange = m_enemyPreset.m_fDetectRange * m_enemyPreset.m_fDetectRange;
        m_fChaseDuration = m_enemyPreset.m_fStateDuration;
        if (m_shootPreset != null)
        {
            m_fFireDamage = m_shootPreset.m_fFireDamage;
            m_fFireDelay = m_shootPreset.m_fFireDelay;
            m_fFireSpeed = m_shootPreset.m_fFireSpeed;
            m_fFireMagnetization = m_shootPreset.m_fFireMagnetization;
            m_fFirePrecision = m_shootPreset.m_fFirePrecision;
        }

        // The shooter lives on m_interpolateRoot, so that root must exist when the brain is
        // created. It allows up to 5 shots on the "EnemyShoot" layer, fired from one unit up.
        m_shoots = m_interpolateRoot.gameObject.AddComponent<FF_ShootsBase>();
        if (m_shoots != null)
        {
            m_shoots.m_type = FF_ShootType.BULLET;
            m_shoots.m_nShootCountMax = 5;
            m_shoots.m_sShootLayerName = "EnemyShoot";
            m_shoots.m_v3ShootOffset = Vector3.up;
            m_shoots.m_shootPreset = m_shootPreset;
            m_shoots.m_fShootDamage = m_fFireDamage;
            m_shoots.m_fShootDelay = m_fFireDelay;
            m_shoots.m_fShootSpeed = m_fFireSpeed;
            m_shoots.m_fShootMagnetization = m_fFireMagnetization;
            m_shoots.m_fShootPrecision = m_fFirePrecision;

            m_shoots.m_shootPrefab = FF_ShootPrefab.BULLET_ENEMY;
            m_shoots.m_shootSource = FF_ShootSource.ENEMY;
            m_shoots.m_ownerObj = this.gameObject;
            m_shoots.m_shootCbk = OnBulletShooted;
        }

        // Each direct child of m_interpolateRoot is taken as a wheel, in order, so at most four
        // children are expected.
        m_wheelsTrArray = new Transform[m_nWheelCount];
        int nWheelIdx = 0;
        foreach (Transform wheel in m_interpolateRoot)
        {
            m_wheelsTrArray[nWheelIdx] = wheel;
            ++nWheelIdx;
        }
    }

    protected override void Update()
    {
        base.Update();

        // Manage state
        if (m_visualTransform != null)
        {
            UpdateState();

            // Update firing
            if (m_state == EnemyStickyState.STICKING)
            {
                if (m_shoots != null)
                {
                    // The target is recomputed every frame so bullets follow the player's current
                    // position.
                    m_shoots.m_v3ShootTarget = ComputePlayerTarget();
                }
                
                if (m_aiBrain != null)
                {
                    m_aiBrain.SetSpeed(GetPlayerSpeed());
                }
            }

            // Update wheel rotation
            foreach (Transform wheelTr in m_wheelsTrArray)
            {
                if (wheelTr != null)
                {
                    // Rotation comes from absolute time, 600 degrees per second about x, which
                    // keeps all wheels in the same phase.
                    wheelTr.localRotation = Quaternion.Euler(Time.time * 600f, 0f, 0f);
                }
            }
        }
    }

    void UpdateState()
    {
        // Detection only runs while a shooter exists and the preset HP is above zero; otherwise
        // the enemy stays in START.
        if (m_state == EnemyStickyState.START && 
             m_shoots != null &&
             m_enemyPreset.m_fHP > 0)
        {
            Vector3 v3PlayerApart = (this.m_interpolateRoot.position - m_playerCar.m_interpolateRoot.position);
            float fPlayerApart = v3PlayerApart.sqrMagnitude;
            if (fPlayerApart < m_fSwitchStateRange)
            {
                m_fChaseStartTime = Time.time;
                m_shoots.SetActive(true);
                m_aiBrain.SetMaxSpeed(200f);
                m_state = EnemyStickyState.STICKING;
            }
        }
        else if (m_state == EnemyStickyState.STICKING &&
             Time.time >= m_fChaseStartTime + m_fChaseDuration)
        {
            m_shoots.SetActive(false);
            m_aiBrain.SetMaxSpeed(60f);
            m_state = EnemyStickyState.END;
            m_fChaseStartTime = -1f;
        }
    }

    void OnBulletShooted(FF_Shoot shoot)
    {
        // Plays the bullet sound for each shot through the shooter's callback.
        PlaySFX(CLIP.SHOOT_BULLET, 1.2f);
    }
}
