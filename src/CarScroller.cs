/*
 * Refreshes the car menu for the selected car from GameContext. An unlocked car hides the bottom
 * text bar and sets the listed buttons to normal. A locked car shows the buy-car text, disables
 * those buttons and turns off the bar's child renderers tagged BarBottom. The car label then uses
 * a key built from the car index, for example str_menu_car2 for car 2.
 */
using UnityEngine;

public class CarScroller : MonoBehaviour
{
	public SpriteText m_CarsButton;
	public UIButton[] m_DisabledBtnOnLock;
	public RootMenu m_RootMenu;
	public BottomBar m_BottomBar;
	
	// Use this for initialization
    void Start()
    {
    }

    public void UpdateLockedButtonCarText()
    {
        GameContext ctxt = GameSingleton.Instance.context;

        // Text
        if (ctxt.IsCarUnlocked(ctxt.selectedCar))
        {
            m_BottomBar.m_TextBar.SetVisible(false);
            foreach (UIButton btn in m_DisabledBtnOnLock)
            {
                btn.SetControlState(UIButton.CONTROL_STATE.NORMAL);
            }
        }
        else
        {
            m_BottomBar.m_TextBar.SetText(lwLangManager.GetInstance().GetString("str_menu_buycar"));
            m_BottomBar.m_TextBar.SetVisible(true);
			
			// Setup for correct size
			MeshRenderer [] renderers = m_BottomBar.m_TextBar.transform.GetComponentsInChildren<MeshRenderer>();
			foreach(MeshRenderer mr in renderers)
			{
				if(mr.CompareTag("BarBottom"))
				{
					mr.enabled = false;
				}
			}
			
            foreach (UIButton btn in m_DisabledBtnOnLock)
            {
                btn.SetControlState(UIButton.CONTROL_STATE.DISABLED);
            }
        }
		
		// Update scroller button
        m_CarsButton.Text = lwLangManager.GetInstance().GetString("str_menu_car" + ctxt.selectedCar);
		
    }
}
