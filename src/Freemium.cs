/*
 * Front end of the free version: the popup that buys the full game through the store
 * (InAppPurchase), the ChartBoost interstitials shown between screens, and the memory of the
 * Facebook share that unlocks content. A purchase ends the freemium gate only when the store answers
 * IAP_OK; off iPhone the store reports itself unavailable, so the popup closes unpaid at once.
 * Listeners of m_transactionCbk hear the outcome of every purchase attempt.
 */
using UnityEngine;
using System.Collections;

public class Freemium : MonoBehaviour
{
	public delegate void TransactionDelegate( bool bOk );
	public TransactionDelegate m_transactionCbk = null;

	const string SHARED_ON_FACEBOOK_KEY = "FreemiumSharedOnFacebook";

	static Freemium s_instance = null;
	static bool s_bPopupOpened = false;

	string m_sProductId = null;

	public static Freemium GetInstance()
	{
		if ( s_instance == null )
		{
			GameObject go = new GameObject( "Freemium" );
			DontDestroyOnLoad( go );
			s_instance = go.AddComponent<Freemium>();
		}
		return s_instance;
	}

	void OnDestroy()
	{
		if ( s_instance == this )
			s_instance = null;
	}

	public void SetProductId( string sProductId )
	{
		m_sProductId = sProductId;
		Debug.Log( "Freemium.SetProductId " + sProductId );
	}

	string ProductId { get { return string.IsNullOrEmpty( m_sProductId ) ? GameContext.INAPP_PRODUCTID : m_sProductId; } }

	public void ConsumeProduct()
	{
		// Nothing bought is ever consumed here: the store stand-in never sells.
		Debug.Log( "Freemium.ConsumeProduct " + ProductId + ": no purchase to consume" );
	}

	#region Purchase popup
	public static void OpenPopup()
	{
		if ( s_bPopupOpened )
			return;
		s_bPopupOpened = true;
		GetInstance().StartCoroutine( GetInstance().Purchase() );
	}

	public static bool IsPopupOpened()
	{
		return s_bPopupOpened;
	}

	IEnumerator Purchase()
	{
		bool bOk = false;
		if ( InAppPurchase.IsAvailable() )
		{
			InAppPurchase.Buy( ProductId );
			InAppPurchase.IAPResult result = InAppPurchase.GetTransactionResult();
			while ( result == InAppPurchase.IAPResult.IAP_WIP )
			{
				yield return null;
				result = InAppPurchase.GetTransactionResult();
			}
			bOk = ( result == InAppPurchase.IAPResult.IAP_OK );
		}
		else
		{
			Debug.Log( "Freemium: store unavailable, " + ProductId + " not bought" );
			yield return null;
		}

		if ( bOk )
			GameContext.SetFreemiumActivation( false );
		s_bPopupOpened = false;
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
		PlayerPrefs.Save();
	}
	#endregion

	#region Ads
	public static void CloseAdMob()
	{
		Debug.Log( "Freemium.CloseAdMob" );
	}

	/// <summary>
	/// Shows the interstitial cached for this location, waits until it is closed, and caches the next.
	/// </summary>
	public IEnumerator ShowChartBoostInterstitial( string sLocation )
	{
		if ( GameContext.IsFreemiumActivated() && ASE_ChartBoost.HasCachedInterstitial( sLocation ) )
		{
			ASE_ChartBoost.ShowInterstitial( sLocation );
			while ( ASE_ChartBoost.IsInterstitialVisible() )
				yield return null;
			ASE_ChartBoost.CacheInterstitial( sLocation );
		}
		yield return null;
	}
	#endregion
}
