/*
 * Keeps a single boss message popup, built from a Resources prefab on first open and destroyed on
 * close, so the next open builds a fresh one. StartShowText lays out a message panel and an avatar
 * box along the bottom of an orthographic camera. It then hands the text id and the panel's share
 * of the screen width to the TextAppearance that displays the text.
 */
using UnityEngine;

public class FF_BossPopup : MonoBehaviour {

	public GUI9Box m_panelBkg;
	public GUI9Box m_avatarBkg;
	public SpriteText m_titleText;
	public SpriteText m_messageText;
	public TextAppearance m_textAppearance;
	public PackedSprite m_badGuySprite;

    private static FF_BossPopup m_instance = null;
    
    public static FF_BossPopup GetInstance()
    {
        return m_instance;
    }
    
    public static FF_BossPopup OpenPopup()
    {
        if(m_instance == null)
        {
            // LOAD PREFAB
            GameObject prefabItem = (GameObject)Resources.Load("GUI/BossPopup");
            GameObject popup = GameContext.Instantiate(prefabItem);
            m_instance = popup.GetComponent<FF_BossPopup>();
        }
        return m_instance;
    }
    
    public static void ClosePopup()
    {
        if(m_instance != null)
        {
            Destroy(m_instance.gameObject);
            m_instance = null;
        }
    }
    
    public static bool IsPopupOpened()
    {
        return (m_instance != null);
    }

	public void StartShowText(Camera cam, string sTextiD)
	{
		Vector3 pos = Vector3.zero;
		
		float fBorderSize = 6.0f;
		float fHeight = 60.0f;
		float fWidth = fHeight * 1.5f;
		// Panel and avatar together span the camera's full width. Example: orthographic size 160
		// and aspect 1.5 give half-width 240 and panel width (240 − 12) × 2 − 90 = 366. The panel
		// centre is then −51 and the avatar centre 189, so the outer border edges land at −240 and
		// 240.
		float fPanelWidth = (cam.orthographicSize * cam.aspect - fBorderSize * 2.0f) * 2.0f - fWidth;
		
		m_panelBkg.SetSize(fPanelWidth, fHeight, fBorderSize);
		pos = m_panelBkg.transform.localPosition;
		pos.x = -fWidth * 0.5f - fBorderSize;
		m_panelBkg.transform.localPosition = pos;
		
		m_avatarBkg.SetSize(fWidth, fHeight, fBorderSize);
		pos = m_avatarBkg.transform.localPosition;
		pos.x = fPanelWidth * 0.5f + fBorderSize;
		m_avatarBkg.transform.localPosition = pos;
		
		// Places the root at world x = 0 so the bottom border reaches the lower edge of a camera
		// centred on the origin; with size 160 this is y = −124.
		transform.position = Vector3.down * (cam.orthographicSize - fHeight * 0.5f - fBorderSize);
		
		
		m_textAppearance.m_sTextId = sTextiD;
		m_textAppearance.m_cameraGUI = cam;
		m_textAppearance.m_fDelay = 1f;
		m_textAppearance.m_fSizeInScreenRatio = fPanelWidth / (cam.orthographicSize * cam.aspect * 2.0f);
		m_textAppearance.m_bComputeSizeInScreen = true;
		m_textAppearance.m_bCenterTextInScreen = false;
		
		pos = m_messageText.transform.localPosition;
		pos.x = -(fPanelWidth+fWidth) * 0.5f - fBorderSize;
		pos.y = fHeight * 0.5f - 3 * fBorderSize;
		m_messageText.transform.localPosition = pos;
		
		pos = m_titleText.transform.localPosition;
		pos.x = -(fPanelWidth+fWidth) * 0.5f;
		pos.y = fHeight * 0.5f - fBorderSize;
		m_titleText.transform.localPosition = pos;
		
		// The portrait fills the avatar box and its borders less 2 units, 100 × 70 for the sizes
		// above.
		m_badGuySprite.SetSize(fWidth + 2.0f*fBorderSize - 2.0f, fHeight + 2.0f*fBorderSize - 2.0f);
		pos = m_badGuySprite.transform.localPosition;
		pos.x = fPanelWidth * 0.5f + fBorderSize;
		pos.y = 0.0f;
		m_badGuySprite.transform.localPosition = pos;
	}
}
