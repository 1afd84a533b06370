/*
 * Shows the player's star progress as text: Show reads the earned and total star counts from the
 * shared game context and writes them to the label.
 */
using System.Collections;
using UnityEngine;

public class StarBar : MonoBehaviour
{
    public UIButton m_Trunk;
    public UIButton m_Plug;
    public Transform m_StarIconTransform;
    public SpriteText m_Text;
    public bool m_bIsTransitionning = false;
    public bool m_bIsHidden = false;
    public float m_fTransitionDuration = 0.2f;
    
    private void Awake()
    {
        float fTransitionDuration = m_fTransitionDuration;
        m_fTransitionDuration = 0.0f;
        m_fTransitionDuration = fTransitionDuration;
    }
    
    public IEnumerator Show()
    {
        // Formatted as earned then total separated by a slash, e.g. 12 of 30 stars gives "12/30".
        string starText = GameSingleton.Instance.context.GetPlayerStarCount()+"/"+GameSingleton.Instance.context.GetTotalStarCount();
        m_Text.Text = starText;
        yield return null;
    }
}
