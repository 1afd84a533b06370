/*
 * Shows a localized string in a child SpriteText. Once the language manager reports it is
 * initialized, Start finds the text, subscribes to language changes and fills the text; each later
 * language change or TextID change refills it. A missing text object, a missing ID or an ID that
 * returns an empty string is logged, not raised.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;
using System.Timers;

[AddComponentMenu("Crazy Cars/Lang/Translation Script")]
public class TranslationScript : MonoBehaviour
{
    public bool m_bForceUpperCase = false;
	
	private SpriteText m_spriteText;
	[SerializeField]
	private string m_sTextID = "str_none";
	/// <summary>
	/// Null, empty or unchanged IDs are ignored. An ID set before Start has found the SpriteText is
	/// only stored, and it is shown when Start runs UpdateText.
	/// </summary>
	public string TextID { get {return m_sTextID;} set { if (string.IsNullOrEmpty(value) || m_sTextID == value) return; m_sTextID = value; UpdateText();} }
	
	// Use this for initialization
	IEnumerator Start () 
	{
		while(!lwLangManager.GetInstance().IsInitialized) yield return new WaitForEndOfFrame();
		
        m_spriteText = GetComponentInChildren<SpriteText>();
        if (m_spriteText == null)
            Debug.Log("## TranslationScript ## spriteText not set in " + name, this);
		
		lwLangManager.GetInstance().AddLanguageChangedDelegate( LanguageChangeDelegate );
		
		if (string.IsNullOrEmpty(m_sTextID))
			Debug.Log("## TranslationScript ## TextId not set in " + name, this);
		else
		{
			string sTest = lwLangManager.GetInstance().GetString(m_sTextID);
			if (sTest == string.Empty)
				Debug.Log("## TranslationScript ## Wrong textId in " + name, this);
		}
		
		UpdateText();
	}
	
	void OnDestroy()
	{
		if (Application.isLoadingLevel)
		{
			lwLangManager.GetInstance().RemoveLanguageChangedDelegate( LanguageChangeDelegate );
		}
	}
	
	void LanguageChangeDelegate()
	{
		UpdateText();	
	}
	
	public void UpdateText()
	{
		string sText = lwLangManager.GetInstance().GetString(m_sTextID);
		
		if( sText != null && m_spriteText != null )
		{
			if(m_bForceUpperCase)
			{
				sText = sText.ToUpper();
			}
			
			m_spriteText.Text = sText;	
		}
	}
}
