/*
 * Drives one reusable modal dialog. Each show coroutine fills in the notice and button labels,
 * shows the dialog, then yields every frame until a button press sets m_bResponded; the caller
 * then reads m_bResponse. Showing and hiding work by switching layers between GUI and Ignore
 * Raycast, and unused buttons are moved to the hidden layer right after the dialog is shown.
 * ResizeButtons reads those layers to size only the shown buttons, then calls PlaceTextButton,
 * which builds on label positions cached in Start.
 */
using UnityEngine;
using System.Collections;

public class BuyPopup : MonoBehaviour
{
	public SpriteText m_Notice;
	public UIButton m_Buy;
	public UIButton m_Cancel;
	public UIButton m_Ok;
	public PackedSprite m_facebookSprite;
	public GUI9Box m_Box;
	public UIButton m_Blocker;
	/// <summary>
	/// Button labels by index: 0 for Ok, 1 for Buy and 2 for Cancel, matching the positions cached
	/// in Start and read by PlaceTextButton.
	/// </summary>
	public SpriteText [] m_textButton;
	
	/// <summary>
	/// Set false by each show coroutine and true by Buy or Cancel; the coroutine's wait loop ends
	/// on the frame after it turns true.
	/// </summary>
	public bool m_bResponded;
	/// <summary>
	/// Holds the last answer: true only from Buy, false from Cancel or Ok, since Ok is wired to
	/// Cancel in Awake. Read it once the coroutine has finished.
	/// </summary>
	public bool m_bResponse;
	
	/// <summary>
	/// Layer indices resolved in Awake; both stay -1 until then.
	/// </summary>
	private int m_nVisibleLayer = -1;
	private int m_nHiddenLayer = -1;
	private bool m_bIsPopupOpened = false;
	
	// Singleton
	private static BuyPopup m_instance = null;
	/// <summary>
	/// Returns the component whose Awake ran last, or null before any Awake has run.
	/// </summary>
	public static BuyPopup GetInstance() { return m_instance; }
	
	/// <summary>
	/// Static check that works with no popup in the scene: it returns false when there is no
	/// instance.
	/// </summary>
	public static bool IsOpened()
    {
        if (m_instance != null)
        {
            return m_instance.IsPopupOpened;
        }
        return false;
    }
	
    public bool IsPopupOpened
    {
        get
        {
            return m_bIsPopupOpened;
        }
    }

    /// <summary>
    /// Registers the singleton, resolves both layers, binds the three buttons and starts hidden.
    /// The language manager is fetched here because the show coroutines read it and can be started
    /// before Start has finished waiting.
    /// </summary>
    void Awake()
    {
        m_instance = this;
        m_nVisibleLayer = LayerMask.NameToLayer("GUI");
        m_nHiddenLayer = LayerMask.NameToLayer("Ignore Raycast");

        m_Buy.SetValueChangedDelegate(Buy);
        m_Cancel.SetValueChangedDelegate(Cancel);
        // Ok reports the same answer as Cancel, so single-button dialogs always leave m_bResponse
        // false.
        m_Ok.SetValueChangedDelegate(Cancel);

        m_langMng = lwLangManager.GetInstance();

        SetEnabled(false);
    }

    /// <summary>
    /// Waits one frame at a time until the language manager reports IsInitialized, so the layout
    /// and the cached label positions are not set until then.
    /// </summary>
    System.Collections.IEnumerator Start()
    {
        while (!m_langMng.IsInitialized)
        {
            yield return new WaitForEndOfFrame();
        }

		// Buy goes to the box's bottom-right corner and Cancel to the bottom-left, slightly in
		// front at z -1. For example, a 400 by 200 box puts Buy at (200, -100) and Cancel at
		// (-200, -100). Ok keeps its x and z and only moves down to the bottom edge.
		m_Buy.transform.localPosition = new Vector3(m_Box.m_fWidth * 0.5f, -(m_Box.m_fHeight *0.5f), -1.0f);
		m_Cancel.transform.localPosition = new Vector3(-(m_Box.m_fWidth * 0.5f), -(m_Box.m_fHeight *0.5f), -1.0f);
		m_Ok.transform.localPosition = new Vector3(m_Ok.transform.localPosition.x, -(m_Box.m_fHeight *0.5f), m_Ok.transform.localPosition.z);
		
		// These cached label positions are what PlaceTextButton restores or builds on each time a
		// dialog is shown.
		v3OkPos = m_textButton[0].transform.localPosition;
		v3BuyPos = m_textButton[1].transform.localPosition;
		v3CancelPos = m_textButton[2].transform.localPosition;

		// Notice
		m_Notice.transform.localPosition = new Vector3(0, m_textButton[1].characterSize, 0);
		// Notice text is limited to the box width and raised by the Buy label's character size.
		m_Notice.maxWidth = m_Box.m_fWidth;
	}
	
