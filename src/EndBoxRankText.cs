/*
 * Reveals an end-of-race ranking one line at a time, then shows the result panel. Awake caches the
 * sibling panel and its total texts. ShowRanking, run as a coroutine, plays a win or lose jingle
 * and hides every rank text. Every half second it then fills the next line with a localized rank
 * label and a formatted time, highlighting the player's rank, and finally activates the panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class EndBoxRankText : MonoBehaviour {
	
	private GameObject		m_endingPanel = null;
	private Transform		m_totalTrans = null;
	private Transform		m_totalSumTrans = null;
	public Color			m_PlayerRankColor;
	public SpriteText[] 	m_RankArray = null;
	private float m_fTextDuration = 0.5f;
	
	private void Awake()
	{
		m_endingPanel =  transform.parent.FindChild("EndBoxPanel").gameObject;
		m_totalTrans = transform.parent.FindChild("EndBoxPanel").FindChild("Texts").FindChild("Total");
		m_totalSumTrans = transform.parent.FindChild("EndBoxPanel").FindChild("Texts").FindChild("Total_sum");
	}
	
	public IEnumerator ShowRanking(lwCar_Stats stats, bool isCareer, int nStarAlreadyWon, int nStarCount, int extraStarGain, IList<string> changePlayerList, float[] fTimingArray, int nPlayerRank)
	{
		GameContext gc = GameSingleton.Instance.context;
		lwLangManager langMgr = lwLangManager.GetInstance();
		Color invisible = new Color(1, 1, 1, 0);
		
		gc.PlayOneShotSFX(nPlayerRank == 1 ? SFX.JingleWin : SFX.JingleLose);
		foreach(SpriteText text in m_RankArray)
		{
			text.SetColor(invisible);
		}
		// A wrong size is only logged; the loop still indexes m_RankArray once per timing entry,
		// so it must hold at least fTimingArray.Length texts.
		if(m_RankArray.Length != 4)
		{
			Debug.LogError("wrong rank array size !");
		}
		
		string idPrefix = "str_end_rank";
		int nRankCount = fTimingArray.Length;
		for(int i = 0; i < nRankCount; ++i)
		{
			yield return new WaitForSeconds(m_fTextDuration);
			SpriteText sptext = m_RankArray[i];
			
			string sText = langMgr.GetString(idPrefix + (i + 1).ToString());
			if(i == nPlayerRank - 1)
			{
				sptext.SetColor(m_PlayerRankColor); // specific RGB for player's name
				sptext.SetCharacterSize(12);
			}
			else
			{
				sptext.SetColor(Color.white);
				sptext.SetCharacterSize(10);
			}
			string sTimingText;
			// A non-positive time shows a dotted placeholder instead of a time.
			if(i >= fTimingArray.Length || fTimingArray[i] <= 0)
			{
				sTimingText = "   ........";
			}
			else
			{
				float fTime = fTimingArray[i];
				
				// Example: 75.437 s gives 7543 % 100 = 43 hundredths, 1 minute and 15 seconds,
				// shown as "   01:15.43".
				int nhundredths = (int)Mathf.Floor(fTime * 100f) % 100;			
				int nSecond = (int)Mathf.Floor(fTime);
				int nMin = nSecond / 60;
				nSecond = nSecond % 60;
				
				sTimingText = string.Format("   {0:00}:{1:00}.{2:00}", nMin, nSecond, nhundredths);
			}
			
			sptext.Text = sText + sTimingText;
		}
		
		
		// Outside career mode the total label and its sum both move up 35 units, and the label
		// also moves 5 units right.
		if(!isCareer)
		{
			Vector3 v3transNotCareer = new Vector3(m_totalTrans.position.x + 5,
				m_totalTrans.position.y + 35,
				m_totalTrans.position.z);
			Vector3 v3transBisNotCareer = new Vector3 (m_totalSumTrans.position.x,
				m_totalSumTrans.position.y + 35,
				m_totalSumTrans.position.z);
			
			m_totalTrans.position = v3transNotCareer;			
			m_totalSumTrans.position = v3transBisNotCareer;
		}
		
		
		m_endingPanel.SetActiveRecursively(true);
	}
}
