using UnityEngine;
using System.Collections;

// HUD visual of a collectible kind: shows the running total (m_nValue) for m_fShowDuration seconds,
// calling m_onSecondPassedCbk each second, then hides and clears the total.
public class FF_CollectibleVisual : MonoBehaviour
{
	public delegate void SecondPassedDelegate();

	public SpriteText			m_bonusText = null;
	public int					m_nValue = 0;
	public float				m_fShowDuration = 1f;
	public SecondPassedDelegate	m_onSecondPassedCbk = null;

	int m_nShowCount = 0;

	public void ShowHide( bool bShow )
	{
		lwUtils.SetRendererRecursively( transform, bShow );
	}

	public IEnumerator ShowVisual()
	{
		int nShow = ++m_nShowCount;
		ShowHide( true );
		float fEnd = Time.time + m_fShowDuration;
		while ( Time.time < fEnd && nShow == m_nShowCount )
		{
			yield return new WaitForSeconds( Mathf.Min( 1f, fEnd - Time.time ) );
			if ( nShow == m_nShowCount && m_onSecondPassedCbk != null )
				m_onSecondPassedCbk();
		}
		// a newer show keeps the visual up
		if ( nShow == m_nShowCount )
		{
			ShowHide( false );
			m_nValue = 0;
		}
	}
}