    /// <summary>
    /// The open flag and the layer always change together; the layer set here is the one
    /// ResizeButtons compares against.
    /// </summary>
    void SetEnabled(bool bEnabled)
    {
        if (bEnabled)
        {
            m_bIsPopupOpened = true;
            lwUtils.SetLayerRecursively(transform, m_nVisibleLayer);
        }
        else
        {
            m_bIsPopupOpened = false;
            lwUtils.SetLayerRecursively(transform, m_nHiddenLayer);
        }
    }

    /// <summary>
    /// Two-button pattern shared by the confirmation coroutines. Labels go on indexes 1 and 2, the
    /// dialog is shown, and then Ok and the optional Facebook sprite are put back on the hidden
    /// layer. ResizeButtons has to run after the layers are set, because it picks which buttons to
    /// size from them.
    /// </summary>
    public IEnumerator ConfirmQuit()
    {
        m_Notice.Text = m_langMng.GetString("str_menu_quitgame");
        m_textButton[1].Text = m_langMng.GetString("str_menu_quit").ToUpper();
        m_textButton[2].Text = m_langMng.GetString("str_menu_cancel").ToUpper();

        m_bResponded = false;
        SetEnabled(true);
        lwUtils.SetLayerRecursively(m_Ok.transform, m_nHiddenLayer);
        if (m_facebookSprite != null)
        {
            lwUtils.SetLayerRecursively(m_facebookSprite.transform, m_nHiddenLayer);
        }

        ResizeButtons();

        while (!m_bResponded)
        {
            // Yields every frame until Buy or Cancel sets m_bResponded; only after that does the
            // dialog hide itself.
            yield return true;
        }

        SetEnabled(false);
    }

    public IEnumerator ConfirmReinit()
    {
        string sText = m_langMng.GetString("str_mnu_reinitgame");
        // The config's warning colour value is placed after a line break and before the warning
        // string.
        sText += "\n" + GameSingleton.Instance.config.m_warningColor;
        sText += m_langMng.GetString("str_mnu_reinitWarning");
        m_Notice.Text = sText;

        m_textButton[1].Text = m_langMng.GetString("str_mnu_reinit").ToUpper();
        m_textButton[2].Text = m_langMng.GetString("str_menu_cancel").ToUpper();

        m_bResponded = false;
        SetEnabled(true);
        lwUtils.SetLayerRecursively(m_Ok.transform, m_nHiddenLayer);
        if (m_facebookSprite != null)
        {
            lwUtils.SetLayerRecursively(m_facebookSprite.transform, m_nHiddenLayer);
        }

        ResizeButtons();

        while (!m_bResponded)
        {
            yield return true;
        }

        SetEnabled(false);
    }

    public IEnumerator ShowRate()
    {
        m_Notice.Text = m_langMng.GetString("str_mnu_rate");
        m_textButton[1].Text = m_langMng.GetString("str_menu_ok").ToUpper();
        m_textButton[2].Text = m_langMng.GetString("str_menu_cancel").ToUpper();

        m_bResponded = false;
        SetEnabled(true);
        lwUtils.SetLayerRecursively(m_Ok.transform, m_nHiddenLayer);
        if (m_facebookSprite != null)
        {
            lwUtils.SetLayerRecursively(m_facebookSprite.transform, m_nHiddenLayer);
        }

        ResizeButtons();

        while (!m_bResponded)
        {
            yield return true;
        }

        SetEnabled(false);
    }

