/*
 * Computes the end-of-mission score breakdown and drives the result screen. EndScoreData holds one
 * value/score pair per EndScoreType and turns raw values into a total using the difficulty preset.
 * EndBoxTexts.ShowRanking, run as a coroutine, writes the breakdown into text arrays through
 * FillEndScore, then follows a multiplayer path or a solo path. The multiplayer path waits for the
 * opponent's data and marks winners. The solo path picks a comment, records a qualifying score and
 * animates the medal. Callbacks attached there open the report panel or the leaderboard, or take
 * the name from the popup.
 */
using UnityEngine;
using System.Collections;


[System.Serializable]
public class EndScoreData
{
	public int				m_nTotalScore;
	/// <summary>
	/// One entry per EndScoreType, indexed by casting the enum; ComputeTotalScore expects the
	/// ENEMIES, OBSTACLES and BONUS scores and every fValue to be set already.
	/// </summary>
	public EndScoreByTypeData[] m_data = new EndScoreByTypeData[(int)EndScoreType.Count];
	
	/// <summary>
	/// Life, missile and distance scores are raw values times preset rates. The six category scores
	/// are summed, and only then is the precision bonus taken as a percentage of that sum, so it
	/// never counts toward its own base. Example: sum 10000, precision 0.8 and preset bonus 20 give
	/// 10000 × 0.8 × 20 × 0.01 = 1600, for a total of 11600.
	/// </summary>
	public void ComputeTotalScore()
	{
		// compute life percentage 
		GameContext gc = GameSingleton.Instance.context;
		int nDifficulty = (int)gc.m_difficulty;
		FF_DifficultyPreset preset = GameSingleton.Instance.assetHolder.GetDifficultyPreset(nDifficulty);
		float		fLifePercent = m_data[(int)EndScoreType.PLAYERLIFE].fValue;
		int 		nNbRemainingMissile = Mathf.RoundToInt(m_data[(int)EndScoreType.MISSILES].fValue);
		float		fRatePrecision = m_data[(int)EndScoreType.PRECISION].fValue;
		float		fDistance = m_data[(int)EndScoreType.DISTANCE].fValue;
		// Life is a fraction turned into whole percent, so 0.756 becomes 76 before being
		// multiplied by the per-percent rate.
		int 		nLifeInRatio = Mathf.RoundToInt(fLifePercent * 100);
		m_data[(int)EndScoreType.PLAYERLIFE].nScore = nLifeInRatio * preset.m_nScoreByLifePercent;
		m_data[(int)EndScoreType.MISSILES].nScore = nNbRemainingMissile * preset.m_nScoreByRemainingMissiles;
		m_data[(int)EndScoreType.DISTANCE].nScore = Mathf.RoundToInt(fDistance * preset.m_nScoreForDistanceToBossReached);
		
		m_nTotalScore = 0;
		m_nTotalScore +=m_data[(int)EndScoreType.ENEMIES].nScore;
		m_nTotalScore +=m_data[(int)EndScoreType.OBSTACLES].nScore;
		m_nTotalScore +=m_data[(int)EndScoreType.BONUS].nScore;
		m_nTotalScore +=m_data[(int)EndScoreType.PLAYERLIFE].nScore;
		m_nTotalScore +=m_data[(int)EndScoreType.MISSILES].nScore;
		m_nTotalScore +=m_data[(int)EndScoreType.DISTANCE].nScore;
		
		m_data[(int)EndScoreType.PRECISION].nScore = Mathf.RoundToInt(m_nTotalScore * fRatePrecision * preset.m_nScoreBonusPrecisionPercent * 0.01f);
		m_nTotalScore += m_data[(int)EndScoreType.PRECISION].nScore;		
	}
}
public class EndBoxTexts : MonoBehaviour {
	
	public Transform m_congratTextsTr = null;
	private GameContext m_context;
	
