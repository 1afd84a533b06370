/*
 * Drives the career world map: the conflict buttons with their state sprites, the paths between
 * them, the difficulty buttons, and a bottom panel with the high score, a scrolling score list,
 * the star threshold and the conflict name. Start waits for save data, restores the career
 * position and refreshes the whole view. Button delegates then update the selection stored in the
 * shared GameContext and refresh the view again. A repeated selection or the start button calls
 * Validate, which loads a scene or sets up multiplayer hosting. When freemium is active, locked or
 * gated content opens a purchase popup instead.
 */
using UnityEngine;
using System.Collections;
using System;

/// <summary>
/// Pairs a conflict's state sprite with its button. The sprite's position also places the selection
/// marker.
/// </summary>
[Serializable]
public class ConflictButton
{
	public PackedSprite sprite;
	public UIButton button;
}

public class WorldMap : MonoBehaviour
{
	public ConflictButton[] m_conflictArray;
	public PackedSprite[] m_pathSpriteArray;
	public UIButton[] m_difficultyButtonArray;

	public Transform m_selectionTr;
	public Transform m_starInfoTr;
	public UIButton m_startButton;
	public UIButton m_backButton;
	public SpriteText m_difficultyStarText;
	public SpriteText m_highScoreValue, m_starValue;

	public SpriteText m_defilHighScore;
	public SpriteText m_conflictText;
	public PackedSprite m_psConflictState;
	public TextLine m_textLine;

	/// <summary>
	/// Taken from GameSingleton in Start and cleared in OnDestroy. The selected conflict and
	/// difficulty are read and written through it.
	/// </summary>
	GameContext  m_gameContext;

	/// <summary>
	/// Stays false until SetWorldMapEnabled(true) is called. While false, Validate and
	/// ReturnToMenuSolo do nothing.
	/// </summary>
	bool m_bIsEnabled;
	/// <summary>
	/// Upper limit on how many score entries go into the scrolling line.
	/// </summary>
	int m_nNombreHighScoreScrolling = 9;

	/// <summary>
	/// Last selection seen by UpdateCurrentSelection. When a tap matches both this and the previous
	/// difficulty, it validates, so a second tap on the same conflict starts it.
	/// </summary>
	int m_nPrevConflict = -1;
	int m_nPrevDifficulty = -1;

	//########################################

	IEnumerator Start() 
	{	
		if ( GameContext.DEBUG_ANDROID_FREEMIUM )
		{
			Debug.Log("Enter Start of WorldMap");
		}

		if ( m_defilHighScore != null )
		{
			m_textLine = m_defilHighScore.GetComponent<TextLine>();
		}

		m_gameContext = GameSingleton.Instance.context;
		m_gameContext.m_cheatCodes.AddCheatCodeCbk( OnCheatCode );

		// Polls once per frame. Nothing below runs until the save data is loaded, so the career
		// position and conflict states are available.
		while (!m_gameContext.IsSaveDataLoaded())
		{
			yield return new WaitForEndOfFrame();
		}

		m_gameContext.LoadCareerPosition(true);
		
		// A negative stored selection is clamped to the first conflict, because it indexes
		// m_conflictArray below.
		if ( m_gameContext.selectedConflict < 0 )
		{
			m_gameContext.selectedConflict = 0;
		}

		// Seeding the previous selection with the restored one means that tapping the already
		// highlighted conflict starts it right away.
		m_nPrevConflict = m_gameContext.selectedConflict;
		m_nPrevDifficulty = (int)m_gameContext.m_difficulty;

		if ( GameContext.DEBUG_ANDROID_FREEMIUM )
		{
			Debug.Log("InitWorldMap");
		}

		InitWorldMap();
		UpdateSelectionPosition( m_gameContext.selectedConflict );
		UpdateDifficultyButtons( (int)m_gameContext.m_difficulty );
		UpdateWorldMap();

		ConflictState cfState = m_gameContext.GetConflictState( m_gameContext.m_difficulty, m_gameContext.selectedConflict );
		UpdateBottomPanel( m_gameContext.selectedConflict, (int)m_gameContext.m_difficulty, cfState );

		if ( GameContext.IsFreemiumActivated() )
		{
			if ( GameContext.DEBUG_ANDROID_FREEMIUM )
			{
				Debug.Log("Add Freemium m_transactionCbk OnFreemiumTransaction");
			}
			// Removed again in OnDestroy under the same freemium condition.
			Freemium.GetInstance().m_transactionCbk += OnFreemiumTransaction;
		}

		if ( GameContext.DEBUG_ANDROID_FREEMIUM )
		{
			yield return null;
			yield return null;
			yield return null;
			yield return null;
			yield return null;
			yield return null;
			yield return null;
			yield return null;
		}

		// The loading screen is stopped only after the map has been fully refreshed.
		if ( GameSingleton.Instance.loading != null )
		{
			GameSingleton.Instance.loading.StopLoading();
		}

		if ( GameContext.DEBUG_ANDROID_FREEMIUM )
		{
			Debug.Log("End Start Of WorldMap");
		}
	}

