/*
 * Lays out a nine-part sprite frame around the object's origin. The ExecuteInEditMode attribute
 * makes Start run in the editor too, so the layout shows while editing. SetSize stores the
 * dimensions, then sizes and positions the nine sprites. The sprites are taken in row order from
 * top-left (0) to bottom-right (8), with the centre at index 4.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GUI9Box : MonoBehaviour {
	public PackedSprite[] m_nineparts;
	public float m_fWidth = 120;
	public float m_fHeight = 140;
	public float m_fBorder = 4;
	
	// Use this for initialization
	void Start () {
		SetSize( m_fWidth, m_fHeight, m_fBorder );
	}
	
	public void SetSize( float fDx, float fDy, float fBorder )
	{
		m_fWidth = fDx;
		m_fHeight = fDy;
		m_fBorder = fBorder;
		
		m_nineparts[0].SetSize( m_fBorder, m_fBorder );
		// Corners sit half a width and half a height from the origin. With the default 120 by 140
		// size, part 0 is at (-60, 70) and part 8 at (60, -70).
		m_nineparts[0].transform.localPosition = new Vector3( -m_fWidth/2, m_fHeight/2, 0);
		
		m_nineparts[1].SetSize( m_fWidth, m_fBorder );
		m_nineparts[1].transform.localPosition = new Vector3( 0, m_fHeight/2, 0 );
		
		m_nineparts[2].SetSize( m_fBorder, m_fBorder );
		m_nineparts[2].transform.localPosition = new Vector3( m_fWidth/2, m_fHeight/2, 0);
		
		m_nineparts[3].SetSize( m_fBorder, m_fHeight );
		m_nineparts[3].transform.localPosition = new Vector3( -m_fWidth/2, 0, 0 );
		
		// The centre is only resized, so its position stays as set in the scene.
		m_nineparts[4].SetSize( fDx, fDy );
		
		m_nineparts[5].SetSize( m_fBorder, m_fHeight );
		m_nineparts[5].transform.localPosition = new Vector3( m_fWidth/2, 0, 0);
		
		m_nineparts[6].SetSize( m_fBorder, m_fBorder );
		m_nineparts[6].transform.localPosition = new Vector3( -m_fWidth/2, -m_fHeight/2, 0 );
		
		m_nineparts[7].SetSize( m_fWidth, m_fBorder );
		m_nineparts[7].transform.localPosition = new Vector3( 0, -m_fHeight/2, 0 );
		
		m_nineparts[8].SetSize( m_fBorder, m_fBorder );
		m_nineparts[8].transform.localPosition = new Vector3( m_fWidth/2, -m_fHeight/2, 0 );
	}
}