	//Score Display
	public SpriteText[] 	m_valueTextArray = null;
	public SpriteText[] 	m_scoreTextArray = null;
	public SpriteText[] 	m_otherValueTextArray = null;
	public SpriteText[] 	m_otherScoreTextArray = null;
	public GameObject		m_otherScoresValuesGo = null;
	public GameObject		m_reportGo = null;
	public PackedSprite 	m_medalWonSprite = null;
	public PackedSprite 	m_medalShadowSprite = null;
	public Transform 		m_medalTargetTr = null;
	public SpriteText		m_conflictNameText = null;
	public SpriteText 		m_total = null;
	public SpriteText 		m_otherTotal = null;
	public SpriteText 		m_starScore = null;
	public SpriteText 		m_bestScore = null;
	public SpriteText 		m_endCommentText = null;
	public SpriteText		m_keyText = null;
	public UIButton			m_reportButton = null;
	private int				m_nTotal = 0;
	
	public PackedSprite[]	m_medalSpriteArray = null;
	public SpriteText[]		m_winTextArray = null;
	public SpriteText[] 	m_nickNameArray = null;
	public SpriteText 		m_bossKillerText = null;
	/// <summary>
	/// Indices into the paired arrays: LEFT is the local player and RIGHT is others[0].
	/// </summary>
	private static int LEFT = 0;
	private static int RIGHT = 1;
	/// <summary>
	/// With SHOW_PLAYER_POPUP off, a qualifying score is recorded directly under the stored player
	/// name. UPDATE_OTHER_SCORE shows the opponent's running score while their final data is
	/// awaited.
	/// </summary>
	private static bool SHOW_PLAYER_POPUP = false;
	private static bool UPDATE_OTHER_SCORE = true;
	
	public UIButton 		m_LeaderBoardBtn = null;
	