	//########################################
	// Events
	//########################################
	
	void OnDestroy()
	{
		// Undoes the registrations made in Start.
		m_gameContext.m_cheatCodes.RemoveCheatCodeCbk( OnCheatCode );
		if ( GameContext.IsFreemiumActivated() )
			Freemium.GetInstance().m_transactionCbk -= OnFreemiumTransaction;
		m_gameContext = null;
	}

	void OnCheatCode( int nCode )
	{
		switch ( (CheatCodeType)nCode )
		{
			case CheatCodeType.MAP_NEXT:
				m_gameContext.WinNextConflict(false);
				// Wraps back to 0 after the last conflict: selection Conflict.Count-1 plus one
				// becomes 0.
				m_gameContext.selectedConflict++;
				if ( m_gameContext.selectedConflict == (int)Conflict.Count )
				{
					m_gameContext.selectedConflict = 0;
				}
				UpdateWorldMap();
				UpdateDifficultyButtons( (int)m_gameContext.m_difficulty );			
				break;
			case CheatCodeType.UNLOCK_ALL:
				// Performs DifficultyLevel.Count × Conflict.Count wins, which is one per conflict
				// per difficulty. The selection wraps each time it reaches Conflict.Count.
				for( int i=0; i<(int)DifficultyLevel.Count*(int)Conflict.Count; i++ )
				{
					m_gameContext.WinNextConflict(false);
					m_gameContext.selectedConflict++;
					if ( m_gameContext.selectedConflict == (int)Conflict.Count )
					{
						m_gameContext.selectedConflict = 0;
					}				
				}
				UpdateWorldMap();
				UpdateDifficultyButtons( (int)m_gameContext.m_difficulty );				
				break;
		}
	}

	//########################################
	// Worldmap
	//########################################

	void InitWorldMap()
	{
		int nNbConflicts = m_conflictArray.Length;

		if( nNbConflicts == 0 )
			Debug.LogError( "Error : No conflict found !" );

		// Init Conflict buttons
		for( int nConflict = 0; nConflict < nNbConflicts; nConflict++ )
		{			
			UIButton button = m_conflictArray[ nConflict ].button;
			if ( button != null )
			{
				// The button's data holds its conflict index, which OnConflictSelection reads
				// back.
				button.data = nConflict;
				button.AddValueChangedDelegate( OnConflictSelection );
			}			
		}

		// Init path between conflicts
		int nNbPath = m_pathSpriteArray.Length;
		if( nNbPath == 0 )
			Debug.LogError( "Error : No path found !" );

		if( m_selectionTr == null )
			Debug.LogError( "Error : No selection found !" );

		// Difficulties
		int nNbDifficulties = m_difficultyButtonArray.Length;
		if( nNbDifficulties == 0 )
			Debug.LogError( "Error : No difficulty found !" );

		for( int nDifficulty = 0; nDifficulty < nNbDifficulties; nDifficulty++ )
		{
			UIButton button = m_difficultyButtonArray[ nDifficulty ];
			// Holds the difficulty index, which OnDifficultySelection reads back.
			button.data = nDifficulty;
			button.SetValueChangedDelegate( OnDifficultySelection );
		}

		// Start button
		if( m_startButton == null )
			Debug.LogError( "Error : No start button found !" );

		m_startButton.SetValueChangedDelegate( OnStartValidation );

		// Back button
		if( m_backButton == null )
			Debug.LogError( "Error : No back button found !" );

		m_backButton.SetValueChangedDelegate( OnBackValidation );
	}

