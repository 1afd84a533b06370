/*
 * Teleporting enemy that stays hidden until the player comes within detection range. It then
 * alternates between visible and hidden phases of equal length, moving to a random lane each time
 * it hides and firing one missile per visible phase after the fire delay. It matches the player's
 * speed and flying height throughout. Once the active duration has passed it hides, plays an
 * appear effect and destroys itself. The player can target it only while it is visible, and
 * Destroy makes it visible again before the base teardown.
 */
using UnityEngine;

public class FF_EnemyTeleporting : FF_EnemyBase
{
    enum EnemyTeleportingState
    {
        START,
        VISIBLE,
        INVISIBLE,
        END,

        COUNT
    };

    // state
    EnemyTeleportingState m_state = EnemyTeleportingState.START;
    /// <summary>
    /// Limits each visible phase to one missile; cleared when the enemy hides.
    /// </summary>
    bool m_bShot = false;

    // properties
    float m_fSwitchStateRange = 4225f;
    float m_fFireDamage = 0.06f;
    float m_fFireDelay = 1f;
    float m_fFireSpeed = 300f;
    float m_fFireMagnetization = 1f;
    float m_fFirePrecision = 1f;

    // chase
    public float m_fActiveDuration = 10f;
    float m_fVisibleDuration = 2f;
    float m_fActiveStartTime = -1f;
    float m_fVisibilityStartTime = -1f;

    protected override void Start()
    {
        base.Start();

        m_type = FF_EnemyType.TELEPORTING;
        // Starts hidden in a random lane, so nothing shows until the player is in range.
        SetRandomLaneIndex();
        SetSkirtObstacles(false);
        SetVisible(false);
    }

    public override void CreateAIBrain()
    {
        base.CreateAIBrain();

        m_fSwitchStateRange = m_enemyPreset.m_fDetectRange * m_enemyPreset.m_fDetectRange;
        m_fActiveDuration = m_enemyPreset.m_fStateDuration;
        // The action duration sets the length of both the visible and the hidden phases.
        m_fVisibleDuration = m_enemyPreset.m_fActionDuration;
        m_fHeightSpeed = m_enemyPreset.m_fHeightSpeed;
        if (m_shootPreset != null)
        {
            m_fFireDamage = m_shootPreset.m_fFireDamage;
            m_fFireDelay = m_shootPreset.m_fFireDelay;
            m_fFireSpeed = m_shootPreset.m_fFireSpeed;
            m_fFireMagnetization = m_shootPreset.m_fFireMagnetization;
            m_fFirePrecision = m_shootPreset.m_fFirePrecision;
        }

        m_shoots = m_interpolateRoot.gameObject.AddComponent<FF_ShootsBase>();
        if (m_shoots != null)
        {
            m_shoots.m_type = FF_ShootType.MISSILE;
            // Only one shot is allowed and the shooter's own delay is zero, because UpdateState
            // decides when to fire using m_fFireDelay and calls Shoot directly.
            m_shoots.m_nShootCountMax = 1;
            m_shoots.m_sShootLayerName = "EnemyShoot";
            m_shoots.m_v3ShootOffset = Vector3.up;
            m_shoots.m_shootPreset = m_shootPreset;
            m_shoots.m_fShootDamage = m_fFireDamage;
            m_shoots.m_fShootDelay = 0f;
            m_shoots.m_fShootSpeed = m_fFireSpeed;
            m_shoots.m_fShootMagnetization = m_fFireMagnetization;
            m_shoots.m_fShootPrecision = m_fFirePrecision;

            m_shoots.m_shootPrefab = FF_ShootPrefab.MISSILE;
            m_shoots.m_shootSource = FF_ShootSource.ENEMY;
            m_shoots.m_ownerObj = this.gameObject;
            m_shoots.m_shootCbk = OnMissileShooted;

            m_shoots.SetActive(false);
        }
    }

    protected override void Update()
    {
        base.Update();

        // Manage state
        if (m_playerCar != null)
        {
            UpdateState();
            CloseInHeight(m_playerCar.FlyingHeight);
        }
    }

