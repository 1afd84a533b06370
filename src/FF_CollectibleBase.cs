using UnityEngine;
using System.Collections;
using System;

public class FF_CollectibleBase : MonoBehaviour {
	/// <summary>
	/// The type. Value, life, missile, shoot and so on.
	/// </summary>
	public FF_CollectibleType 	m_type;
	/// <summary>
	/// The level. In game collectible have different levels.
	/// </summary>
	public FF_CollectibleLevel 	m_level;
	/// <summary>
	/// The type of the pool. In game collectible is stored in different pools.
	/// </summary>
	public FF_CollectiblePoolType m_poolType;

	/// <summary>
	/// The bubble reference. This refence is used to update traffic after colletible pickuped.
	/// </summary>
	public TrafficBubble	m_bubbleRef;

	/// <summary>
	/// The current configuration of the collectable
	/// </summary>
	public FF_CollectiblePreset	m_preset;

	public FF_CollectibleCollider	m_collider;
	public Transform				m_visualTransform;

	public static Quaternion s_qCommonRotation =  Quaternion.identity;
	// Use this for initialization
	void Start () {
		//add collider
		m_collider = gameObject.AddComponent<FF_CollectibleCollider>();
		m_collider.m_colliderCbk = new FF_CollectibleCollider.ColliderDelegate(OnCollectibleTouched);
		m_visualTransform = gameObject.transform;
	}

	public void Destroy()
	{
		if (GameContext.USE_LATE_DESTROY && gameObject.active)
			StartCoroutine (LateDestroy ());
		else 
			DestroyNow ();
	}

	IEnumerator LateDestroy()
	{
		yield return null;
		DestroyNow ();
	}

	void DestroyNow()
	{
		if (m_bubbleRef != null)
		{
			FF_ObjectPool pool;
			pool = FF_CollectibleFactory.GetPool(m_poolType);
			
			if (pool != null)
				pool.PoolObject(gameObject);
			Destroy (m_collider);
			m_preset = null;
			m_collider = null;
			m_bubbleRef = null;
			Destroy (this);
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (m_visualTransform != null)
			m_visualTransform.rotation = s_qCommonRotation;
	}

	/// <summary>
	/// Raises the collideble touched event.
	/// </summary>
	/// <param name="obj">Object.</param>
	/// <param name="other">Other.</param>
	void OnCollectibleTouched(GameObject obj, Collider other)
	{
		if (m_preset == null)
			return;
		
		FF_CarGameplay playerGameplay = GameSingleton.Instance.gameState.playerObj.GetComponent<FF_CarGameplay>();
		if (playerGameplay == null)
			return;
		FF_Hud hud = GameSingleton.Instance.gameState.hud;
		if (hud == null)
			return;

		int resValue = 0;
		Color effColor = Color.white;
		switch (m_type) {
		case FF_CollectibleType.POINT:
			resValue = m_preset.m_nPointValueArray[(int)m_level];
			playerGameplay.BonusScore += resValue;
			effColor = Color.yellow;
			break;
		case FF_CollectibleType.LIFE: 
			{
				float lifeVal = m_preset.m_fLifePercentArray[(int)m_level];
				playerGameplay.AddLife(lifeVal*0.01f);
				resValue = Mathf.RoundToInt(lifeVal);
				effColor = Color.red;
			}
			break;
		case FF_CollectibleType.MISSILE:
			resValue = m_preset.m_nMissileValueArray[(int)m_level];
			playerGameplay.m_nMissileCount += resValue;
			effColor = Color.green;
			break;
		case FF_CollectibleType.SHOOT:
			{
				float shootVal = m_preset.m_fShootSecondsArray[(int)m_level];
				
				playerGameplay.CollectShootBonus(shootVal);
				resValue = Mathf.RoundToInt(shootVal);
				effColor = Color.blue;
			}
			break;
		default:
			break;
		}

		playerGameplay.StartShowCollectibleEffect(effColor);
		//show visuals to play
		hud.ShowCollectibleVisual(m_type , resValue, obj.transform);
		Destroy();
	}
}