	public void ResetWorldMap()
	{
		m_gameContext.m_difficulty = DifficultyLevel.EASY;
		m_gameContext.selectedConflict = 0;

		UpdateDifficultyButtons( (int)m_gameContext.m_difficulty );
		UpdateSelectionPosition( m_gameContext.selectedConflict );

		m_startButton.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		UpdateBottomPanel( m_gameContext.selectedConflict, (int)m_gameContext.m_difficulty, ConflictState.NEXT );

		UpdateWorldMap();
	}

	/// <summary>
	/// Refreshes every conflict sprite for the current difficulty. Each path is shown only when the
	/// conflict it leads to is unlocked.
	/// </summary>
	public void UpdateWorldMap()
	{
		int nNbConflict = m_conflictArray.Length;
		for( int nConflict = 0; nConflict < nNbConflict; nConflict++ )
		{
			// Conflict Buttons
			PackedSprite sprite = m_conflictArray[ nConflict ].sprite;
			if ( sprite != null )
			{
				ConflictState cfState = m_gameContext.GetConflictState( m_gameContext.m_difficulty, nConflict );
				UpdateStateSprite( sprite, cfState, nConflict );
			}
		}

		// Conflict Path
		int nNbPath = m_pathSpriteArray.Length;
		for( int nLink = 0; nLink < nNbPath; nLink++ )
		{
			PackedSprite sprite = m_pathSpriteArray[ nLink ];
			if ( sprite != null )
			{
				// Path nLink belongs to conflict nLink+1. For example, path 0 becomes visible once
				// conflict 1 is no longer LOCKED.
				ConflictState cfState = m_gameContext.GetConflictState( m_gameContext.m_difficulty, nLink+1 );
				sprite.renderer.enabled = ( cfState != ConflictState.LOCKED );
			}
		}
	}
	
	/// <summary>
	/// Applies the selection already stored in the context. It moves the marker, enables start only
	/// for an unlocked conflict and refreshes the bottom panel, then may open the freemium popup or
	/// validate.
	/// </summary>
	void UpdateCurrentSelection()
	{
		int nConflict = m_gameContext.selectedConflict;
		DifficultyLevel nDifficulty = m_gameContext.m_difficulty;
		int nNumDifficulty = (int)nDifficulty;

		UpdateSelectionPosition(nConflict);
				
		ConflictState cfState = m_gameContext.GetConflictState( nDifficulty, nConflict );
		bool bIsLocked = ( cfState == ConflictState.LOCKED );

		m_startButton.SetControlState( bIsLocked ? UIButton.CONTROL_STATE.DISABLED : UIButton.CONTROL_STATE.NORMAL );
		UpdateBottomPanel( nConflict, nNumDifficulty, cfState );

		if ( GameContext.IsFreemiumActivated() )
		{
			// This path returns before the previous selection is updated, so the next tap is still
			// compared against the earlier choice.
			if ( bIsLocked || (nConflict > GameContext.FREEMIUM_TRACK_NEED_FACEBOOK) )
			{
				OpenFreemiumPopup();
				return;
			}
		}

		// Validates only on a repeated, unlocked selection. The first tap on a new conflict or
		// difficulty only selects it.
		if ( nConflict == m_nPrevConflict && nNumDifficulty == m_nPrevDifficulty && !bIsLocked )
		{
			Validate();
		}

		m_nPrevConflict = nConflict;
		m_nPrevDifficulty = nNumDifficulty;
		
	}

