/*
 * Shows a high-score table in a popup, filtered by a track and a difficulty picked with left and
 * right buttons. Start puts the popup off the GUI layer, waits for the language manager, builds
 * one SpriteText per column and score row under each column title, then waits for save data before
 * wiring the choices and filling the table. Each choice change wraps its index, updates its label
 * and calls UpdateValues to refill the texts. The leaderboard button is wired on the iPhone build
 * and hidden elsewhere.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One cycling option: nNumChoice is the current index in 0..nChoiceCount-1, and the two buttons
/// step it down or up with wrap-around.
/// </summary>
[Serializable]
public class EntryChoice
{
    public SpriteText   m_text;
    public int nNumChoice = 0;
    public int nChoiceCount = 0;
    public UIButton      m_leftBtn;
    public UIButton      m_rightBtn;
}

public class RecordsPopup : MonoBehaviour
{
    public  EntryChoice     m_trackChoice;
    public  EntryChoice     m_difficultyChoice;
    public  SpriteText[]    m_titleTextArray;
    public UIButton 		m_LeaderBoardBtn;
    public TextAsset        m_fontText;
    public Material         m_fontMat;

    private lwLangManager        m_langManager;
    /// <summary>
    /// Filled row by row: index i is column i % column count, row i / column count.
    /// </summary>
    private SpriteText[]    m_valueTextArray;
    private GameContext     m_context;

    // Use this for initialization
    IEnumerator Start()
    {
        // Puts the popup on the Ignore Raycast layer rather than GUI.
        SetEnabled(false);
        m_context    = GameSingleton.Instance.context;
        
        m_langManager = lwLangManager.GetInstance();
        // Waits for the language manager, since the difficulty label is read from it during
        // InitChoice.
        while (!m_langManager.IsInitialized) {
            yield return new WaitForEndOfFrame();
        }


        // Create the game objects and the text format according to the data we have
        if (m_titleTextArray != null) {

            int nColCount = m_titleTextArray.Length;
            int nEntryCount = ScoreData.MAX_ENTRIES;
            int nValueCount = nColCount * nEntryCount;

            m_valueTextArray = new SpriteText[nValueCount];

            GameObject     go = null;
            // Create the value game objects
            for(int i=0 ; i<nValueCount ; i++)
            {
                // With three columns, i = 7 lands in column 1, row 2.
                int nCol = i % nColCount;
                int nRow = i / nColCount;

                go = new GameObject("value_" + nCol + "_" + nRow);

                go.transform.parent    = m_titleTextArray[nCol].transform;
                // Rows sit 40 units apart below their title, the first 60 units down; first-column
                // values are shifted a further 80 units right below.
                go.transform.localPosition    = Vector3.down * ((nRow+1)*40 + 20);
                SpriteText         text =    go.AddComponent<SpriteText>();
                text.characterSize      = 30;
                text.offsetZ            = -1.0f;
                text.Anchor             = SpriteText.Anchor_Pos.Middle_Center;
                text.SetFont(m_fontText, m_fontMat);


                if (nCol == 0) {
                    go.transform.localPosition += Vector3.right * 80;
                }
                
                
                if (nCol == nColCount-1) {
                    text.SetAlignment(SpriteText.Alignment_Type.Right);
                    text.SetAnchor(SpriteText.Anchor_Pos.Middle_Right);
                }
                
                m_valueTextArray[i] = text;
            }
            
        }
        
        // UpdateValues reads the save game, so the choices are only set up once the save data has
        // loaded.
        while (!m_context.IsSaveDataLoaded()) {
					yield return null;
        }
        
        
        // InitChoice calls each handler with null, which shows the first track and difficulty
        // without changing the index.
        InitChoice(m_trackChoice, UpdateTrackChoice);
        InitChoice(m_difficultyChoice, UpdateDifficultyChoice);

        if( m_LeaderBoardBtn != null )
        {
        	if( GameContext.IPHONE_VERSION )
        	{
	        	m_LeaderBoardBtn.SetValueChangedDelegate (OnLeaderBoardPress);
  			}
  			else
  			{
  				m_LeaderBoardBtn.gameObject.SetActiveRecursively( false );
  			}
        }
    }

    void OnDestroy()
    {
        m_langManager = null;
    }

	public void SetEnabled(bool bEnabled)
	{
        lwUtils.SetLayerRecursively(transform, LayerMask.NameToLayer(bEnabled ? "GUI" : "Ignore Raycast"));
	}

    private void InitChoice(EntryChoice choice, EZValueChangedDelegate cbk)
    {
        // The data value tells ChangeChoice the direction: 0 steps left, 1 steps right.
        choice.m_leftBtn.data = 0;
        choice.m_leftBtn.SetValueChangedDelegate(cbk);
        
        choice.m_rightBtn.data = 1;
        choice.m_rightBtn.SetValueChangedDelegate(cbk);
        
        if (cbk != null) {
            cbk(null);
        }        
    }

    private void UpdateTrackChoice(IUIObject obj)
    {
        if (obj != null) {
            ChangeChoice((UIButton)obj, m_trackChoice);
        }
        
        int nConflict = m_trackChoice.nNumChoice;
        
        m_trackChoice.m_text.Text = GameContext.GetConflictName(nConflict);
        
        UpdateValues();        
    }

    private void UpdateDifficultyChoice(IUIObject obj)
    {
        if (obj != null) {
            ChangeChoice((UIButton)obj, m_difficultyChoice);
        }
		
        // Keys are numbered from 1, so index 0 reads str_mnu_difficulty1.
        string sDifficulty = lwLangManager.GetInstance().GetString("str_mnu_difficulty" + (m_difficultyChoice.nNumChoice+1).ToString());

		m_difficultyChoice.m_text.Text = sDifficulty;
        
        UpdateValues();
    }
    
    private void ChangeChoice(UIButton btn, EntryChoice choice)
    {
        if ((int)btn.data > 0) {
            // RIGHT
            choice.nNumChoice++;
        } else {
            // LEFT
            choice.nNumChoice--;
        }
        
        // Wraps both ways: with 3 choices, stepping left from 0 gives 2 and stepping right from 2
        // gives 0.
        if (choice.nNumChoice < 0) {
            choice.nNumChoice = choice.nChoiceCount-1;
        }
        if (choice.nNumChoice == choice.nChoiceCount) {
            choice.nNumChoice = 0;
        }
    }
    
    public void UpdateValues()
    {
        GameConfig      cfg = GameSingleton.Instance.config;
        ScoreData       data = m_context.GetSaveGame().scoreData;

        int nConflict    = 0;
        int nConflictCount = (int)Conflict.Count;

        nConflict        = m_trackChoice.nNumChoice;
                
        int nDifficulty = m_difficultyChoice.nNumChoice;

        int     nColCount = m_titleTextArray.Length;
        int     nEntryCount = ScoreData.MAX_ENTRIES;
        int     nValueCount = nColCount * nEntryCount;
        
        // Score tables are stored difficulty-major: with 4 conflicts, difficulty 1 and track 2 use
        // entry 6.
        int     nEntryIdx = nConflict + (nDifficulty * nConflictCount);
        
        for(int j=0 ; j<nValueCount ; j++)
        {
            int     nCol = j % nColCount;
            int     nRow = j / nColCount;
            bool isPlayerScore = data.entries[nEntryIdx][nRow].bIsPlayerScore;
            SpriteText text = m_valueTextArray[j];
            
            text.SetColor(isPlayerScore ? cfg.m_userScoreColor : cfg.m_aiScoreColor);
            
            // Column 0 holds the rank from 1, column 1 the name and column 2 the formatted score;
            // any further column keeps only its colour.
            switch (nCol)
            {
            case 0:
                text.Text   = (nRow+1).ToString();
                break;
            case 1:
                text.Text   = data.entries[nEntryIdx][nRow].sName;
                break;
                
            case 2:
                text.Text   = GameContext.ValToScore(data.entries[nEntryIdx][nRow].nScore);
                break;
            }
        }
    }

    /// <summary>
    /// Opens the leaderboard for the currently shown track and difficulty indices.
    /// </summary>
    public void OnLeaderBoardPress(IUIObject obj)
    {
        GameSingleton.ShowLeaderBoardID(
            m_trackChoice.nNumChoice,
            m_difficultyChoice.nNumChoice);
    }
}
