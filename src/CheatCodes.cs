using UnityEngine;
using System.Collections.Generic;

// Watches the typed keys and calls the callbacks with the index in m_sCodeList of the code typed.
public class CheatCodes : MonoBehaviour
{
	public delegate void CheatCodeDelegate(int nCode);

	public List<string> m_sCodeList = new List<string>();
	public bool m_bIsEnabled = false;

	private CheatCodeDelegate m_cheatCodeCbk = null;
	private string m_sTypedKeys = string.Empty;
	//----------------------------------------------
	public void AddCheatCodeCbk(CheatCodeDelegate cbk)
	{
		m_cheatCodeCbk += cbk;
	}
	//----------------------------------------------
	public void RemoveCheatCodeCbk(CheatCodeDelegate cbk)
	{
		m_cheatCodeCbk -= cbk;
	}
	//----------------------------------------------
	void Update()
	{
		if (m_bIsEnabled && !string.IsNullOrEmpty(Input.inputString))
		{
			TestInputKeys(Input.inputString.ToLower());
		}
	}
	//----------------------------------------------
	// Adds the keys to the typed ones; the longest code ending them is fired
	public void TestInputKeys(string sKeys)
	{
		m_sTypedKeys += sKeys;

		int nCode = -1;
		for (int i = 0; i < m_sCodeList.Count; ++i)
		{
			if (m_sTypedKeys.EndsWith(m_sCodeList[i]) && (nCode < 0 || m_sCodeList[i].Length > m_sCodeList[nCode].Length))
			{
				nCode = i;
			}
		}

		if (nCode >= 0)
		{
			m_sTypedKeys = string.Empty;
			if (m_cheatCodeCbk != null)
			{
				m_cheatCodeCbk(nCode);
			}
		}
		else if (m_sTypedKeys.Length > 32)
		{
			m_sTypedKeys = m_sTypedKeys.Substring(m_sTypedKeys.Length - 32);
		}
	}
}
