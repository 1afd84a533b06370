/*
 * Pooled shot projectile that reports its hits and retires itself after a time limit. A collision
 * calls TriggerCollision, which invokes the registered callback and also the callback of a linked
 * partner shot, if one is set. StartTimer arms the timeout, and Update calls ResetShoot once the
 * shot has stayed visible past the maximum duration. ResetShoot returns the shot to an idle state:
 * no guidance, no smoke, a stopped kinematic body, hidden and not colliding.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class FF_ShootCollider : MonoBehaviour
{
    public delegate void EnterColliderDelegate(FF_Shoot shoot, Vector3 v3Point, GameObject otherGo);
    public EnterColliderDelegate m_enterColliderCbk;

    public FF_Shoot m_shoot;
    public FF_ShootsBase m_shoots;

    public FF_ShootCollider m_otherSynchroShoot;
    public bool m_bHasOtherTouched;

    /// <summary>
    /// Lifetime of a visible shot in seconds. For example, on a low platform a shot started at t=2
    /// is reset once Time.time passes 7.
    /// </summary>
    private float m_fShootMaxDuration = GameContext.LOW_PLATFORM ? 5f : 15f;
    /// <summary>
    /// Negative means no timer is running; StartTimer sets it and ResetTimer returns it to -1.
    /// </summary>
    private float m_fStartTime = -1f;

    void Update()
    {
        // The renderer check skips shots that were already hidden, for example by a collision.
        if(m_fStartTime >= 0f && gameObject.renderer.enabled && Time.time > m_fStartTime + m_fShootMaxDuration) {
            ResetShoot();
        }
    }

    public void ResetShoot()
    {
        FF_ShootsAutoGuided autoGuided = gameObject.GetComponent<FF_ShootsAutoGuided>();
        if(autoGuided != null)
            GameObject.Destroy(autoGuided);
		
        ParticleEmitter emitter = gameObject.GetComponentInChildren<ParticleEmitter>();
        if(emitter != null)
            emitter.emit = false;

        Rigidbody body = gameObject.rigidbody;
        if(body != null) {
            // Only a moving body has its velocity zeroed before it is made kinematic, which
            // freezes it in place.
            if(!body.isKinematic)
                body.velocity = Vector3.zero;
            body.isKinematic = true;
        }
        gameObject.renderer.enabled = false;
        gameObject.collider.enabled = false;

        ResetTimer();
    }

    public IEnumerator ActivateShootCollider()
    {
        // wait until it's out of the player
        yield return new WaitForFixedUpdate();
		
        // The shooter disables the collider at launch, so the shot only starts colliding one
        // physics step after it leaves the shooter.
        collider.enabled = true;
    }

    void OnCollisionEnter(Collision collision)
    {
        // Only the first contact point and its collider are reported.
        TriggerCollision(collision.contacts[0].point, collision.contacts[0].otherCollider.gameObject);
    }

    public void TriggerCollision(Vector3 v3Point, GameObject otherGo)
    {
        if (m_enterColliderCbk != null) {
            m_enterColliderCbk(m_shoot, v3Point, otherGo);
        }

        if (m_otherSynchroShoot != null && m_otherSynchroShoot.m_enterColliderCbk != null) {
            // The partner is notified with its own shot data but with this collision's point and
            // object, so both linked shots react to the same hit.
            m_otherSynchroShoot.m_enterColliderCbk(m_otherSynchroShoot.m_shoot, v3Point, otherGo);
        }
    }

    public void StartTimer()
    {
        m_fStartTime = Time.time;
    }

    public void ResetTimer()
    {
        m_fStartTime = -1f;
    }
}