	/// <summary>
	/// May span many frames. In multiplayer it yields until the opponent's data arrives; in solo it
	/// yields while the name popup is open and during the medal animation.
	/// </summary>
	public IEnumerator ShowRanking(EndScoreData data, bool bWinStar)
	{	
		m_context = GameSingleton.Instance.context;
		bool bIsInMulti = (m_context.raceMode == RaceMode.Multi);
		
		if(m_otherScoresValuesGo != null)
		{
			m_otherScoresValuesGo.SetActiveRecursively(false);
		}
		
		// The leaderboard button is kept only when IPHONE_VERSION is set. There it is shown and
		// raised only in multiplayer, but its press handler is attached in both modes.
		if(m_LeaderBoardBtn != null)
		{
			if(GameContext.IPHONE_VERSION)
			{
				if(bIsInMulti)
				{
					m_LeaderBoardBtn.gameObject.SetActiveRecursively(true);
					m_LeaderBoardBtn.transform.localPosition = new Vector3(0f, 35f, 0);
				}				
				
				m_LeaderBoardBtn.SetValueChangedDelegate(OnLeaderBoardPress);
			}
			else
			{
				m_LeaderBoardBtn.gameObject.SetActiveRecursively(false);
			}
		}
		
		if(m_winTextArray != null)
		{
			foreach(SpriteText st in m_winTextArray)
			{
				st.gameObject.SetActiveRecursively(false);
			}
		}
		
		if(m_bossKillerText != null)
		{
			m_bossKillerText.gameObject.SetActiveRecursively(false);
		}

		if(!Application.isEditor)
		{
			Screen.showCursor	= true;
		}
		
		int nDifficulty = (int)m_context.m_difficulty;
		
		FillEndScore(data, m_valueTextArray, m_scoreTextArray);
		
		
		m_nTotal = data.m_nTotalScore;
		m_total.Text = GameContext.ValToScore(m_nTotal);
		
		if(m_conflictNameText != null)
		{
			m_conflictNameText.Text = GameContext.GetConflictName(m_context.selectedConflict);
		}
		
		// The total is reported on every call when IPHONE_VERSION is set, before any mode-specific
		// handling.
		if(GameContext.IPHONE_VERSION)
		{
			lwLeaderBoard.ReportScore(m_nTotal, GameSingleton.GetLeaderBoardID(m_context.selectedConflict, (int)m_context.m_difficulty));
		}
		
		if(bIsInMulti)
		{
			if(m_starScore != null)
			{
				m_starScore.transform.parent.gameObject.SetActiveRecursively(false);
			}
			
			if(m_bestScore != null)
			{
				m_bestScore.transform.parent.gameObject.SetActiveRecursively(false);
			}
			
			if(m_keyText != null)
			{
				m_keyText.gameObject.SetActiveRecursively(false);
			}
			
			if(m_medalSpriteArray != null)
			{
				foreach(PackedSprite ps in m_medalSpriteArray)
				{
					// All medals start as losses; winners are switched to the win animation once
					// both totals are known.
					ps.PlayAnim("Lose");
				}
			}
			
			if(m_nickNameArray != null && !GameContext.NET_USE_SINGLE_TEST)
			{
				m_nickNameArray[LEFT].Text = m_context.GetPlayerName();
				
				m_nickNameArray[RIGHT].Text = m_context.others[0].sName;
			}
			
			if(UPDATE_OTHER_SCORE)
				m_otherTotal.gameObject.active = true;
			
			// Polls each frame until otherScoreData is set, showing the score from others[0]
			// meanwhile. With NET_USE_SINGLE_TEST the wait is skipped and the opponent counts as 0
			// points with full life.
			while(m_context.otherScoreData == null && !GameContext.NET_USE_SINGLE_TEST)
			{
				if(UPDATE_OTHER_SCORE)
				{
					m_otherTotal.Text = GameContext.ValToScore(m_context.others[0].nScore);
				}
				yield return null;
			}
			
			FillEndScore(m_context.otherScoreData, m_otherValueTextArray, m_otherScoreTextArray);
			
			if(m_otherScoresValuesGo != null)
			{
				m_otherScoresValuesGo.SetActiveRecursively(true);
			}
			
			int nOtherTotal = GameContext.NET_USE_SINGLE_TEST ? 0 : m_context.otherScoreData.m_nTotalScore;
			
			m_otherTotal.Text = GameContext.ValToScore(nOtherTotal);
			
			
			
			// Both comparisons are inclusive, so a tie marks both players as winners.
			bool bLeftPlayerWin = (data.m_nTotalScore >= nOtherTotal);
			bool bRightPlayerWin = (data.m_nTotalScore <= nOtherTotal);
			
			if(m_medalSpriteArray != null)
			{
				if(bLeftPlayerWin)
				{
					m_medalSpriteArray[LEFT].PlayAnim("Win");
				}
				
				if(bRightPlayerWin)
				{
					m_medalSpriteArray[RIGHT].PlayAnim("Win");
				}
			}
			
			if(m_winTextArray != null)
			{
				if(bLeftPlayerWin)
				{
					m_winTextArray[LEFT].gameObject.active = true;
				}
				
				if(bRightPlayerWin)
				{
					m_winTextArray[RIGHT].gameObject.active = true;
				}
			}
			
			float fLifeLeft = data.m_data[(int)EndScoreType.PLAYERLIFE].fValue;
			bool bLeftPlayerKilledBoss = (fLifeLeft > 0);
			
			fLifeLeft = GameContext.NET_USE_SINGLE_TEST ? 1.0f : m_context.otherScoreData.m_data[(int)EndScoreType.PLAYERLIFE].fValue;
			bool bRightPlayerKilledBoss = (fLifeLeft > 0);
			
			
			if(m_bossKillerText != null)
			{
				if(bLeftPlayerKilledBoss || bRightPlayerKilledBoss)
				{
					m_bossKillerText.gameObject.SetActiveRecursively(true);
					
					string sText = lwLangManager.GetInstance().GetString("str_end_bossKiller").ToUpper();
					// The arrows point at whoever kept life: left only gives "< TEXT", right only
					// "TEXT >", and both "< TEXT >".
					if(bLeftPlayerKilledBoss)
					{
						sText = "< " + sText;
					}
					
					if(bRightPlayerKilledBoss)
					{
						sText = sText + " >";
					}
					
					m_bossKillerText.Text = sText;
				}
			}
		}
		else
		{
			if(m_keyText != null)
			{
				// Solo results show a check key derived from the total; see GenerateKeyFromScore.
				m_keyText.Text = GenerateKeyFromScore(m_nTotal);
			}
			
			if(m_reportGo != null)
			{
				m_reportGo.SetActiveRecursively(false);
			}
			
			if(m_reportButton != null)
			{
				m_reportButton.SetValueChangedDelegate(OnReportOpen);
			}
			
			if(m_medalSpriteArray != null)
			{
				foreach(PackedSprite ps in m_medalSpriteArray)
				{
					ps.gameObject.SetActiveRecursively(false);
				}
			}
			if(m_nickNameArray != null)
			{
				foreach(SpriteText st in m_nickNameArray)
				{
					st.gameObject.SetActiveRecursively(false);
				}
			}
			
			float fLifeLeft = data.m_data[(int)EndScoreType.PLAYERLIFE].fValue;
			// Any remaining life counts as a completed mission, and the congratulation renderers
			// follow this flag.
			bool bMissionCompleted = (fLifeLeft > 0);
			
			if(m_congratTextsTr != null)
				lwUtils.SetRendererRecursively(m_congratTextsTr, bMissionCompleted);
			
			int nStarScore = m_context.GetScoreToObtainStar(m_context.selectedConflict, (int)(m_context.m_difficulty));
			int nHighScore = m_context.GetHighScoreConflict((int)(m_context.m_difficulty), m_context.selectedConflict);
			
			//Star
			m_starScore.Text = GameContext.ValToScore(nStarScore);
			
			//Best
			m_bestScore.Text = GameContext.ValToScore(nHighScore);
			
			if(m_endCommentText != null)
			{
				string sNumComment = string.Empty;
				
				// The first matching rule picks the two-digit suffix of the localized comment id.
				// Example: life 0.95, total 900, star 1000, best 1200 and no star won. 900 is not
				// above 1000, but it is above round(800) and below 1000, giving "04". A total of
				// 500 would fall through to the life test and give "06".
				if(bMissionCompleted)
				{
					if(m_nTotal > nStarScore && m_nTotal > nHighScore)
					{
						sNumComment = "01";		//New Record
					}
					else if(bWinStar)
					{
						sNumComment = "02";		//Obtain Star
					}
					else if(m_nTotal > Mathf.RoundToInt(nStarScore * 0.8f) && m_nTotal < nStarScore)
					{
						sNumComment = "04";		//Close to star
					}
					else if(fLifeLeft <= 0.1f)
					{
						sNumComment = "05";		//Boss Destruction
					}
					else if(fLifeLeft >= 0.9f && fLifeLeft < 1.0f)
					{
						sNumComment = "06";		// Missile touched
					}
					else if(fLifeLeft == 1.0f)
					{
						sNumComment = "07";		// Missile touched
					}
					else
					{
						sNumComment = "08";		// Good Graph
					}
				}
				else
				{
					// On failure the comment follows how far the run got: 0.93 gives "09", 1.0 or
					// more gives "10", and below 0.9 gives "11".
					float fDistanceRatio = data.m_data[(int)EndScoreType.DISTANCE].fValue;
					if(fDistanceRatio >= 0.9f && fDistanceRatio < 1f)
					{
						sNumComment = "09";		
					}
					else if(fDistanceRatio >= 1f )
					{
						sNumComment = "10";
					}
					else
					{
						sNumComment = "11";
					}
				}
				
				m_endCommentText.Text = lwLangManager.GetInstance().GetString("str_end_comment" + sNumComment);
			}
			
			int nLowScoreConflict = m_context.GetLowScoreConflict(nDifficulty, m_context.selectedConflict);
			
			// The score is recorded only if it beats the lowest stored score for this conflict and
			// difficulty; an equal score is not recorded.
			bool bInTop10 = (m_nTotal > nLowScoreConflict);
			
			if(bInTop10)
			{
				if(SHOW_PLAYER_POPUP)
				{
					// open player name popup
					PlayerNameTextField popup;
					popup = PlayerNameTextField.OpenPopup();
					if(popup != null)
					{
						popup.m_titleText.Text = lwLangManager.GetInstance().GetString("str_mnu_new_score");
						popup.m_messageText.Text = lwLangManager.GetInstance().GetString("str_mnu_enter_name");
						string sPlayerName = m_context.GetPlayerName();
						popup.m_textField.Text = sPlayerName;
						
						yield return new WaitForSeconds(1.0f); // WARNING : limitation - not possible to have multiple points to catch input in same coroutine
						popup.SetPlayerNameCallBack(OnPlayerNameValidated);
						
			            if(!GameContext.MOBILE_VERSION)
			            {
			                UIManager.instance.FocusObject = popup.m_textField;
			            }
					}
				}
				else
				{
					RecordScore(m_context.GetPlayerName());
				}
			}
			
			// Waits whether or not this call opened the popup, so any open name popup delays the
			// medal step.
			while(PlayerNameTextField.IsPopupOpened())
			{
				yield return null;
			}
			
			if(bWinStar)
			{
				if(m_medalWonSprite != null)
				{
					yield return StartCoroutine(ShowWinMedal(m_medalWonSprite));
					
					yield return new WaitForSeconds(1.0f);
				}
					
			}
			else
			{
				// Without a new star, the medal stays visible only if this conflict and difficulty
				// already hold the STAR state.
				ConflictState state = m_context.GetConflictState(m_context.m_difficulty, m_context.selectedConflict);
				
				if(state != ConflictState.STAR && m_medalWonSprite != null)
				{
					m_medalWonSprite.renderer.enabled = false;
				}
			}
		}
	}
	