    /// <summary>
    /// Unlike the other two-button dialogs, this one leaves m_facebookSprite on whatever layer
    /// SetEnabled(true) gave it. ResizeButtons can then take the wider layout with the sprite and
    /// wrapping labels.
    /// </summary>
    public IEnumerator ShowSharePopup()
    {
        m_Notice.Text = m_langMng.GetString("str_fre_fb_pop_msg");
        m_textButton[1].Text = m_langMng.GetString("str_fre_fb_pop_ok").ToUpper();
        m_textButton[2].Text = m_langMng.GetString("str_fre_fb_pop_cancel").ToUpper();

        m_bResponded = false;
        SetEnabled(true);
        lwUtils.SetLayerRecursively(m_Ok.transform, m_nHiddenLayer);

        ResizeButtons();

        while (!m_bResponded)
        {
            yield return true;
        }

        SetEnabled(false);
    }

    /// <summary>
    /// One-button pattern: only the Ok label at index 0 is set, and Buy, Cancel and the Facebook
    /// sprite are hidden. The answer therefore comes through Ok and is always false.
    /// </summary>
    public IEnumerator ReinitOk()
    {
        m_Notice.Text = m_langMng.GetString("str_mnu_reinitConfirmed");
        m_textButton[0].Text = m_langMng.GetString("str_menu_ok").ToUpper();

        m_bResponded = false;
        SetEnabled(true);
        lwUtils.SetLayerRecursively(m_Buy.transform, m_nHiddenLayer);
        lwUtils.SetLayerRecursively(m_Cancel.transform, m_nHiddenLayer);
        if (m_facebookSprite != null)
        {
            lwUtils.SetLayerRecursively(m_facebookSprite.transform, m_nHiddenLayer);
        }

        ResizeButtons();

        while (!m_bResponded)
        {
            yield return true;
        }

        SetEnabled(false);
    }

    public IEnumerator WaitForOtherPlayer()
    {
        m_Notice.Text = m_langMng.GetString("str_net_host");
        // The cancel string is shown on the Ok button, which is wired to Cancel, so dismissing
        // this wait also reports false.
        m_textButton[0].Text = m_langMng.GetString("str_menu_cancel").ToUpper();

        m_bResponded = false;
        SetEnabled(true);
        lwUtils.SetLayerRecursively(m_Cancel.transform, m_nHiddenLayer);
        lwUtils.SetLayerRecursively(m_Buy.transform, m_nHiddenLayer);
        if (m_facebookSprite != null)
        {
            lwUtils.SetLayerRecursively(m_facebookSprite.transform, m_nHiddenLayer);
        }

        ResizeButtons();

        while (!m_bResponded)
        {
            yield return true;
        }
        SetEnabled(false);
    }

    public IEnumerator ConfirmBuy(int nCost)
    {
        // The cost follows a dollar sign; for example, nCost 500 gives the cost string followed by
        // " $500".
        m_Notice.Text = m_langMng.GetString("str_menu_cost") + " $" + nCost;
        m_textButton[1].Text = m_langMng.GetString("str_menu_buy");
        m_textButton[2].Text = m_langMng.GetString("str_menu_cancel").ToUpper();

        m_bResponded = false;
        SetEnabled(true);
        lwUtils.SetLayerRecursively(m_Ok.transform, m_nHiddenLayer);
        if (m_facebookSprite != null)
        {
            lwUtils.SetLayerRecursively(m_facebookSprite.transform, m_nHiddenLayer);
        }

        ResizeButtons();

        while (!m_bResponded)
        {
            yield return true;
        }

        SetEnabled(false);
    }

    public IEnumerator CantBuy(int nCost)
    {
        m_Notice.Text = m_langMng.GetString("str_menu_cantbuy") + " $" + nCost;
        m_textButton[0].Text = m_langMng.GetString("str_menu_ok").ToUpper();

        m_bResponded = false;
        SetEnabled(true);
        lwUtils.SetLayerRecursively(m_Buy.transform, m_nHiddenLayer);
        lwUtils.SetLayerRecursively(m_Cancel.transform, m_nHiddenLayer);
        if (m_facebookSprite != null)
        {
            lwUtils.SetLayerRecursively(m_facebookSprite.transform, m_nHiddenLayer);
        }

        ResizeButtons();

        while (!m_bResponded)
        {
            yield return true;
        }

        SetEnabled(false);
    }