	public void UpdateSelectionPosition( int nNumConflict )
	{
		ConflictButton conflict = m_conflictArray[ nNumConflict ];

		Vector3 conflictPos = conflict.sprite.transform.localPosition;
		Vector3 localPos = m_selectionTr.localPosition;
		// Only x and y are copied from the conflict sprite, so the marker keeps its own z.
		// nNumConflict must be a valid index into m_conflictArray.
		localPos.x = conflictPos.x;
		localPos.y = conflictPos.y;
		m_selectionTr.localPosition = localPos;
	}

	public void UpdateDifficultyButtons( int nNumDifficulty )
	{		
		if ( m_gameContext == null )
		{
			Debug.LogWarning("UpdateDifficultyButtons - m_gameContext is null !");
			return;
		}

		if ( m_difficultyButtonArray == null )
		{			
			Debug.LogWarning("UpdateDifficultyButtons - m_difficultyButtonArray is null !");
			return;
		}

		int nCareerDifficulty = m_gameContext.GetCareerDifficulty();

		int nNbDifficulties = m_difficultyButtonArray.Length;
		for( int difficulty = 0; difficulty < nNbDifficulties; difficulty++ )
		{	
			bool bIsCurrent = difficulty == nNumDifficulty;
			// Difficulties above the career difficulty count as locked.
			bool bIsLocked = difficulty > nCareerDifficulty;

			// Text colour is the configured difficulty colour for the current level, gray when
			// locked, and white otherwise. The current level also gets larger text: 30 instead of
			// 20.
			Color color = bIsCurrent ? GameSingleton.Instance.config.m_difficultyColor : bIsLocked ? Color.gray : Color.white;
			float fTextSize = bIsCurrent ? 30 : 20;

			UIButton button = m_difficultyButtonArray[ difficulty ];

			if ( button != null )
			{
				button.SetColor( bIsLocked ? Color.gray : Color.white );

				SpriteText text = button.GetComponentInChildren<SpriteText>();
				text.SetColor( color );
				text.SetCharacterSize( fTextSize );

				// When freemium is active, locked buttons stay pressable so that
				// OnDifficultySelection can open the purchase popup.
				if (!GameContext.IsFreemiumActivated())
				{
					button.SetControlState( bIsLocked ? UIButton.CONTROL_STATE.DISABLED : UIButton.CONTROL_STATE.NORMAL );
				}
				// Patch update
				if ( bIsCurrent && difficulty == nCareerDifficulty )
				{
					int nConflictMax = m_gameContext.GetCareerConflict();
					// cap number of conflict if downgrade difficulty
					if ( m_gameContext.selectedConflict > nConflictMax )
					{
						m_gameContext.selectedConflict = nConflictMax;
					}
				}
				if ( bIsCurrent )
				{
					// Update Star Count
					if( m_starInfoTr != null )
					{
						// The star info block is reparented under the current difficulty button
						// and centred on it.
						m_starInfoTr.parent = button.transform;
						m_starInfoTr.localPosition = Vector3.zero;
					}
					if ( m_difficultyStarText != null )
					{
						// Shows two digits over ten. For example, a star count of 7 shows "07/10".
						m_difficultyStarText.Text = m_gameContext.GetDifficultyStarCount(difficulty).ToString("#00") + "/" + 10.ToString("#00");
					}
				}
			}
			else
			{
				Debug.LogWarning("UpdateDifficultyButtons : m_difficultyButtonArray[" + difficulty + "] is null !!!");
			}
		}
	}

