/*
 * ShowStar shows the first nVisibleStars of three star sprites and makes the rest fully
 * transparent; passing 2 shows two stars and hides the third.
 */
using UnityEngine;

public class RaceButton : MonoBehaviour
{
	private const	int			m_nStarCount = 3;
	public PackedSprite[] m_StarArray;
	public UIButton     m_Button;
	
	void Awake()
	{
		m_Button = GetComponent<UIButton>();
	}
	
	public void ShowStar(int nVisibleStars)
	{
		var visibleColor = Color.white;
		var invisibleColor = new Color(1,1,1,0);
		
		for (int i=0; i<m_nStarCount; i++)
		{
			if (i < nVisibleStars) {
				m_StarArray[i].SetColor(visibleColor);
			}
			else {
				m_StarArray[i].SetColor(invisibleColor);
			}
		}
	}
}
