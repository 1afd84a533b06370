/*
 * Front end of the free version. Its view is the popup (Resources "GUI/FreemiumPopup": a notice, Buy
 * and Cancel) that offers the full game: Buy goes to the store (InAppPurchase) and only an IAP_OK
 * answer ends the freemium gate; listeners of m_transactionCbk hear the outcome of every purchase.
 * It also shows the ChartBoost interstitials between screens and keeps the Facebook share that
 * unlocks a conflict. One instance, kept across scenes.
 */
using UnityEngine;
using System.Collections;

public class Freemium : MonoBehaviour
{
	public delegate void TransactionDelegate( bool bOk );
	public TransactionDelegate m_transactionCbk = null;

	public SpriteText m_notice;
	public UIButton m_buyButton;
	public UIButton m_cancelButton;

	const string SHARED_ON_FACEBOOK_KEY = "FF_FreemiumSharedOnFacebook";

	static Freemium s_instance = null;

	bool m_bPopupOpened = false;
	string m_sProductId = null;

	public static Freemium GetInstance()
	{
		if ( s_instance == null )
		{
			GameObject go = (GameObject)Instantiate( Resources.Load( "GUI/FreemiumPopup" ) );
			DontDestroyOnLoad( go );
			s_instance = go.GetComponent<Freemium>();
		}
		return s_instance;
	}

	void Awake()
	{
		m_buyButton.SetValueChangedDelegate( OnBuy );
		m_cancelButton.SetValueChangedDelegate( OnCancel );
		lwUtils.SetRendererRecursively( transform, false );
	}

	public void SetProductId( string sProductId )
	{
		m_sProductId = sProductId;
		Debug.Log( "Freemium.SetProductId " + sProductId );
	}

	string ProductId { get { return string.IsNullOrEmpty( m_sProductId ) ? GameContext.INAPP_PRODUCTID : m_sProductId; } }

	// Gives the bought product back to the store (test builds): the free version is on again
	public void ConsumeProduct()
	{
		Debug.Log( "Freemium.ConsumeProduct " + ProductId );
		GameContext.SetFreemiumActivation( true );
	}

	#region Purchase popup
	public static void OpenPopup()
	{
		Freemium freemium = GetInstance();
		if ( freemium.m_bPopupOpened )
			return;
		lwLangManager langMng = lwLangManager.GetInstance();
		freemium.m_notice.Text = langMng.GetString( "str_fre_pop_msg" );
		freemium.m_buyButton.Text = langMng.GetString( "str_menu_buy" ).ToUpper();
		freemium.m_cancelButton.Text = langMng.GetString( "str_menu_cancel" ).ToUpper();
		freemium.m_bPopupOpened = true;
		lwUtils.SetRendererRecursively( freemium.transform, true );
	}

	public static bool IsPopupOpened()
	{
		return s_instance != null && s_instance.m_bPopupOpened;
	}

	void ClosePopup()
	{
		lwUtils.SetRendererRecursively( transform, false );
		m_bPopupOpened = false;
	}

	void OnCancel( IUIObject obj )
	{
		GameSingleton.Instance.context.PlaySFX( SFX.Back );
		ClosePopup();
	}

	void OnBuy( IUIObject obj )
	{
		GameSingleton.Instance.context.PlaySFX( SFX.Validate );
		lwUtils.SetRendererRecursively( transform, false ); // no second click while the store answers
		StartCoroutine( Purchase() );
	}

	IEnumerator Purchase()
	{
		InAppPurchase.IAPResult result = InAppPurchase.IAPResult.IAP_ERROR;
		if ( InAppPurchase.IsAvailable() )
		{
			InAppPurchase.Buy( ProductId );
			while ( ( result = InAppPurchase.GetTransactionResult() ) == InAppPurchase.IAPResult.IAP_WIP )
				yield return null;
		}
		else
		{
			Debug.Log( "Freemium: the store is unavailable" );
		}
		bool bOk = ( result == InAppPurchase.IAPResult.IAP_OK );
		Debug.Log( "Freemium purchase: " + result );
		if ( bOk )
			GameContext.SetFreemiumActivation( false );
		ClosePopup();
		if ( m_transactionCbk != null )
			m_transactionCbk( bOk );
	}
	#endregion

	#region Facebook share
	public static bool HasSharedOnFacebook()
	{
		return PlayerPrefs.GetInt( SHARED_ON_FACEBOOK_KEY, 0 ) == 1;
	}

	public static void SetSharedOnFacebook( bool bShared )
	{
		PlayerPrefs.SetInt( SHARED_ON_FACEBOOK_KEY, bShared ? 1 : 0 );
	}
	#endregion

	#region Ads
	// No AdMob banner is ever opened in this build (no AdMob binding), so there is none to close
	public static void CloseAdMob()
	{
	}

	// Shows the interstitial cached for this location until it is closed, then caches the next one
	public IEnumerator ShowChartBoostInterstitial( string sLocation )
	{
		if ( ASE_ChartBoost.HasCachedInterstitial( sLocation ) )
		{
			ASE_ChartBoost.ShowInterstitial( sLocation );
			while ( ASE_ChartBoost.IsInterstitialVisible() )
				yield return null;
		}
		ASE_ChartBoost.CacheInterstitial( sLocation );
	}
	#endregion
}
