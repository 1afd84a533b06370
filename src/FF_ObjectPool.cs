/*
 * Keeps instances of one prefab for reuse. Init makes a fixed number and parks each one at once,
 * GetInstance takes the last parked instance and activates it, and PoolObject deactivates an
 * instance and parks it again. No instance is made after Init, so once all are out GetInstance
 * gives null.
 */
using UnityEngine;
using System.Collections.Generic;

// Pool of inactive instances of a prefab, kept under a parent
public class FF_ObjectPool
{
	private GameObject m_prefab = null;
	private Transform m_parent = null;
	/// <summary>
	/// Every instance Init made, whether handed out or not; Destroy walks it to reach those still
	/// in use.
	/// </summary>
	private List<GameObject> m_instanceList = new List<GameObject>();
	private List<GameObject> m_freeList = new List<GameObject>();
	//----------------------------------------------
	public void Init(GameObject prefab, int nCount, Transform parent)
	{
		m_prefab = prefab;
		m_parent = parent;
		if (prefab == null)
		{
			return;
		}
		for (int i = 0; i < nCount; ++i)
		{
			GameObject go = (GameObject)Object.Instantiate(prefab);
			go.name = prefab.name;
			m_instanceList.Add(go);
			PoolObject(go);
		}
	}
	//----------------------------------------------
	// Active instance, or null when the pool is empty
	public GameObject GetInstance()
	{
		while (m_freeList.Count > 0)
		{
			GameObject go = m_freeList[m_freeList.Count - 1];
			m_freeList.RemoveAt(m_freeList.Count - 1);
			// An entry destroyed elsewhere reads as null in Unity and is dropped here, so the loop
			// goes on to the next one.
			if (go != null)
			{
				go.SetActiveRecursively(true);
				return go;
			}
		}
		return null;
	}
	//----------------------------------------------
	// Deactivates the instance and puts it back under the pool parent
	public void PoolObject(GameObject go)
	{
		// The Contains check keeps an instance from being listed twice, which would let two
		// GetInstance calls hand out the same object.
		if (go == null || m_freeList.Contains(go))
		{
			return;
		}
		go.SetActiveRecursively(false);
		go.transform.parent = m_parent;
		go.transform.localScale = m_prefab.transform.localScale;
		m_freeList.Add(go);
	}
	//----------------------------------------------
	public GameObject GetPrefab()
	{
		return m_prefab;
	}
	//----------------------------------------------
	public GameObject[] CopyInstanceArray()
	{
		return m_instanceList.ToArray();
	}
	//----------------------------------------------
	// The instances handed out and not pooled back
	public GameObject[] CopyUsedInstanceArray()
	{
		return m_instanceList.FindAll(go => go != null && !m_freeList.Contains(go)).ToArray();
	}
	//----------------------------------------------
	public void Destroy()
	{
		foreach (GameObject go in m_instanceList)
		{
			if (go != null)
			{
				Object.Destroy(go);
			}
		}
		m_instanceList.Clear();
		m_freeList.Clear();
	}
}