    void UpdateState()
    {
        if (m_interpolateRoot != null)
        {
            FF_ExplosionManager explosionManager = GameSingleton.Instance.explosionManager;

            // The timeout is checked before the switch. For example, activation at 5 s with a
            // duration of 10 ends on the first frame after 15 s. The state becomes END, which has
            // no case below, so the switch does nothing that frame.
            if (m_fActiveStartTime >= 0f && 
                Time.time > m_fActiveStartTime + m_fActiveDuration)
            {
                m_state = EnemyTeleportingState.END;
                m_aiBrain.SetMaxSpeed(-10f);
                SetVisible(false);
                // Both times are reset to -1, so the timeout cannot fire again.
                m_fActiveStartTime = m_fVisibilityStartTime = -1f;
                PlaySFX(CLIP.TELEPORT_END, 1f);
                if (explosionManager != null)
                {
                    explosionManager.AddExplosion(FF_ExplosionType.APPEAR, m_interpolateRoot.position);
                }
                Destroy();
            }

            switch (m_state)
            {
                case EnemyTeleportingState.START:
                    Vector3 v3PlayerApart = (this.m_interpolateRoot.position - m_playerCar.m_interpolateRoot.position);
                    if (v3PlayerApart.sqrMagnitude < m_fSwitchStateRange)
                    {
                        m_aiBrain.SetMaxSpeed(200f);
                        SetVisible(true);
                        m_state = EnemyTeleportingState.VISIBLE;
                        m_fActiveStartTime = m_fVisibilityStartTime = Time.time;
                        PlaySFX(CLIP.TELEPORT, 1f);
                        if (explosionManager != null)
                        {
                            explosionManager.AddExplosion(FF_ExplosionType.APPEAR, m_interpolateRoot.position);
                        }
                    }
                    break;

                case EnemyTeleportingState.VISIBLE:
                    m_aiBrain.SetSpeed(GetPlayerSpeed());
                    // For example, visible from 20 s with a fire delay of 1 and a visible duration
                    // of 2: the missile fires at 21 s, the enemy hides at 22 s and reappears at 24
                    // s. If the fire delay is not shorter than the visible duration, that phase
                    // ends before it can fire.
                    if (!m_bShot && Time.time >= m_fVisibilityStartTime + m_fFireDelay)
                    {
                        m_shoots.m_v3ShootTarget = ComputePlayerTarget();
                        m_shoots.Shoot();
                        m_bShot = true;
                    }
                    if (Time.time >= m_fVisibilityStartTime + m_fVisibleDuration)
                    {
                        m_state = EnemyTeleportingState.INVISIBLE;
                        SetVisible(false);
                        m_fVisibilityStartTime = Time.time;
                        m_bShot = false;
                        // A new lane is chosen while hidden, so the enemy reappears somewhere
                        // else.
                        SetRandomLaneIndex();
                        PlaySFX(CLIP.TELEPORT, 1f);
                        if (explosionManager != null)
                        {
                            explosionManager.AddExplosion(FF_ExplosionType.APPEAR, m_interpolateRoot.position);
                        }
                    }
                    break;

                case EnemyTeleportingState.INVISIBLE:
                    m_aiBrain.SetSpeed(GetPlayerSpeed());
                    if (Time.time >= m_fVisibilityStartTime + m_fVisibleDuration)
                    {
                        m_state = EnemyTeleportingState.VISIBLE;
                        SetVisible(true);
                        m_fVisibilityStartTime = Time.time;
                        PlaySFX(CLIP.TELEPORT, 1f);
                        if (explosionManager != null)
                        {
                            explosionManager.AddExplosion(FF_ExplosionType.APPEAR, m_interpolateRoot.position);
                        }
                    }
                    break;
            }
        }
    }

    void SetRandomLaneIndex()
    {
        // The lane range is the maximum offset minus one, clamped to 1..3. For example, a maximum
        // of 5 gives 3 (clamped from 4) and 1.5 gives 1. The lane is then picked uniformly in plus
        // or minus that value.
        float fMaxLaneOffset = Mathf.Clamp(GetMaxOffsetLaneIndex() - 1f, 1f, 3f);
        ChangeLaneIndex(Random.Range(-fMaxLaneOffset, fMaxLaneOffset), 0f);
    }

    // Only targetable by the player while visible
    public override bool ChooseMeForPlayerTarget()
    {
        if (m_state == EnemyTeleportingState.VISIBLE)
        {
            return base.ChooseMeForPlayerTarget();
        }
        else
        {
            return false;
        }
    }

    void OnMissileShooted(FF_Shoot shoot)
    {
        PlaySFX(CLIP.SHOOT_MISSILE, 1f);
    }

    void SetVisible(bool bVisible)
    {
        // Visual and collider are switched together, so while hidden the enemy can neither be seen
        // nor hit; the life bar's renderers follow.
        SetActiveVisualAndCollider(m_visualTransform, bVisible, bVisible);
        if (m_aiVisual != null)
        {
            UISlider lifeSlider = m_aiVisual.m_lifeSlider;
            if (lifeSlider != null)
            {
                lwUtils.SetRendererRecursively(lifeSlider.transform, bVisible);
            }
        }
    }

    public override void Destroy()
    {
        // Re-enables the visual, collider and life bar before the base teardown, undoing any
        // hidden phase.
        SetVisible(true);
        base.Destroy();
    }
}