	void UpdateBottomPanel( int nNumConflict, int nNumDifficulty, ConflictState cfState )
	{
		GameConfig config = GameSingleton.Instance.config;

		string sNameHighScore = m_gameContext.GetNameOfHighScoreConflict( nNumDifficulty, nNumConflict );
		int nHighScore = m_gameContext.GetHighScoreConflict( nNumDifficulty, nNumConflict );
		bool bIsHighScorePlayer = m_gameContext.IsHighScoreDoneByPlayer( nNumDifficulty, nNumConflict );
		string sHighScore = string.Empty;
		// The score line is prefixed with the user or AI colour from the config, depending on who
		// set the score.
		sHighScore += bIsHighScorePlayer?config.m_userScoreColor:config.m_aiScoreColor;
		sHighScore += (sNameHighScore + " : " + GameContext.ValToScore(nHighScore));
		m_highScoreValue.Text = sHighScore;

		// Passing -1 as the conflict number makes the star icon on the panel sprite appear without
		// delay.
		UpdateStateSprite( m_psConflictState, cfState, -1 );
		UpdateScrollingScore( nNumConflict, nNumDifficulty );
		UpdateStarScore( nNumConflict, nNumDifficulty );

		m_conflictText.Text = GameContext.GetConflictName( nNumConflict );
		
	}

	void UpdateScrollingScore(int nNumConflict, int nDifficulty)
	{
		GameConfig config = GameSingleton.Instance.config;
		ScoreData scoreData = m_gameContext.GetSaveGame().scoreData;
		// Score tables are stored difficulty by difficulty. For example, difficulty 1 with
		// conflict 2 reads entry Conflict.Count + 2.
		int nTrackId = nNumConflict + nDifficulty * (int)Conflict.Count;

		int nLineCount = scoreData.entries[nTrackId].Length;

		System.Text.StringBuilder strBuilder = new System.Text.StringBuilder( string.Empty );
		// Entry 0 is skipped, and at most m_nNombreHighScoreScrolling of the remaining entries are
		// listed. With 5 entries, the loop covers entries 1 to 4 and shows them as ranks 2 to 5.
		int nNumMinAffiche = Mathf.Min( m_nNombreHighScoreScrolling, nLineCount-1 );
		string sName;
		for ( int line = 0; line < nNumMinAffiche; line++ )
		{
			bool bIsPlayer = scoreData.entries[nTrackId][line+1].bIsPlayerScore;
			// An entry with an empty name is shown under a fixed name.
			if ( scoreData.entries[nTrackId][line+1].sName == string.Empty )
			{
				sName = "TOTORO";
			}
			else
			{
				sName = scoreData.entries[nTrackId][line+1].sName;
			}
			if ( line > 0 )	
			{
				strBuilder.Append(" | ");
			}
			strBuilder.Append( bIsPlayer?config.m_userScoreColor:config.m_aiScoreColor );
			strBuilder.Append( (line+2).ToString() + ". " + sName + " - " + GameContext.ValToScore(scoreData.entries[nTrackId][line+1].nScore) );
			strBuilder.Append( Color.white );
		}
		strBuilder.Append(" | ");
				
		string sScrolling = strBuilder.ToString();
		// The text and clipping rectangle are reset, and the scrolling updated, only when the
		// string changes. When scores are unchanged, the current scroll is left alone.
		if ( m_defilHighScore.Text != sScrolling )
		{
			m_defilHighScore.Text = sScrolling;

			float fZ = -0.9f;
			float fZtxt = 1.8f;
			Vector3 v3Top = Vector3.up * 10 + Vector3.forward * fZ;
			Vector3 v3Right = Vector3.up * 10 + Vector3.forward * fZ + Vector3.right * 20;
			Vector3 v3Down = Vector3.down * 10 + Vector3.forward * fZtxt;

			// The clip box spans 20 units to the right, and from 10 units up to 10 units down.
			m_defilHighScore.ClippingRect = new Rect3D( v3Top, v3Right, v3Down );
			if ( m_textLine != null )
			{
				m_textLine.UpdateTextScrolling();
			}
		}
	}
	void UpdateStateSprite( PackedSprite sprite, ConflictState cfState, int nNumConflict )
	{
		// Conflict Buttons
		if( sprite != null )
		{
			string sState = String.Empty;
			// WIN and STAR play the same "Done" animation. They differ only in the star icon,
			// which StartHideShowStar controls.
			switch (cfState)
			{
				case ConflictState.LOCKED: sState = "Lock";	break;
				case ConflictState.NEXT: sState = "Current"; break;
				case ConflictState.WIN: sState = "Done"; break;
				case ConflictState.STAR: sState = "Done"; break;
			}

			sprite.PlayAnim( sState );

			// special trick star made for avoid bug between status DONE to STAR
			StartCoroutine( StartHideShowStar( sprite.transform.Find("Star_Icon"), cfState == ConflictState.STAR, nNumConflict ) );
		}
	}

