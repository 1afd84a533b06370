/*
 * Reports finish-line crossings through one static callback shared by all instances: a collider on
 * the PlayerTrigger layer reports ID 0, any other reports its root's AIBrain ID, or nothing if it
 * has none.
 */
using UnityEngine;

public class FinishLineTrigger : MonoBehaviour 
{
	public delegate void OnFinishLineDelegate(int nID);
	static OnFinishLineDelegate m_onFinishCbk = null;
	/// <summary>
	/// Set replaces every registered callback; Add appends one.
	/// </summary>
	public static void SetOnFinishLineDelegate(OnFinishLineDelegate cbk)
	{
		m_onFinishCbk = cbk;
	}
	
	public static void AddOnFinishLineDelegate(OnFinishLineDelegate cbk)
	{
		m_onFinishCbk += cbk;
	}
	
	void OnTriggerEnter(Collider other)
	{
		if(other.gameObject.layer == LayerMask.NameToLayer("PlayerTrigger"))
		{	
			if(m_onFinishCbk != null)
			{
				m_onFinishCbk(0);
			}
		}
		else
		{
			AIBrain aiBrain = other.transform.root.GetComponentInChildren<AIBrain>();
			if(aiBrain != null && m_onFinishCbk != null)
				m_onFinishCbk(aiBrain.ID);
		}
	}
}
