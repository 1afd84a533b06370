/*
 * Keeps one object pool of floating text effects per FF_TextEffectType, with every pool parented
 * under a host object that InitPool creates. StartInstance takes an instance from the matching
 * pool, sets its position, text and size, and brings its panel in. It then starts a coroutine on
 * the host component that dismisses the panel and returns the instance to its pool after the given
 * duration. DestroyPool tears down both the pools and the host. Until InitPool runs again,
 * StartInstance returns null.
 */
using UnityEngine;
using System.Collections;

public class FF_TextEffects : MonoBehaviour
{
	static FF_TextEffects m_instance;

	static FF_ObjectPool[] s_effectPoolArray = null;

	static public void InitPool(int nPoolCount)
	{
		AssetHolder holder = GameSingleton.Instance.assetHolder;
		GameObject poolObj= new GameObject("TextEffectPool");
		// This component gives the PlayInstance coroutines a MonoBehaviour to run on. Destroying
		// its object in DestroyPool also stops any coroutines still waiting.
		m_instance = poolObj.AddComponent<FF_TextEffects>();
		
		int nNumAsset = (int)FF_TextEffectType.Count;
		s_effectPoolArray = new FF_ObjectPool[nNumAsset];
		for(int i=0; i<nNumAsset; i++)
		{
			s_effectPoolArray[i] = new FF_ObjectPool();
			// Prefab index i matches the enum value, so pools are looked up by
			// (int)FF_TextEffectType.
			s_effectPoolArray[i].Init( holder.GetTextEffectPrefab(i), nPoolCount, poolObj.transform );
		}
	}
	
	static public void DestroyPool()
	{
		if ( s_effectPoolArray != null )
		{
			foreach( FF_ObjectPool pool in s_effectPoolArray )
			{
				pool.Destroy();
			}
			s_effectPoolArray = null;
		}
		if ( m_instance != null )
		{
			Destroy( m_instance.gameObject );
		}
		m_instance = null;
	}

	static public FF_ObjectPool GetPool( FF_TextEffectType type )
	{
		int nIndice = (int)type;
		// Returns null, rather than throwing, when the pool array is not initialised or the index
		// is at or past its length.
		if ( s_effectPoolArray != null && nIndice < s_effectPoolArray.Length )
		{
			return s_effectPoolArray[nIndice];
		}
		return null;
	}

	static public GameObject StartInstance( FF_TextEffectType type, string sText, float fTextSize, Vector3 v3Pos, float fDuration )
	{
		if ( m_instance != null )
		{
			FF_ObjectPool pool = GetPool(type);
			if ( pool != null )
			{
				GameObject instance = pool.GetInstance();
				if ( instance != null )
				{	
					instance.transform.localPosition = v3Pos;
					SpriteText txt = instance.GetComponentInChildren<SpriteText>();
					if ( txt != null )
					{	
						txt.SetCharacterSize( fTextSize );
						txt.Text = sText;	
					}
					UIPanel panel = instance.GetComponentInChildren<UIPanel>();
					if ( panel != null )
					{	
						panel.BringIn();	
					}	
					// The returned object is still owned by the pool and goes back to it after
					// fDuration, so callers should not keep it past that time.
					m_instance.StartCoroutine( m_instance.PlayInstance( pool, instance, fDuration ) );
					return instance;
				}			
			}
		}
		return null;
	}

	IEnumerator PlayInstance( FF_ObjectPool pool, GameObject instance, float fDuration )
	{
		yield return new WaitForSeconds( fDuration );		
		if ( pool != null && instance != null )
		{
			UIPanel panel = instance.GetComponentInChildren<UIPanel>();
			if ( panel != null )
			{	
				panel.Dismiss();
			}			
			pool.PoolObject( instance );
		}
	}
};