	/// <summary>
	/// Hides the star icon at once. For STAR, it shows the icon again after a delay of 0.5 s plus
	/// 0.1 s per conflict index, so conflict 3 waits 0.8 s. A negative index shows the icon
	/// immediately.
	/// </summary>
	IEnumerator StartHideShowStar( Transform starTr, bool bEnabled, int nNumConflict )
	{
		if ( starTr != null )
		{
			DifficultyLevel nStartDifficulty = m_gameContext.m_difficulty;
			starTr.renderer.enabled = false;

			if ( bEnabled )
			{
				if ( nNumConflict >= 0 )
				{
					yield return new WaitForSeconds( 0.5f + nNumConflict * 0.1f );
				}
				// If the difficulty changed during the wait, the icon stays hidden because the
				// sprite now shows another difficulty.
				if ( nStartDifficulty == m_gameContext.m_difficulty )
				{
					starTr.renderer.enabled = true;
				}
			}
		}
	}

	void UpdateStarScore(int nConflictId, int nDifficulty)
	{
		GameContext gameContext = GameSingleton.Instance.context;

		// A conflict index out of range leaves the star text unchanged. A threshold of zero or
		// less shows "UNDEF".
		if (nConflictId >= 0 && nConflictId < (int)Conflict.Count)
		{
			int nMinScoreStar = gameContext.GetScoreToObtainStar( nConflictId, nDifficulty );			
			if ( nMinScoreStar > 0 )
			{
				m_starValue.Text = GameContext.ValToScore(nMinScoreStar);
			}
			else
			{
				m_starValue.Text = "UNDEF";
			}
		}
	}
	
	/// <summary>
	/// Records the chosen track and the conflict and difficulty in the context. It then applies the
	/// freemium gates and the multiplayer setup, and finally loads a scene.
	/// </summary>
	public void Validate()
	{		
		if ( !m_bIsEnabled )
		{
			return;
		}
		
		int nConflict = m_gameContext.selectedConflict;
		DifficultyLevel nDifficulty = m_gameContext.m_difficulty;
		int nNumDifficulty = (int)nDifficulty;
		
		// Maps the conflict index to a track through the config table, so nConflict must lie
		// within that table.
		m_gameContext.selectedRace = GameSingleton.Instance.config.conflictToTrackArray[nConflict];
		m_gameContext.UpdateConflictDif( nConflict, nNumDifficulty );		
		
		if ( GameContext.IsFreemiumActivated() )
		{
			// This track requires a share first. If the player has not shared yet, the share popup
			// and its follow-up coroutine start and no race is launched.
			if ( nConflict == GameContext.FREEMIUM_TRACK_NEED_FACEBOOK )
			{
				bool bHasShared = Freemium.HasSharedOnFacebook();
				Debug.Log("HasSharedOnFacebook " + bHasShared);
				if ( !bHasShared )
				{
					// Special Publish for Facebook Need
					StartCoroutine( BuyPopup.GetInstance().ShowSharePopup() );
					StartCoroutine( WaitForSharePopup() );
					return;
				}
			}
			else if ( nConflict > GameContext.FREEMIUM_TRACK_NEED_FACEBOOK )
			{
				OpenFreemiumPopup();
				return;
			}
		}
				
		bool bIsMultiRaceMode = m_gameContext.raceMode == RaceMode.Multi;
		if (bIsMultiRaceMode == true)
		{	
			m_gameContext.m_bIsInDeconnection = false;
			// Without a network message component, this call only sets up hosting: it instantiates
			// the network prefab under the context, hosts, and lets RootMenu wait for another
			// player. With one, it sends a restart for this conflict and then loads the race.
			if (m_gameContext.netRcpMsg == null)
			{
				if ( GameContext.NET_USE_SINGLE_TEST )
				{
					m_gameContext.Application_LoadLevel("Race");
				}
				else
				{
					GameObject networkPrefab = Resources.Load("Network/UDPNetwork") as GameObject;
					if(networkPrefab != null)
					{
						m_gameContext.NetworkPrefabInstance = GameContext.Instantiate(networkPrefab) as GameObject;
						m_gameContext.NetworkPrefabInstance.transform.parent = m_gameContext.transform;
						m_gameContext.netRcpMsg = m_gameContext.NetworkPrefabInstance.GetComponent<NetRcpMsg>();
				
						UDPConnection udpConnex = m_gameContext.NetworkPrefabInstance.GetComponent<UDPConnection>();
						if (udpConnex != null)
						{
							udpConnex.Host();			
							
							RootMenu rootMenu =  (RootMenu)FindObjectOfType(typeof( RootMenu ));
							StartCoroutine( rootMenu.StartWaitingForOtherPlayer(udpConnex ) );
						}		
					} 	
				}	
				return;
			}			
			else
			{
				m_gameContext.netRcpMsg.SendRcpMsgRestart(nConflict);
			}
		}
		
		// Conflict 0 in single play goes through the intro cutscene first.
		if (nConflict == 0 && !bIsMultiRaceMode)
		{
			m_gameContext.Application_LoadLevel("CutScene_Intro");    
		}
		else
		{
			m_gameContext.Application_LoadLevel("Race");
		}
	}
		
