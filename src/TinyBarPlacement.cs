/*
 * Moves this object sideways by however far m_leftBG has moved from an assumed starting x of -512,
 * so the bar keeps its place relative to that background. For example, a background at -480 gives
 * an offset of 32.
 */
using UnityEngine;

public class TinyBarPlacement : MonoBehaviour 
{
	public EZScreenPlacement m_leftBG;
	
	private float m_fInitPosLeft;
	private float m_fMineInitPos;
	private float m_fEZUpdatePosLeft;
	
	void Awake() 
	{
		m_fInitPosLeft = -512;
	
	}
	
	// Use this for initialization
	void Start () 
	{
		// Read in Start rather than Awake, so the background's placement has already been applied.
		m_fEZUpdatePosLeft = m_leftBG.transform.localPosition.x;
		
		float offset = 0;
		float newpos = 0;
		
		if(m_fInitPosLeft > m_fEZUpdatePosLeft)
		{
			offset = m_fEZUpdatePosLeft - m_fInitPosLeft;
			newpos = transform.localPosition.x + offset;
		}
		else if(m_fInitPosLeft <= m_fEZUpdatePosLeft)
		{
			offset = m_fEZUpdatePosLeft - m_fInitPosLeft;
			newpos = transform.localPosition.x + offset;
		}
		
		transform.localPosition = new Vector3(newpos, transform.localPosition.y, transform.localPosition.z);
		
	}
}
