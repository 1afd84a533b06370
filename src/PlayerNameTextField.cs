using UnityEngine;

public class PlayerNameTextField : MonoBehaviour
{
    public delegate void PlayerNameDelegate();
    private PlayerNameDelegate   m_playerNameCbk;
    private static PlayerNameTextField  m_instance = null;
    // Texts
    public SpriteText   m_titleText;
    public SpriteText   m_messageText;

    // Input text field
    public UITextField  m_textField;

    // Ok button
    public UIButton     m_okButton;

    // Data
    public int          m_nMaxLength = 10;

    #region Instance

    public static PlayerNameTextField GetInstance()
    {
        return m_instance;
    }

    public static PlayerNameTextField OpenPopup()
	{
		if (m_instance == null)
		{
			GameObject     prefab_obj = (GameObject)Resources.Load("GUI/PLayerNameTextField");
            GameObject     go = GameContext.Instantiate(prefab_obj);

            m_instance = go.GetComponent<PlayerNameTextField>();
        }

        return m_instance;
    }

    public static void ClosePopup()
    {
        // Destroy the pop up and set the instance to null
        if (m_instance != null) {
			Destroy(m_instance.gameObject);
            m_instance = null;
        }
    }
	
    public static bool IsPopupOpened()
    {
        return m_instance != null;
    }
    #endregion
	
	// Use this for initialization
	void Start ()
    {
        if (m_textField != null) {
            // Set max of characters
            m_textField.maxLength = m_nMaxLength;
            // We set a delegate for when we enter on the text field
            m_textField.AddCommitDelegate(OnEnterValidation);
            m_textField.commitOnLostFocus = false;
        }

        // Set a delegate on the OK button
        if (m_okButton != null) {
            m_okButton.SetValueChangedDelegate(OnOkValidation);
        }
	}
	
    public void SetPlayerNameCallBack(PlayerNameDelegate cbk)
    {
        m_playerNameCbk = cbk;
    }


	private void OnOkValidation(IUIObject obj)
	{
        OnValidation();
	}
	
    private void OnEnterValidation(IKeyFocusable field)
	{
        OnValidation();
	}
	
	public void OnValidation()
	{
        // Call the delegate
        if (m_playerNameCbk != null) {
            m_playerNameCbk();
        }
        // Close the pop up
        ClosePopup();
	}

}