	private void FillEndScore(EndScoreData data, SpriteText[] valuesText, SpriteText[] scoresText)
	{
		// Does nothing if any argument is null; both arrays need at least EndScoreType.Count
		// entries indexed by the enum. Fractions show as rounded percentages (distance 0.874
		// becomes "87%"), counts as rounded integers, and scores through ValToScore.
		if(data != null && valuesText != null && scoresText != null)
		{
			float fLifePercent = data.m_data[(int)EndScoreType.PLAYERLIFE].fValue;
			float fDistance = data.m_data[(int)EndScoreType.DISTANCE].fValue;
			int nBonus = Mathf.RoundToInt(data.m_data[(int)EndScoreType.BONUS].fValue);
			int nObstacles = Mathf.RoundToInt(data.m_data[(int)EndScoreType.OBSTACLES].fValue);
			int nEnemies = Mathf.RoundToInt(data.m_data[(int)EndScoreType.ENEMIES].fValue);
			
			int nLifeInRatio = Mathf.RoundToInt(fLifePercent * 100);
			int nDistance = Mathf.RoundToInt(fDistance * 100);
			
			float fRatePrecision = data.m_data[(int)EndScoreType.PRECISION].fValue;
			
			int nNbRemainingMissile = Mathf.RoundToInt(data.m_data[(int)EndScoreType.MISSILES].fValue);
			
			valuesText[(int)EndScoreType.BONUS].Text = nBonus.ToString();
			valuesText[(int)EndScoreType.PLAYERLIFE].Text = nLifeInRatio.ToString() + "%";
			valuesText[(int)EndScoreType.PRECISION].Text = Mathf.RoundToInt(fRatePrecision * 100).ToString() + "%";
			valuesText[(int)EndScoreType.OBSTACLES].Text = nObstacles.ToString();
			valuesText[(int)EndScoreType.ENEMIES].Text = nEnemies.ToString();
			valuesText[(int)EndScoreType.MISSILES].Text = nNbRemainingMissile.ToString();
			valuesText[(int)EndScoreType.DISTANCE].Text = nDistance.ToString() + "%";
			
			for(int i = 0; i < (int)EndScoreType.Count; ++i)
			{
				scoresText[i].Text = GameContext.ValToScore(data.m_data[i].nScore);
			}
		}
	}
	
