/*
 * Turns a mine into a falling physics body driven by a constant force with optional random
 * sideways drift, and removes it once m_fDuration seconds have passed since Start. Init must run
 * before any road contact, because OnPlayerCollide rewrites the force that Init adds.
 */
using UnityEngine;

public class FF_BossMineObstacle : FF_ExplosiveObstacle {

	public float m_fDuration = 10.0f;
	public ConstantForce m_force;

	float m_fStartTime;
	protected override void Start ()
	{
		base.Start ();

		m_fStartTime = Time.time;
	}	
	public void Init(Vector3 vRight, float fRandomRange)
	{		
		gameObject.GetComponent<BoxCollider>().isTrigger = false;
		Rigidbody rigid = gameObject.AddComponent<Rigidbody>();
		if(rigid != null)
		{
			rigid.mass = 1f;
			rigid.collisionDetectionMode = CollisionDetectionMode.Continuous;
		}
		m_force = gameObject.AddComponent<ConstantForce>();		
		float speed = GameContext.IPHONE4_PLATFORM ? 5 : 30;
		// Example: with fRandomRange 2 on a non-iPhone4 platform, the force is 30 downward plus
		// vRight times a random value in [-2, 2]. A range of exactly 0 skips Random.Range.
		m_force.force = Vector3.down * speed + (fRandomRange == 0f ? Vector3.zero : vRight * Random.Range(-fRandomRange, fRandomRange) );
	}
	void Update()
	{
		if(Time.time > m_fStartTime + m_fDuration)
		{
			DestroyObstacle(gameObject);
		}
	}

	protected override void OnPlayerCollide (GameObject obj, Collider other)
	{
		base.OnPlayerCollide (obj, other);
		
		// Road contacts arrive through the same collider callback; the fall force drops to 5 and
		// the spin is reversed.
		if( other.gameObject.layer == LayerMask.NameToLayer("Road") )
		{
			m_force.force = Vector3.down * 5f;
			rigidbody.angularVelocity *= -1;
		}
	}

	public void SetRotation(Quaternion qRotation)
	{
		m_visualTransform.rotation = qRotation;
	}
}
