/*
 * Keeps a single controls popup created from a Resources prefab. Awake wires the back button and
 * colours the warning text, and Update pulses that text. Validation runs the caller's callback,
 * then destroys the popup.
 */
using UnityEngine;

public class FF_ControlsPopup : MonoBehaviour {

	public delegate void ControlsDelegate();
	
	public UIButton m_backButton;
	public SpriteText m_warningText;
	
	private FF_ControlsPopup.ControlsDelegate m_controlsCbk;
	private Color m_warningColor = Color.white;
		
	private static FF_ControlsPopup m_instance = null;
    
    public static FF_ControlsPopup GetInstance()
    {
        return m_instance;
    }
    
    public static FF_ControlsPopup OpenPopup()
    {
        if(m_instance == null)
        {
            // LOAD PREFAB
            GameObject prefabItem = (GameObject)Resources.Load("GUI/ControlsPopup");
            GameObject popup = GameContext.Instantiate(prefabItem);
            m_instance = popup.GetComponent<FF_ControlsPopup>();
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
	
	private void Awake()
	{
		if(m_backButton != null)
		{
			m_backButton.SetValueChangedDelegate(OnBackValidation);
		}
		
		if(m_warningText != null)
		{
			m_warningColor = GameSingleton.Instance.config.m_warningColor;
			m_warningText.SetColor(m_warningColor);
		}
	}
	
	public void SetControlsCallBack(ControlsDelegate cbk)
	{
		m_controlsCbk = cbk;
	}
	
	private void OnBackValidation(IUIObject obj)
	{
		OnValidation();
	}
	
	public void OnValidation()
	{
	    // The callback runs while the instance is still registered; ClosePopup then destroys it
	    // and clears the singleton, so the next OpenPopup loads a new one.
	    if(m_controlsCbk != null)
	    {
	        m_controlsCbk();
	    }
	    GameSingleton.Instance.context.PlaySFX(SFX.Back);
		ClosePopup();
	}
	
	private void Update()
	{
		if(m_warningText != null)
		{
			// Real time keeps the pulse running even when the time scale is zero; alpha swings
			// between 0 and 1 about every 1.26 seconds.
			m_warningColor.a = Mathf.Sin(Time.realtimeSinceStartup * 5f) * 0.5f + 0.5f;
			m_warningText.SetColor(m_warningColor);
		}
	}
}
