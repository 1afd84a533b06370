using UnityEngine;

// Random draw without repetition among 0..count-1; refilled once every value was drawn
public class lwRndArray
{
	private uint[] m_nValueArray;
	private uint m_nRemainingCount;
	private uint m_nLastValue;
	private bool m_bNoRepeatOnRefill;	// the first value after a refill differs from the last one before
	//----------------------------------------------
	public lwRndArray(uint nCount) : this(nCount, false)
	{
	}
	//----------------------------------------------
	public lwRndArray(uint nCount, bool bNoRepeatOnRefill)
	{
		m_nValueArray = new uint[nCount];
		for (uint i = 0; i < nCount; ++i)
		{
			m_nValueArray[i] = i;
		}
		m_bNoRepeatOnRefill = bNoRepeatOnRefill;
		m_nLastValue = nCount;
		Reset();
	}
	//----------------------------------------------
	public void Reset()
	{
		m_nRemainingCount = (uint)m_nValueArray.Length;
	}
	//----------------------------------------------
	public uint ChooseValue()
	{
		if (m_nValueArray.Length == 0)
		{
			return 0;
		}
		if (m_nRemainingCount == 0)
		{
			Reset();
		}

		int nIdx = Random.Range(0, (int)m_nRemainingCount);
		if (m_bNoRepeatOnRefill && m_nRemainingCount == m_nValueArray.Length && m_nRemainingCount > 1 && m_nValueArray[nIdx] == m_nLastValue)
		{
			nIdx = (nIdx + 1) % (int)m_nRemainingCount;
		}

		// move the drawn value behind the remaining ones
		m_nRemainingCount--;
		m_nLastValue = m_nValueArray[nIdx];
		m_nValueArray[nIdx] = m_nValueArray[m_nRemainingCount];
		m_nValueArray[m_nRemainingCount] = m_nLastValue;
		return m_nLastValue;
	}
}