    public IEnumerator CantUnlockCup()
    {
        m_Notice.Text = m_langMng.GetString("str_menu_cantunlockcup");
        m_textButton[0].Text = m_langMng.GetString("str_menu_ok").ToUpper();

        m_bResponded = false;
        SetEnabled(true);
        lwUtils.SetLayerRecursively(m_Buy.transform, m_nHiddenLayer);
        lwUtils.SetLayerRecursively(m_Cancel.transform, m_nHiddenLayer);
        if (m_facebookSprite != null)
        {
            lwUtils.SetLayerRecursively(m_facebookSprite.transform, m_nHiddenLayer);
        }

        ResizeButtons();

        while (!m_bResponded)
        {
            yield return true;
        }

        SetEnabled(false);
    }

    public IEnumerator CantUnlockCar(string sCupName)
    {
        string sText = m_langMng.GetString("str_menu_unlockCar");
        // Puts the cup name in place of every %CUP% token in the localized text.
        m_Notice.Text = sText.Replace("%CUP%", sCupName);
        m_textButton[0].Text = m_langMng.GetString("str_menu_ok").ToUpper();

        m_bResponded = false;
        SetEnabled(true);
        lwUtils.SetLayerRecursively(m_Buy.transform, m_nHiddenLayer);
        lwUtils.SetLayerRecursively(m_Cancel.transform, m_nHiddenLayer);
        if (m_facebookSprite != null)
        {
            lwUtils.SetLayerRecursively(m_facebookSprite.transform, m_nHiddenLayer);
        }

        ResizeButtons();

        while (!m_bResponded)
        {
            yield return true;
        }

        SetEnabled(false);
    }

    public IEnumerator CantUnlockUpgrade(int nStarCount)
    {
        string sText = m_langMng.GetString("str_menu_unlockUpgrade");
        // The star count replaces %STARCOUNT%; for example, 12 becomes the text 12.
        m_Notice.Text = sText.Replace("%STARCOUNT%", nStarCount.ToString());
        m_textButton[0].Text = m_langMng.GetString("str_menu_ok").ToUpper();

        m_bResponded = false;
        SetEnabled(true);
        lwUtils.SetLayerRecursively(m_Buy.transform, m_nHiddenLayer);
        lwUtils.SetLayerRecursively(m_Cancel.transform, m_nHiddenLayer);
        if (m_facebookSprite != null)
        {
            lwUtils.SetLayerRecursively(m_facebookSprite.transform, m_nHiddenLayer);
        }

        ResizeButtons();

        while (!m_bResponded)
        {
            yield return true;
        }

        SetEnabled(false);
    }

    public IEnumerator CantConnectToNetwork()
    {
        string sText = m_langMng.GetString("str_net_no_internet");
        m_Notice.Text = sText;
        m_textButton[0].Text = m_langMng.GetString("str_menu_ok").ToUpper();

        m_bResponded = false;
        SetEnabled(true);
        lwUtils.SetLayerRecursively(m_Buy.transform, m_nHiddenLayer);
        lwUtils.SetLayerRecursively(m_Cancel.transform, m_nHiddenLayer);
        if (m_facebookSprite != null)
        {
            lwUtils.SetLayerRecursively(m_facebookSprite.transform, m_nHiddenLayer);
        }

        ResizeButtons();

        while (!m_bResponded)
        {
            yield return true;
        }

        SetEnabled(false);
    }

    /// <summary>
    /// Buy and Cancel only set the flags and play a sound; the waiting coroutine hides the dialog
    /// on its next frame.
    /// </summary>
    public void Buy(IUIObject obj)
    {
        m_bResponded = true;
        m_bResponse = true;

        GameSingleton.Instance.context.PlaySFX(SFX.Validate);
    }

    public void Cancel(IUIObject obj)
    {
        m_bResponded = true;
        m_bResponse = false;

        GameSingleton.Instance.context.PlaySFX(SFX.Back);
    }

