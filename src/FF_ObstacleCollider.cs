/*
 * Relays both collision and trigger entries on its GameObject to one optional callback, passing
 * this GameObject and the other collider; with no callback, both are ignored.
 */
using UnityEngine;

public class FF_ObstacleCollider : MonoBehaviour
{
    public EnterColliderDelegate	m_enterColliderCbk;

    public delegate void EnterColliderDelegate( GameObject obj, Collider other );

    private void OnCollisionEnter( Collision collision )
    {
        if( m_enterColliderCbk != null )
			m_enterColliderCbk( this.gameObject , collision.collider );
    }

    private void OnTriggerEnter( Collider other )
    {
        if( m_enterColliderCbk != null )
			m_enterColliderCbk( this.gameObject , other );
    }
}