	//########################################
	// Events
	//########################################

	void OnConflictSelection( IUIObject obj )
	{
		UIButton button = (UIButton)obj;
		// The conflict index was stored on the button by InitWorldMap.
		int iNumConflict = (int)button.data;

		m_gameContext.selectedConflict = iNumConflict;

		m_gameContext.PlayOneShotSFX( SFX.Validate );

		UpdateCurrentSelection();
	}

	/// <summary>
	/// Waits for an answer to the share popup. On yes, it connects to Facebook, waits at most 5
	/// seconds for the connection, then publishes the localised post. On no, it logs out.
	/// </summary>
	IEnumerator WaitForSharePopup()
	{
		BuyPopup popup = BuyPopup.GetInstance();
		
		while( !popup.m_bResponded ) // Waiting for a reponse
		{
			yield return null;
		}
		
		if( popup.m_bResponse ) // Buy response
		{
			if ( Application.isEditor )
			{
				// In the editor the shared flag is set at once. Elsewhere FacebookEvent sets it.
				Freemium.SetSharedOnFacebook(true);
			}
			lwLangManager langMng = lwLangManager.GetInstance();
			string NamePublication = langMng.GetString("str_fre_fb_name");
			string CaptionPublication = langMng.GetString("str_fre_fb_caption");
			string DescriptionPublication = langMng.GetString("str_fre_fb_desc");
			string URLPublication = GameContext.FACEBOOK_NAME_URL;
			string URLIcon = GameContext.FACEBOOK_ICON_URL;
			
			if ( GameContext.DEBUG_ANDROID_FREEMIUM )
			{
				Debug.Log("Init ASE_Facebook");
			}
			ASE_Facebook.Connect(GameContext.FACEBOOK_APPID);
			ASE_Facebook.SetGameObjectName( name );
			float fTime = 0;
			float fDelayMax = 5;
			// fTime accumulates frame time. Once it passes 5, the coroutine ends without
			// publishing.
			while( !ASE_Facebook.IsConnected() && fTime <= fDelayMax )
			{
				fTime += Time.deltaTime;
				yield return null;
			}
			if ( fTime > fDelayMax )
				yield break;
			
			ASE_Facebook.Publish( NamePublication, CaptionPublication, DescriptionPublication, URLPublication, URLIcon );
		}	
		else
		{
			// exit
			ASE_Facebook.Logout();
		}
	}