    /// <summary>
    /// Gives every visible button the same width: the widest visible label plus a 30 margin. The
    /// height is taken from m_Buy even when Buy is hidden.
    /// </summary>
    public void ResizeButtons()
    {
        float buyWidth = m_textButton[1].GetWidth(m_textButton[1].Text);
        float okWidth = m_textButton[0].GetWidth(m_textButton[0].Text);
        float cancelWidth = m_textButton[2].GetWidth(m_textButton[2].Text);
        float width = 0;

        if (m_Buy.gameObject.layer == m_nVisibleLayer)
        {
            width = Mathf.Max(width, buyWidth);
        }
        if (m_Ok.gameObject.layer == m_nVisibleLayer)
        {
            width = Mathf.Max(width, okWidth);
        }
        if (m_Cancel.gameObject.layer == m_nVisibleLayer)
        {
            width = Mathf.Max(width, cancelWidth);
        }

        bool bIsFacebookBtnEnabled = false;
        if (m_facebookSprite != null && m_facebookSprite.gameObject.layer == m_nVisibleLayer)
        {
            bIsFacebookBtnEnabled = true;
        }

        // Margin
        width += 30f;
        float height = m_Buy.height;

        // When the Facebook sprite is shown, the width also grows by one button height, capped at
        // 250, and labels 1 and 2 may wrap at 220. For example, labels 80 and 100 wide with height
        // 40 give 100 + 30 = 130, plus 40 = 170.
        if (bIsFacebookBtnEnabled)
        {
            width += height;
            if (width > 250.0f)
            {
                width = 250.0f;
            }

            m_textButton[1].multiline = true;
            m_textButton[1].maxWidth = 220.0f;
            m_textButton[1].lineSpacing = 0.8f;

            m_textButton[2].multiline = true;
            m_textButton[2].maxWidth = 220.0f;
            m_textButton[2].lineSpacing = 0.8f;
        }
        else
        {
            m_textButton[1].multiline = false;
            m_textButton[1].maxWidth = 0.0f;
            m_textButton[1].lineSpacing = 1.0f;

            m_textButton[2].multiline = false;
            m_textButton[2].maxWidth = 0.0f;
            m_textButton[2].lineSpacing = 1.0f;
        }

        // Only buttons on the visible layer are resized; hidden ones keep their previous size.
        if (m_Buy.gameObject.layer == m_nVisibleLayer)
        {
            m_Buy.width = width;
            m_Buy.SetSize(width, height);
        }
        if (m_Ok.gameObject.layer == m_nVisibleLayer)
        {
            m_Ok.width = width;
            m_Ok.SetSize(width, height);
        }
        if (m_Cancel.gameObject.layer == m_nVisibleLayer)
        {
            m_Cancel.width = width;
            m_Cancel.SetSize(width, height);
        }

        if (bIsFacebookBtnEnabled)
        {
            float margin = 3.0f;
            Vector3 v = m_facebookSprite.transform.localPosition;
            // Places the sprite near the left end of the button. With height 40 and width 170, x =
            // 40 - 170 + 3 - 2 = -129 and y = 3, and the sprite is sized 34 by 34 to leave a 3
            // margin on each side.
            v.x = height - width + margin - 2.0f;
            v.y = margin;
            m_facebookSprite.transform.localPosition = v;
            m_facebookSprite.SetSize(height - 2.0f * margin, height - 2.0f * margin);
        }

        // Labels are placed from m_Buy.width, so this must come after the resizing above. The Buy
        // label is then shifted right by half a button height, for example 20 for height 40.
        PlaceTextButton();
        if (bIsFacebookBtnEnabled)
        {
            m_textButton[1].transform.localPosition += Vector3.right * (height * 0.5f);
        }
        // Re-applies each label's current character size now that the wrapping settings above have
        // changed.
        m_textButton[1].SetCharacterSize(m_textButton[1].characterSize);
        m_textButton[2].SetCharacterSize(m_textButton[2].characterSize);
    }

    /// <summary>
    /// Ok's label goes back to its cached position, while Buy's and Cancel's labels sit at minus
    /// and plus half of m_Buy.width, with their cached y and z. ResizeButtons updates m_Buy.width
    /// only when Buy is visible; otherwise an earlier value is used.
    /// </summary>
    public void PlaceTextButton()
    {
        float realBuyWidth = m_Buy.width * 0.5f;

        m_textButton[0].transform.localPosition = new Vector3(v3OkPos.x, v3OkPos.y, v3OkPos.z);
        m_textButton[1].transform.localPosition = new Vector3(-realBuyWidth, v3BuyPos.y, v3BuyPos.z);
        m_textButton[2].transform.localPosition = new Vector3(realBuyWidth, v3CancelPos.y, v3CancelPos.z);
    }

    private Vector3 v3OkPos;
    private Vector3 v3BuyPos;
    private Vector3 v3CancelPos;

    private lwLangManager m_langMng;
}
