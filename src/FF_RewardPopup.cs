/*
 * Shows a single reward popup, loaded from the "GUI/RewardPopup" resource, that describes an
 * unlocked garage item and offers to equip it now or later. OpenPopup creates the instance on its
 * first call and returns that same instance until ClosePopup destroys it. After opening, callers
 * set the callback and the reward text. Both buttons lead to OnValidation, which reports the
 * choice through the callback and then closes the popup.
 */
using UnityEngine;
using System;

public class FF_RewardPopup : MonoBehaviour
{
	public delegate void RewardDelegate( bool bEquipNow );

	/// <summary>
	/// Set through SetRewardCallBack. While it is null, pressing either button only closes the
	/// popup.
	/// </summary>
	RewardDelegate m_rewardCbk = null;
	public SpriteText m_rewardText;

	public UIButton m_equipButton;
	public UIButton m_laterButton;

	/// <summary>
	/// Only OpenPopup sets this and only ClosePopup clears it, so GetInstance and IsPopupOpened
	/// reflect whether a popup object currently exists.
	/// </summary>
	private static FF_RewardPopup m_instance = null;
	
	// Use this for initialization
	void Start () 
	{
		if ( m_equipButton != null )
		{
			m_equipButton.SetValueChangedDelegate( OnEquipValidated );
		}
		if ( m_laterButton != null )
		{
			m_laterButton.SetValueChangedDelegate( OnLaterValidated );
		}
	}

	static public FF_RewardPopup GetInstance()
	{
		return m_instance;
	}

	static public FF_RewardPopup OpenPopup()
	{
		if ( m_instance == null )
		{
			GameObject goPrefab = Resources.Load("GUI/RewardPopup") as GameObject;
			GameObject goPopup = GameObject.Instantiate( goPrefab ) as GameObject;
			m_instance = goPopup.GetComponent<FF_RewardPopup>();
		}
		return m_instance;
	}

	static public void ClosePopup()
	{
		if ( m_instance != null )
		{
			Destroy( m_instance.gameObject );
			m_instance = null;
		}
	}

	static public bool IsPopupOpened()
	{
		return m_instance != null;
	}

	public void SetRewardCallBack( RewardDelegate cbk )
	{ 
		m_rewardCbk = cbk;
	} 

	void OnEquipValidated(IUIObject obj) 
	{
		OnValidation( true );
	}

	void OnLaterValidated(IUIObject obj) 
	{
		OnValidation( false );
	}

	public void OnValidation( bool bEquipNow )
	{
		if ( m_rewardCbk != null )
		{
			m_rewardCbk( bEquipNow );
		}
		// The callback runs before the popup closes, so it can still reach the popup through
		// GetInstance before the instance is destroyed and cleared.
		ClosePopup();
	}

	public void SetRewardElement( GarageCategory cat, int nNumElem )
	{
		if ( m_rewardText != null )
		{
			string sCapt = String.Empty;
			string sDesc = String.Empty;
			// The shown number is one-based with two digits. For example, nNumElem 4 gives "05",
			// which appears in the caption and in keys such as "str_rwd_paint05".
			string sNum = (nNumElem+1).ToString("00");
			switch( cat )
			{
				case GarageCategory.BRAKELIGHTS:
					sCapt += lwLangManager.GetInstance().GetString("str_mnu_brakeLights");
					sDesc += lwLangManager.GetInstance().GetString("str_rwd_brakeLights" + sNum);
					break;
				case GarageCategory.UPGRADE:
					sCapt += lwLangManager.GetInstance().GetString("str_menu_upgr");
					sDesc += lwLangManager.GetInstance().GetString("str_rwd_upgrade" + sNum);
					break;
				case GarageCategory.PAINTING:
					sCapt += lwLangManager.GetInstance().GetString("str_menu_paint");
					sDesc += lwLangManager.GetInstance().GetString("str_rwd_paint" + sNum);
					break;
			}
			// Any other category leaves the caption and description empty, so for nNumElem 4 the
			// text becomes just " 05 : ".
			sCapt += " ";
			sCapt += sNum;
			sCapt += " : ";
			m_rewardText.Text = sCapt + sDesc;
		}
	}
};
