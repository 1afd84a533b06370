/*
 * Holds the shared state of a placed obstacle and tears it down. A factory fills the type, visual
 * transform, start pose and elementsShot map, then calls ApplyStartTransform and SetPreset. On
 * destruction, each child of the visual transform loses the components added at build time and
 * goes back to its type's pool. Then the visual object, the preset and this component are
 * destroyed. ShootElement records, per element, whether it has been hit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FF_ObstacleBase : MonoBehaviour
{
    public FF_ObstacleType			m_type;
    public Transform				m_visualTransform;
    public Vector3					m_v3StartPosition;
    public Quaternion				m_qStartRotation;
    public TrafficBubble			m_bubbleRef = null;
    public FF_ObstaclePreset		m_preset = null;
    /// <summary>
    /// Maps each element GameObject to whether it has been shot; null until a factory assigns it,
    /// and cleared again in DestroyNow.
    /// </summary>
    public Dictionary<GameObject, bool> m_elementsShot = null;
    
	public void ApplyStartTransform()
	{
			// The pose is written in world space, so a parent set earlier does not shift it.
			if( m_visualTransform != null )
			{
				m_visualTransform.position = m_v3StartPosition;
				m_visualTransform.rotation = m_qStartRotation;
	
            if( this is FF_ExplosiveObstacle )
            {
                // avoid some Z fighting for the explosions
                m_visualTransform.position += new Vector3( 0.0f , 0.1f , 0.0f );
            }
		}
    }
    
    public void DestroyObstacle( GameObject obstacle )
    {
        if( obstacle != null )
        {
            FF_ObjectPool pool = FF_ObstacleFactory.GetPool( m_type );
            
            DestroyAndPoolObstacle( obstacle, pool );
        }
    }
    
    /// <summary>
    /// Removes these five component kinds, where present, so an instance taken from the pool again
    /// comes back without them; nothing happens if either argument is null.
    /// </summary>
    public void DestroyAndPoolObstacle( GameObject obstacle, FF_ObjectPool pool )
    {
        if( obstacle != null && pool != null )
        {
            FF_BossMineObstacle bossMine = obstacle.GetComponent<FF_BossMineObstacle>();
            if( bossMine != null )
            {
                Destroy( bossMine );
            }

            FF_ObstaclePreset preset = obstacle.GetComponent<FF_ObstaclePreset>();
            if( preset != null )
            {
                Destroy( preset );
            }

            ConstantForce constantForce = obstacle.GetComponent<ConstantForce>();
            if( constantForce != null )
            {
                Destroy( constantForce );
            }
            Rigidbody rigidbody = obstacle.GetComponent<Rigidbody>();
            if( rigidbody != null )
            {
                Destroy( rigidbody );
            }
            FF_ObstacleCollider collider = obstacle.GetComponent<FF_ObstacleCollider>();
            if( collider != null )
            {
                Destroy( collider );
            }
        
            pool.PoolObject( obstacle );
        }
    }
	
	public void Destroy()
	{
		// Deferring by one frame needs a coroutine, which only runs on an active GameObject, so
		// inactive obstacles are torn down at once.
		if( GameContext.USE_LATE_DESTROY && this.gameObject.active )
		{
			StartCoroutine( LateDestroy() );
		}
		else
		{
			DestroyNow();
        }
    }

    private IEnumerator LateDestroy()
    {
        yield return null;
        DestroyNow();
    }

    private void DestroyNow()
    {
        if( m_visualTransform != null )
        {
            FF_ObjectPool pool = FF_ObstacleFactory.GetPool( m_type );
            
            if( pool != null )
            {
                // The count is read once and child 0 is taken on every pass, so distinct children
                // are visited only if pooling moves each one out from under m_visualTransform.
                int nCount = m_visualTransform.GetChildCount();
                for( int i = 0 ; i < nCount ; i++ )
                {
                    Transform child = m_visualTransform.GetChild( 0 );
                    
                    DestroyAndPoolObstacle( child.gameObject, pool );
                }
            }

            Destroy( m_visualTransform.gameObject );
            Destroy( m_preset );

            // With m_visualTransform cleared, a later DestroyNow does nothing.
            m_visualTransform 	= null;
            m_bubbleRef			= null;
            m_preset			= null;
            m_elementsShot		= null;

            Destroy( this );
        }
    }

    public void SetPreset( int nNumPreset )
    {
        FF_ObstaclePreset preset = AssetHolder.get().GetObstaclePreset( nNumPreset );

        // With no preset for this number, m_preset keeps its previous value.
        if( preset != null )
        {
            m_preset = gameObject.AddComponent< FF_ObstaclePreset >();
            m_preset.CopyPreset( preset );
        }
    }

    /// <summary>
    /// Inform the obstacle that one of its elements has been touched by a fired projectile.
    /// The projectile damage the obstacle
    /// </summary>
    /// <param name="obj">The element concerned with the resulting contact with the projectile</param>
    /// <returns>returns whether the element was already shot: false on its first shot, which the callers notify </returns>
    public virtual bool ShootElement( GameObject obj )
    {
        // Starts true, so a null map reports every element as already shot. TryGetValue writes
        // false for a missing key, so an unregistered object returns false and is not added. A
        // registered one returns its flag and is then marked, giving false on the first hit and
        // true afterwards.
        bool bAlreadyShot = true;
        if( m_elementsShot != null )
        {
            if( m_elementsShot.TryGetValue( obj, out bAlreadyShot ) )
            {
                m_elementsShot[ obj ] = true;
            }
        }
        return bAlreadyShot;
    }
}
