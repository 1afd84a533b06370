/*
 * Trigger volume around the player car: a traffic car or an enemy that enters and then leaves it
 * without touching the car counts as one dodge in the car's stats. The weaker platforms remove it.
 */
using UnityEngine;

public class lwCar_DodgeTrigger : MonoBehaviour
{
	lwCar_Stats m_stats = null;
	FF_CarGameplay m_car = null;

	void Start()
	{
		m_stats = transform.root.GetComponent<lwCar_Stats>();
		m_car = transform.root.GetComponent<FF_CarGameplay>();
	}

	void OnTriggerExit( Collider other )
	{
		if ( m_stats == null || other.transform.root == transform.root )
			return;
		if ( other.GetComponent<TrafficCollider>() == null && other.GetComponent<AICollider>() == null )
			return;
		// a vehicle the car has just hit is no dodge
		if ( m_car != null && m_car.m_lastHitTransform == other.transform.root )
			return;
		m_stats.AddStats( Stats.Dodge, 1.0f );
	}
}
