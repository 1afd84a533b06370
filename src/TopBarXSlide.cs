using UnityEngine;

public class TopBarXSlide : MonoBehaviour
{
	public UIButton[] m_RaceButtonArray;
	public Transform[] m_SlotArray;
	public Transform m_HiddenRaceRoot;
	//----------------------------------------------
	// Every race button in its slot, the ones without a slot under the hidden root
	public void SetupFreeRun()
	{
		for (int i = 0; i < m_RaceButtonArray.Length; ++i)
		{
			m_RaceButtonArray[i].transform.parent = (i < m_SlotArray.Length) ? m_SlotArray[i] : m_HiddenRaceRoot;
			m_RaceButtonArray[i].transform.localPosition = Vector3.zero;
		}
	}
}
