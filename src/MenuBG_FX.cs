/*
 * At Start, switches off the renderer of every sprite listed in m_SpriteArray, so none of them are
 * drawn.
 */
using UnityEngine;

public class MenuBG_FX : MonoBehaviour
{

	public SimpleSprite[] m_SpriteArray;
	public float[] m_SpeedArray;
	public float[] m_OffsetArray;
	public Vector2 m_fTextureDimension;
	// Use this for initialization
	void Start ()
	{
		for (int i=0; i<m_SpriteArray.Length; i++) {
			m_SpriteArray [i].renderer.enabled = false;
			
		}
	}	
}
