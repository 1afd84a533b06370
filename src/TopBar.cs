/*
 * Drives the race selection bar: it slides vertically between a hidden and a visible height, keeps
 * one selected race button, and lets the player start that race. Start assigns each race button
 * its index and wires clicks to RaceClicked. SetVisible runs the YSlide coroutine and sets the
 * TextBar caption. RaceClicked selects a race or starts it, and shows the track name with the
 * free-run best time. Update keeps button states in line with the selection every frame and pulses
 * the start button while a race is chosen. StartClicked copies the selection into the GameContext
 * and launches the race.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class RaceButtonData
{
	/// <summary>
	/// This index is also used as a position in m_RaceButtonArray and as the suffix of the track
	/// string key.
	/// </summary>
	public int m_nGlobalRaceIndex;
	public int m_nCupIndex;
	public int m_nCupRaceIndex;
	
	public RaceButtonData(int GlobalIdx, int CupIdx, int CupRaceIdx)
	{
		m_nGlobalRaceIndex = GlobalIdx;
		m_nCupIndex = CupIdx;
		m_nCupRaceIndex = CupRaceIdx;
	}
}

public class TopBar : MonoBehaviour {
	
	public Color  StartTextDisabledColor = new Color(0.2f,0.2f,0.2f, 0.2f);
	public Color  StartTextEnabledColor  = new Color(1,1,1,1);

	public UIButton     m_StartButton;
	
	public TopBarXSlide m_TopBarXSlide;
	
	public UIButton[]   m_RaceButtonArray;
	public TextBar      m_TextBar;
	
	public float        m_fTransitionDuration = 1.0f;
	
	/// <summary>
	/// A value of -1 means nothing is selected, and Update and SetVisible test for it.
	/// </summary>
	private int m_nSelectedRace = -1;
	private int m_nSelectedCup  = -1;
	private int m_nSelectedCupRaceIdx = -1;
	
	private float m_fHiddenY;
	private float m_fVisibleY;
	private float m_fBarHeight = 161.0f;
	
	public  float  m_fZ = 200;
	
	public  bool m_bIsVisible;
	private bool m_bTransitionning;
	
    void Start()
    {
		// The bar rests 161 units above the bottom when shown and just below it when hidden, e.g.
		// height 768 gives -607 and -768.
		m_fVisibleY = m_fBarHeight - Camera2D.s_Height;
		m_fHiddenY = m_fVisibleY - m_fBarHeight;
		
		transform.localPosition = new Vector3(0.0f, m_fHiddenY, m_fZ);
		
		// Hook up the delegates for the race buttons
		int nNbRaceButtons = m_RaceButtonArray.Length;
		for (int i = 0 ; i < nNbRaceButtons ; i++)
		{
			m_RaceButtonArray[i].SetValueChangedDelegate(RaceClicked);
			
			// Assign data to each button
			m_RaceButtonArray[i].data = new RaceButtonData(i, -1, -1);
		}
		
		m_StartButton.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		m_StartButton.spriteText.SetColor(StartTextDisabledColor);
		
		m_StartButton.SetValueChangedDelegate(StartClicked);
		
		// Initialize the xslider's position
		if (m_TopBarXSlide != null)
		{
			// m_fHiddenY is normally negative, so this puts the root above the scene, e.g. hiddenY
			// -768 gives y 1536.
			m_TopBarXSlide.m_HiddenRaceRoot.transform.position = Vector3.down * (2.0f * m_fHiddenY);
		}
	}
	
	void Update()
	{		
		GameContext context = GameSingleton.Instance.context;
		
		// Activate race buttons
		if (context.m_bUnlockCheat == false)
		{			
			if (m_RaceButtonArray != null)
			{
				int nbRaceButtons = m_RaceButtonArray.Length;
				
				if (nbRaceButtons > 0)
				{
					for (int i = 0 ; i < nbRaceButtons ; ++i)
					{
						if (m_RaceButtonArray[i] != null)
						{
							if (m_RaceButtonArray[i].controlState == UIButton.CONTROL_STATE.DISABLED)
							{
								m_RaceButtonArray[i].SetControlState(UIButton.CONTROL_STATE.NORMAL);
							}
						}
					}
				}
			}
		}
		
		if (m_nSelectedRace != -1)
		{
			// The selected button is forced back to ACTIVE unless the pointer is over it.
			if (m_RaceButtonArray[m_nSelectedRace].controlState != UIButton.CONTROL_STATE.OVER)
			{
				m_RaceButtonArray[m_nSelectedRace].SetControlState(UIButton.CONTROL_STATE.ACTIVE);
			}
			
			if (m_StartButton.controlState == UIButton.CONTROL_STATE.DISABLED)
			{
				m_StartButton.SetControlState(UIButton.CONTROL_STATE.NORMAL);
			}
			
			// The sine completes a cycle about every 0.42 s, fading the label between the two
			// colours and scaling it from 1.0 to 1.1.
			float fSin = Mathf.Sin(Time.time * 15.0f);
			m_StartButton.spriteText.SetColor(Color.Lerp(StartTextDisabledColor, StartTextEnabledColor, (fSin + 1.0f) / 2.0f));
			
			float fScale = fSin / 20.0f + 1.05f;
			m_StartButton.spriteText.transform.localScale = Vector3.one * fScale;
		}
		else
		{
			m_StartButton.SetControlState(UIButton.CONTROL_STATE.DISABLED);
			
			// The checks avoid resetting colour and scale every frame when they already hold these
			// values.
			if (m_StartButton.spriteText.color != new Color(0.2f,0.2f, 0.2f, 0.2f))
				m_StartButton.spriteText.SetColor(new Color(0.2f,0.2f, 0.2f, 0.2f));
			
			if (m_StartButton.spriteText.transform.localScale != Vector3.one)
				m_StartButton.spriteText.transform.localScale = Vector3.one;
		}
	}

	public void SetupFreeRun()
	{
		m_nSelectedRace = -1;
		m_nSelectedCup = -1;
		m_nSelectedCupRaceIdx = -1;
		
		m_TopBarXSlide.SetupFreeRun();
	}
	
	public void SetupCup(int nCupIndex)
	{
		m_nSelectedRace = -1;
		m_nSelectedCup = nCupIndex;
		m_nSelectedCupRaceIdx = -1;
	}
	
	public void SetupMulti()
	{
		m_nSelectedRace = -1;
		m_nSelectedCup = -1;
		m_nSelectedCupRaceIdx = -1;
		
		m_TopBarXSlide.SetupFreeRun();
	}
	
	public bool isTransitionning()
	{
		return m_bTransitionning || m_TextBar.isTransitionning();
	}
	
	public void SetVisible(bool bVisible)
	{
		// Calls made during a slide are ignored entirely, including the text and selection
		// changes.
		if (m_bTransitionning == false)
		{
			StartCoroutine(YSlide(bVisible));
			
			m_TextBar.SetVisible(bVisible);
			
			if (bVisible)
			{
				// Update texte
				switch(GameSingleton.Instance.context.raceMode)
				{
					case RaceMode.FreeRun : 
					case RaceMode.Multi :
					{
						m_TextBar.SetText(lwLangManager.GetInstance().GetString("str_menu_select"));
						break;
					}
					case RaceMode.Career : 
					{
						// The cup number is shown one-based with two digits, e.g. cup 0 uses key
						// str_menu_cup01.
						m_TextBar.SetText(lwLangManager.GetInstance().GetString("str_menu_cup" + string.Format("{0:00}",m_nSelectedCup+1)) 
							              + " : " + lwLangManager.GetInstance().GetString("str_menu_select"));
						break;
					}
				}
			}
			
			if (bVisible == false)
			{
				// Hiding drops the current selection, so reopening starts with nothing chosen.
				if(m_nSelectedRace != -1)
				{
					m_RaceButtonArray[m_nSelectedRace].SetControlState(UIButton.CONTROL_STATE.NORMAL);
					m_nSelectedRace = -1;
					m_StartButton.SetControlState(UIButton.CONTROL_STATE.DISABLED);
				}
			}
		}
	}
	
	protected IEnumerator YSlide(bool bVisible)
	{
		m_bTransitionning = true;
		
		float fTransitionRatio = 0;
		
		// The start point comes from the last finished state, not the current position.
		float fStartY = m_bIsVisible ? m_fVisibleY : m_fHiddenY;
		float fEndY = bVisible ? m_fVisibleY : m_fHiddenY;
		
		while (fTransitionRatio < 1.0f)
		{
			fTransitionRatio = Mathf.Clamp01( fTransitionRatio + Time.deltaTime / m_fTransitionDuration );
			
			// This is a cosine ease that starts and ends slowly; the ratio is clamped so the last
			// step lands exactly on 1.
			float fLerpParam = 0.5f - Mathf.Cos(fTransitionRatio * Mathf.PI) * 0.5f;
			
			transform.localPosition = new Vector3(0.0f, Mathf.Lerp(fStartY, fEndY, fLerpParam), m_fZ);
			
			yield return null;
		}
		
		transform.localPosition = new Vector3(0.0f, fEndY, m_fZ);
		
		// The flag changes only after the slide ends, so isTransitionning stays true for the whole
		// animation.
		m_bIsVisible = bVisible;
		
		m_bTransitionning = false;
	}
	
	public void RaceClicked(IUIObject obj)
	{
		UIButton btn = (UIButton)obj;
		RaceButtonData data = (RaceButtonData)btn.data;
		
		// The first click selects a race, a second click on the same race starts it, and clicking
		// a different race moves the selection.
		if (m_nSelectedRace == -1)
		{
			btn.SetControlState(UIButton.CONTROL_STATE.ACTIVE);
			
			m_nSelectedRace = data.m_nGlobalRaceIndex;
			if (data.m_nCupIndex != -1)
				m_nSelectedCup = data.m_nCupIndex;
			m_nSelectedCupRaceIdx = data.m_nCupRaceIndex;
		}
		else if (m_nSelectedRace == data.m_nGlobalRaceIndex)
		{
			StartClicked(obj);
		}
		else
		{
			m_RaceButtonArray[m_nSelectedRace].SetControlState(UIButton.CONTROL_STATE.NORMAL);
			
			m_nSelectedRace = data.m_nGlobalRaceIndex;
			if (data.m_nCupIndex != -1)
				m_nSelectedCup = data.m_nCupIndex;
			m_nSelectedCupRaceIdx = data.m_nCupRaceIndex;
		}
		
		GameSingleton.Instance.context.PlayOneShotSFX(SFX.Validate);
		
		RaceMode mode = GameSingleton.Instance.context.raceMode;
		
		if (m_nSelectedRace == -1)
		{
			m_TextBar.SetVisible(true);
		}
		else
		{
			m_TextBar.SetVisible(true);
			
			string sText = lwLangManager.GetInstance().GetString("str_menu_track" + m_nSelectedRace );
			
			if (mode == RaceMode.FreeRun || mode == RaceMode.Multi)
			{
				float fBestTime = GameSingleton.Instance.context.GetFreeRunBestTime(m_nSelectedRace);
				if (fBestTime > 0)
				{
					// For example, 83.456 s gives centiseconds 45, seconds 83, then 1 minute and
					// 23 seconds, shown as 01:23.45.
					int nCentiSec	=  (int)Mathf.Floor(fBestTime * 100.0f) % 100;
					int nSec		=  (int)Mathf.Floor(fBestTime);
					int nMin 		=  nSec / 60;
					        
					nSec %= 60;
					
					sText = sText + " - " + lwLangManager.GetInstance().GetString("str_menu_besttime") + ": "
						+ string.Format("{0:00}:{1:00}.{2:00}", nMin, nSec, nCentiSec);
				}
			}
			
			m_TextBar.SetText(sText);
		}
	}
	
	public void StartClicked(IUIObject obj)
	{
		GameSingleton.Instance.context.PlayOneShotSFX(SFX.Validate);
		
		GameContext context = GameSingleton.Instance.context;
		
		context.selectedRace 		= m_nSelectedRace;
		context.cupIdx 				= m_nSelectedCup;
		context.cupRaceIdx 			= m_nSelectedCupRaceIdx;	
		
		// The coroutine is started on this TopBar, so it stops if this object is disabled or
		// destroyed.
		RootMenu root = (RootMenu)FindObjectOfType(typeof(RootMenu));
		StartCoroutine(root.StartRace());
	}
}
