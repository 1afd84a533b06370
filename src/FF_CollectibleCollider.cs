/*
 * Forwards both physical collisions and trigger entries on this GameObject to one assigned
 * callback, passing the object and the other collider.
 */
using UnityEngine;

public class FF_CollectibleCollider : MonoBehaviour {

	public delegate void ColliderDelegate(GameObject obj, Collider other);

	public ColliderDelegate	m_colliderCbk;

	void OnCollisionEnter (Collision collision)
	{
		if (m_colliderCbk != null)
			m_colliderCbk(gameObject, collision.collider);
	}

	void OnTriggerEnter (Collider other)
	{
		if (m_colliderCbk != null)
			m_colliderCbk(gameObject, other);
	}
}
