/*
 * Animates a player title bar: a trunk button grows or shrinks in width while a plug button rides
 * its right edge, and a text shows a title chosen from the player's star count. Show and Hide are
 * coroutines that ease the trunk between minus the plug width and the title width plus ten,
 * switching the renderers and the m_bIsHidden flag.
 */
using UnityEngine;
using System.Collections;

public class PlayerTitleBar : MonoBehaviour {
	public UIButton m_Trunk;
	public UIButton m_Plug;
	public SpriteText m_Text;

	public float m_fTransitionDuration = 0.2f;
	public bool m_bIsTransitionning;
	public bool m_bIsHidden;
	
	void Awake()
	{
		// A zero duration skips Hide's loop, so Hide finishes inside StartCoroutine and the bar
		// starts hidden before the old duration is put back.
		float oldDuration = m_fTransitionDuration;
		m_fTransitionDuration = 0;
		StartCoroutine(Hide());
		m_fTransitionDuration = oldDuration;
	}
	
	public IEnumerator Show()
	{
		if (m_bIsHidden)
		{
			m_bIsTransitionning = true;
			m_bIsHidden = false;
			
			m_Plug.renderer.enabled = true;
			m_Text.renderer.enabled = true;
			m_Trunk.renderer.enabled = true;

			// Integer division picks the rank: 17 stars gives rank 2 and the key
			// str_menu_PlayerTitle2, while zero stars uses the newbie key instead.
			int nStarCount = GameSingleton.Instance.context.GetPlayerStarCount();
			// Player title rank
			int nRank = Mathf.FloorToInt(nStarCount / 8);
		
			// Modify text avatar
            string sPlayerTitleText = lwLangManager.GetInstance().GetString( (nStarCount > 0) ? ("str_menu_PlayerTitle" + nRank) : "str_menu_PlayerNewbie");
			float width = m_Text.GetWidth(sPlayerTitleText);
            m_Text.Text = sPlayerTitleText;


			// Resize trunk width
			float targetWidth = width + 10;
			
			float playerTitleWidth = -m_Plug.width;
			float timeAccu = 0;
		
			while (timeAccu < m_fTransitionDuration)
			{
				float ratio = timeAccu / m_fTransitionDuration;
				// Cosine ease: ratios 0, 0.5 and 1 give 0, 0.5 and 1, so the motion starts and
				// ends slowly.
				float lerpParameter = 0.5f - Mathf.Cos(ratio * Mathf.PI) / 2;
			
				m_Trunk.SetSize(Mathf.Lerp(playerTitleWidth, targetWidth, lerpParameter), m_Trunk.height);
				m_Plug.transform.localPosition = new Vector3(m_Trunk.width, 0, 0);
				
				timeAccu += Time.deltaTime;
				yield return null;
			}
		
			m_Trunk.SetSize(targetWidth, m_Trunk.height);
			m_Plug.transform.localPosition = new Vector3(targetWidth, 0, 0);
		
			m_bIsTransitionning = false;
		}
	}
	
	public IEnumerator Hide()
	{
		if (!m_bIsHidden) {
			float playerTitleWidth = m_Trunk.width;
			float targetWidth = -m_Plug.width;
			float timeAccu = 0;
		
			while (timeAccu < m_fTransitionDuration) {
				float ratio = timeAccu / m_fTransitionDuration;
				float lerpParameter = 0.5f - Mathf.Cos (ratio * Mathf.PI) / 2;
			
				m_Trunk.SetSize (Mathf.Lerp (playerTitleWidth, targetWidth, lerpParameter), m_Trunk.height);
				m_Plug.transform.localPosition = new Vector3 (m_Trunk.width, 0, 0);
			
				timeAccu += Time.deltaTime;
				yield return null;
			}
		
			m_Trunk.SetSize (targetWidth, m_Trunk.height);
			m_Plug.transform.localPosition = new Vector3 (targetWidth, 0, 0);
		
			m_bIsHidden = true;
			
			m_Plug.renderer.enabled = false;
			m_Text.renderer.enabled = false;
			m_Trunk.renderer.enabled = false;
		}
	}
}