	private void OnPlayerNameValidated()
	{
		// Takes the name typed in the popup's text field rather than the stored player name.
		string sPlayerName = PlayerNameTextField.GetInstance().m_textField.text;
		RecordScore(sPlayerName);
		m_context.PlayOneShotSFX(SFX.Validate);
	}
	
	private void RecordScore(string sPlayerName)
	{
		// No context or an empty name records nothing; otherwise the score enters the table before
		// the name is validated and stored.
		if(m_context != null && !string.IsNullOrEmpty(sPlayerName))
		{
			m_context.AddScoreData(m_context.selectedConflict, (int)m_context.m_difficulty, sPlayerName, m_nTotal);
			m_context.UpdateTotalPlayerScore();
			m_context.ValidatePlayerName();
			m_context.SetPlayerName(sPlayerName);
		}
	}
	
	/// <summary>
	/// Shows the report, hides its own button and the medal shadow, then flies the medal to
	/// m_medalTargetTr.
	/// </summary>
	private void OnReportOpen(IUIObject obj)
	{
		m_context.PlayOneShotSFX(SFX.Validate);
		if(m_reportGo != null)
		{
			m_reportGo.SetActiveRecursively(true);
		}
		
		if(m_reportButton != null)
		{
			m_reportButton.gameObject.SetActiveRecursively(false);
		}
		
		if(m_medalShadowSprite != null)
		{
			m_medalShadowSprite.renderer.enabled = false;
		}
		
		if(m_medalWonSprite != null && m_medalTargetTr != null)
		{
			StartCoroutine(MoveMedalToTopRightCorner(m_medalWonSprite, m_medalTargetTr));
		}
	}
	