	void FacebookEvent( String sData )
	{
		int nEventId = ASE_Tools.GetDataEvent( sData );

		// Only the publication-shared event has an effect: it records the share, so the gated
		// track can start on the next Validate.
		switch ( (ASE_Facebook.FacebookEvent)nEventId )
		{
			case ASE_Facebook.FacebookEvent.FBEVENT_PUBLICATION_DID_SHARED:
				Freemium.SetSharedOnFacebook(true);
				break;
		}
	}

	void OnDifficultySelection( IUIObject obj )
	{
		UIButton button = (UIButton)obj;
		int nNumDifficulty = (int)button.data;

		// Selecting the current difficulty again does nothing. When freemium is active, any change
		// opens the purchase popup instead.
		if ( nNumDifficulty != (int)m_gameContext.m_difficulty )
		{
			if ( GameContext.IsFreemiumActivated() )
			{
				OpenFreemiumPopup();
				return;
			}
			// The buttons are updated with the new index before m_difficulty changes, and that
			// call may cap selectedConflict. UpdateCurrentSelection then sees a new difficulty, so
			// it only selects and does not validate.
			UpdateDifficultyButtons( nNumDifficulty );
			m_gameContext.m_difficulty = (DifficultyLevel)nNumDifficulty;
			UpdateCurrentSelection();
			UpdateWorldMap();
			m_gameContext.PlayOneShotSFX( SFX.Validate );
		}
	}

	void OnStartValidation( IUIObject obj )
	{
		Validate();
		// The sound plays even when Validate returned early, for example while the map is
		// disabled.
		m_gameContext.PlayOneShotSFX( SFX.Validate );
	}

	void OnBackValidation( IUIObject obj )
	{
		ReturnToMenuSolo();
	}	

	//########################################
	// Network
	//########################################

	public void ReturnToMenuSolo()
	{
		if ( m_bIsEnabled )
		{
			// In multiplayer, the concurrent and network data are torn down before the menu
			// transition.
			if ( m_gameContext.raceMode == RaceMode.Multi)
			{
				m_gameContext.DestroyConcurrentData();
				m_gameContext.DestroyNetworkObject();
			}
			RootMenu rootMenu =  (RootMenu)FindObjectOfType(typeof( RootMenu ));
			int nState = 0;
			rootMenu.StartTransition( nState );
			m_gameContext.PlayOneShotSFX( SFX.Back );
		}
	}
				
	//########################################
	// Functionalities
	//########################################

	public void SetWorldMapEnabled( bool bIsEnabled )
	{
		m_bIsEnabled = bIsEnabled;
		foreach ( Transform child in transform ) // the map is seen only while it has the focus
			child.gameObject.SetActive( bIsEnabled );
		if ( m_textLine != null )
		{
			m_textLine.SetVisible( bIsEnabled );
		}
	}

	void OpenFreemiumPopup()
	{
		StartCoroutine( OpenAndWaitFreemiumPopup() );
	}
	IEnumerator OpenAndWaitFreemiumPopup()
	{
		// Colliders under the map are turned off while the purchase popup is open, so map buttons
		// cannot be pressed behind it. They come back once Freemium reports that the popup has
		// closed.
		lwUtils.SetColliderRecursively( this.transform, false );	
		Freemium.OpenPopup();
		while( Freemium.IsPopupOpened() ) // Waiting for valid or for unvalid purchase
		{
			yield return null;
		}

		lwUtils.SetColliderRecursively( this.transform, true );		
	}

	void OnFreemiumTransaction(bool bOk)
	{
		// Only a successful purchase refreshes the difficulty buttons, so their locked state
		// reflects the new purchase.
		if (bOk)
		{
			// Update whole interface
			if ( GameContext.DEBUG_ANDROID_FREEMIUM )
			{
				Debug.Log("OnFreemiumTransaction - UpdateDifficultyButtons");
			}
			UpdateDifficultyButtons( (int)m_gameContext.m_difficulty );
		}		
	}
}
