/*
 * Handles physical contact for an enemy car. Hits on player-layer objects go to the steering, and
 * hits from shots become damage on the linked FF_EnemyBase. The component also runs the red hit
 * flash and the crash sequence. FixedUpdate keeps a three-step history of rigidbody velocity,
 * angular velocity, position and rotation, with slot 0 the newest. Crash either hands a boss over
 * to its Escape coroutine or stops, explodes and destroys a normal enemy. Destroy unregisters the
 * steering from the traffic manager and freezes the rigidbody.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Crazy Cars/AI/Collider")]
[RequireComponent(typeof(Rigidbody))]
public class AICollider : MonoBehaviour, ICutSceneable
{
    public SteeringAI steering;
    //if the hp is controlled by this component
    public FF_EnemyBase m_enemyBase;

    public enum Explosion { NONE, DAMAGEENEMIES, DAMAGEALL, COUNT };
    
    //magic number for balance, constant
    const float MaxAbsX = 0.8f;
    
    Rigidbody m_rigidbody;
    Transform m_transform;

    public bool bUsedInCutScene { get; set; }
    /// <summary>
    /// All four history arrays have 3 slots, allocated in Awake.
    /// </summary>
    public Vector3[] v3PrevFrameVelocity { get; private set; }
    public Vector3[] v3PrevFrameAngularV { get; private set; }
    public Vector3[] v3PrevFramePosition { get; private set; }
    public Quaternion[] qPrevFrameRotation { get; private set; }

    void Awake()
    {
        m_rigidbody = rigidbody;
        m_transform = transform;
        bUsedInCutScene = false;

        v3PrevFrameVelocity = new Vector3[3];
        v3PrevFrameAngularV = new Vector3[3];
        v3PrevFramePosition = new Vector3[3];
        qPrevFrameRotation = new Quaternion[3];
    }

    void OnDestroy()
    {
        steering = null;
        m_rigidbody = null;
        m_transform = null;

        v3PrevFrameVelocity = null;
        v3PrevFrameAngularV = null;
        v3PrevFramePosition = null;
        qPrevFrameRotation = null;
    }

    void FixedUpdate()
    {
        if (m_rigidbody != null)
        {
            // Slots shift from oldest to newest so nothing is overwritten before it is copied;
            // copying slot 0 first would fill every slot with the same value.
            v3PrevFrameVelocity[2] = v3PrevFrameVelocity[1];
            v3PrevFrameAngularV[2] = v3PrevFrameAngularV[1];
            v3PrevFramePosition[2] = v3PrevFramePosition[1];
            qPrevFrameRotation[2] = qPrevFrameRotation[1];

            v3PrevFrameVelocity[1] = v3PrevFrameVelocity[0];
            v3PrevFrameAngularV[1] = v3PrevFrameAngularV[0];
            v3PrevFramePosition[1] = v3PrevFramePosition[0];
            qPrevFrameRotation[1] = qPrevFrameRotation[0];

            // After this step slot 0 holds the state of the current physics step, slot 1 the
            // previous one and slot 2 the one before.
            v3PrevFrameVelocity[0] = m_rigidbody.velocity;
            v3PrevFrameAngularV[0] = m_rigidbody.angularVelocity;
            v3PrevFramePosition[0] = m_transform.position;
            qPrevFrameRotation[0] = m_transform.rotation;

        }
    }

    void OnCollisionEnter(Collision collision)
    {
        GameConfig config = GameSingleton.Instance.config;

        GameObject other = collision.gameObject;

        // Hit player
        if (steering != null && ((1 << other.layer) & config.playerLayerMask) > 0) {

            steering.CollisionWithOtherVehicle(collision);
        }
        //a bomb hit me
        else if (other.layer == LayerMask.NameToLayer("Shoot") && m_enemyBase != null && m_enemyBase.m_enemyPreset.m_fHP > 0)
        {
            // Shots only count while HP is above 0, so a car already zeroed by Crash ignores
            // further hits. 0.1 is the damage taken when the Shoot-layer object has no
            // FF_ShootCollider.
            float damageReceived = 0.1f;

            FF_ShootCollider shootCollider = other.GetComponent<FF_ShootCollider>();
            
            if (shootCollider != null)
            {
                damageReceived = shootCollider.m_shoots.m_fShootDamage;

                if (shootCollider.m_shoots.m_bIsExtraPowerShootActivated)
                {
                    damageReceived *= shootCollider.m_shoots.m_fExtraPowerShootFactor;
                }

                // The flag was set by the partner shot that hit first; clearing it here makes only
                // this one hit from the partner get skipped.
                if (shootCollider.m_bHasOtherTouched)
                {
                    shootCollider.m_bHasOtherTouched = false;
                    return;  //this way, there are no double damages for the two missiles of the psynectic shoot
                }
                // The first shot of a synchronized pair to land deals double damage and marks its
                // partner, so the partner's later hit is discarded.
                if (shootCollider.m_otherSynchroShoot != null)
                {
                    damageReceived *= 2;
                    shootCollider.m_otherSynchroShoot.m_bHasOtherTouched = true;
                }
                

                // Example: base 10, extra power factor 1.5 gives 15, a synchronized pair doubles
                // it to 30, and a boss missile coefficient of 2 makes 60.
                if (m_enemyBase is FF_EnemyBoss && shootCollider.m_shoots.m_type == FF_ShootType.MISSILE)
                {
                    damageReceived *= ((FF_BossPreset)m_enemyBase.m_enemyPreset).m_boss.m_fMissileDamageCoef;
                }
            }

            m_enemyBase.ApplyDamages(damageReceived);
        }
    }

    public void StartShootReached()
    {
        // Started by name so that StopCoroutine("ShootReached") can stop it.
        StartCoroutine("ShootReached");
    }

    public void StopShootReached()
    {
        StopCoroutine("ShootReached");

        // Resets the tint, because stopping mid-flash would otherwise leave the car reddish.
        if (m_enemyBase != null)
            m_enemyBase.SetColor(Color.white);
    }

    /// <summary>
    /// The tint goes from red back toward white over 0.5 s; at 0.25 s the ratio is 0.5, giving the
    /// colour (1, 0.5, 0.5).
    /// </summary>
    IEnumerator ShootReached()
    {
        float fTime = 0.0f;
        float fDuration = 0.5f;

        Color color = Color.red;
        while (fTime < fDuration)
        {
            float fRatio = fTime / fDuration;
            color.g = fRatio;
            color.b = fRatio;
            m_enemyBase.SetColor(color);
            fTime += Time.deltaTime;
            yield return null;
        }

        m_enemyBase.SetColor(Color.white);
    }
    
    bool CollisionWithObstacle(Collision collision, RoadObstacle roadObstacle, GameConfig config)
    {
        // The explosion is placed at the first contact point of the collision.
        StartCoroutine(Crash(null, collision.contacts[0].point, config, true));
        return true;
    }
 
    public void Explode(Vector3 v3Position)
    {
        StartCoroutine(Crash(null, v3Position, GameSingleton.Instance.config, true));
    }
  
    IEnumerator Crash(ICutSceneable other, Vector3 contactPosition, GameConfig config, bool respawn)
    {
        if (m_enemyBase is FF_EnemyBoss) // if boss, switch to boss crash mode
        {
            if(m_enemyBase != null)
                m_enemyBase.m_enemyPreset.m_fHP = 0;

            // The boss component is looked up on the parent object, not on this collider's own
            // object.
            FF_EnemyBoss boss = transform.parent.gameObject.GetComponent<FF_EnemyBoss>();
            
            // Yielding on the started coroutine makes Crash wait until Escape has finished.
            if (boss != null)
                yield return boss.StartCoroutine(boss.Escape());
            else if(m_enemyBase != null)
                m_enemyBase.Destroy();
        }
        else     // if normal enemy, delete it from scene
        {
            // Stop AI
            if(steering != null)
                steering.CanMove = false;

            // Movement is disabled and speed is zeroed before the explosion, so the car stays
            // where it blew up.
            if (steering != null)
                steering.Speed = 0.0f;

            if (m_enemyBase != null)
            {
                // Zeroing HP first makes the HP > 0 check in OnCollisionEnter reject any shots
                // that land during the crash.
                m_enemyBase.m_enemyPreset.m_fHP = 0.0f;
                m_enemyBase.SetColor(Color.yellow);
            }

            FF_ExplosionManager exploMng = GameSingleton.Instance.explosionManager;
            if (exploMng != null)
            {
                GameObject explosion = exploMng.AddExplosion(FF_ExplosionType.ENEMY, contactPosition);

                // The explosion is enlarged to five times its normal scale.
                if(explosion != null)
                    explosion.transform.localScale = Vector3.one * 5.0f;
              
                // Splash damage around the contact point uses this enemy's own preset.
                if (m_enemyBase != null)
                    exploMng.DamageAllVehiclesInRange(steering, contactPosition, m_enemyBase.m_enemyPreset);
            }
        
            if (other != null)
            {
                // Releases the other object from cut-scene use once the crash is over.
                other.bUsedInCutScene = false;
            }            

            if (m_enemyBase != null)
                m_enemyBase.Destroy();
        }
    }
    public void Destroy()
    {
        if (steering != null)
        {
            // Unregisters the car from the traffic manager before its steering instance is
            // destroyed.
            GameSingleton.Instance.trafficManager.RemovePNJ(steering);
            steering.DestroyInstance();
        }

        if (m_rigidbody != null)
        {
            // A kinematic rigidbody stops reacting to physics, so the remains no longer move.
            m_rigidbody.isKinematic = true;
        }
        
        m_enemyBase = null;
    }
}