	/// <summary>
	/// Drops the medal in over one second, starting 200 units along -z at ten times its size.
	/// Halfway it is 100 units out at scale 5.5. The final assignments snap it into place, since
	/// the last frame's ratio stays below 1.
	/// </summary>
	private IEnumerator ShowWinMedal(PackedSprite sprite)
	{
		Transform spriteTr = sprite.transform;
		Vector3 v3Pos = spriteTr.position;
		Vector3 v3Origin = v3Pos + Vector3.back * 200.0f;
		float fTimer = 1f;
		float fTime = 0.0f;
        m_context.PlayOneShotSFX(SFX.LogoFlight);
		while(fTime < fTimer)
		{
			float fRatio = fTime / fTimer;
			
			spriteTr.position = Vector3.Lerp(v3Origin, v3Pos, fRatio);
			spriteTr.localScale = Vector3.one * Mathf.Lerp(10f, 1f, fRatio);
			
			fTime += Time.deltaTime; 
			yield return null;
		}
		spriteTr.position = v3Pos;
		spriteTr.localScale = Vector3.one;
		m_context.PlayOneShotSFX(SFX.LogoCrash);
	}
	
	/// <summary>
	/// Over half a second the medal slides to the target and shrinks from full to half size.
	/// </summary>
	private IEnumerator MoveMedalToTopRightCorner(PackedSprite sprite, Transform targetTr)
	{
		Transform spriteTr = sprite.transform;
		Vector3 v3Pos = spriteTr.position;
		Vector3 v3Target = targetTr.position;
		float fTimer = 0.5f;
		float fTime = 0.0f;
        m_context.PlayOneShotSFX(SFX.LogoFlight);
		while(fTime < fTimer)
		{
			float fRatio = fTime / fTimer;
			
			spriteTr.position = Vector3.Lerp(v3Pos, v3Target, fRatio);
			spriteTr.localScale = Vector3.one * Mathf.Lerp(1f, 0.5f, fRatio);
			
			fTime += Time.deltaTime; 
			yield return null;
		}
		spriteTr.position = v3Target;
	}
		
	/// <summary>
	/// Splits the score into decimal digits and uses them as exponents of 7, 5, 11, 13 and 3. The
	/// ten-thousands part takes everything above it, so it can exceed 9. Example: 1203 gives 5 ×
	/// 11² × 3³ = 16335, hex 3FCF, returned as "(3FCF)".
	/// </summary>
	private string GenerateKeyFromScore(int nScore)
	{
		int n10000 = nScore / 10000;
		nScore -= n10000 * 10000;
		
		int n1000 = nScore / 1000;
		nScore -= n1000 * 1000;
		
		int n100 = nScore / 100;
		nScore -= n100 * 100;
		
		int n10 = nScore / 10;
		nScore -= n10 * 10;
		
		int n1 = nScore;
		
		// Exponents must be non-negative, so a negative score makes BigInteger.Pow throw.
		System.Numerics.BigInteger nKey = System.Numerics.BigInteger.Pow(7, n10000) * System.Numerics.BigInteger.Pow(5, n1000) * System.Numerics.BigInteger.Pow(11, n100) * System.Numerics.BigInteger.Pow(13, n10) * System.Numerics.BigInteger.Pow(3, n1);
		// BigInteger hex formatting can add a leading 0 as a sign digit, which the trim removes.
		return "(" + nKey.ToString("X").TrimStart('0') + ")";
	}
	
	public void OnLeaderBoardPress(IUIObject obj)
	{
		GameSingleton.ShowLeaderBoardID(m_context.selectedConflict, (int) m_context.m_difficulty);
	}
}
