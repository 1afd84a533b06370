/*
 * Holds the parts of a money bar; Awake starts Show with the transition duration at zero and
 * restores it once StartCoroutine returns at the coroutine's first yield.
 */
using UnityEngine;
using System.Collections;

public class MoneyBar : MonoBehaviour {
	public UIButton m_Trunk;
	public UIButton m_Plug;
	public float m_fTransitionDuration = 0.2f;
	public SpriteText m_MoneyText;
	public bool m_bIsTransitionning;
	public bool m_bIsHidden;
	
	void Awake()
	{
		float oldDuration = m_fTransitionDuration;
		m_fTransitionDuration = 0;
		StartCoroutine(Show());
		m_fTransitionDuration = oldDuration;
	}
	
	public IEnumerator Show()
	{
		yield return null;
	}
}
