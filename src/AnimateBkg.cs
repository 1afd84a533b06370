/*
 * Scrolls a sprite's texture window at a constant pixel speed. ResetAccumulatedTime, called from
 * Start, records the sprite's lower-left pixel as the origin and zeroes the clock. Each Update
 * then sets the position to the origin plus speed times elapsed time. It writes either to a clip
 * of the first animation, rebuilding that animation's UVs, or to the sprite itself.
 */
using UnityEngine;


public class AnimateBkg : MonoBehaviour {
	
	public Vector2					m_v2OffsetBySecond = Vector2.zero;
	public Sprite					m_sprite = null;
	public int						m_nNumClipToAnim = -1;
	
	private float					m_fInitialOffsetX;
	private float					m_fInitialOffsetY;
	private float					m_fAccumulatedTime;
		
	void Start()
	{
		ResetAccumulatedTime();
	}
		
	void Update()
	{
		if(m_sprite != null && m_v2OffsetBySecond != Vector2.zero)
		{
			m_fAccumulatedTime += Time.deltaTime;
			
			// A negative index or a sprite with no animations moves the sprite's pixel directly;
			// an index past the clip count changes nothing.
			if(m_nNumClipToAnim >= 0 && m_sprite.animations.Length > 0)
			{
				if(m_nNumClipToAnim < m_sprite.animations[0].clips.Length)
				{
					UVAnimation_Auto clip = m_sprite.animations[0].clips[m_nNumClipToAnim];
					if(clip != null)
					{
						float fNewX = m_sprite.lowerLeftPixel.x;
				 		float fNewY = m_sprite.lowerLeftPixel.y;
						
						if(m_v2OffsetBySecond.x != 0)
						{
							fNewX = m_fInitialOffsetX + m_v2OffsetBySecond.x * m_fAccumulatedTime;
						}
						
						if(m_v2OffsetBySecond.y != 0)
						{
							fNewY = m_fInitialOffsetY + m_v2OffsetBySecond.y * m_fAccumulatedTime;
						}
						
						clip.start.x = fNewX;
						clip.start.y = fNewY;
						
						m_sprite.animations[0].BuildUVAnim(m_sprite);
					}
				}
			}
			else
			{
				float fNewX = m_sprite.lowerLeftPixel.x;
				float fNewY = m_sprite.lowerLeftPixel.y;
				
				if(m_v2OffsetBySecond.x != 0)
				{
					fNewX = m_fInitialOffsetX + m_v2OffsetBySecond.x * m_fAccumulatedTime;
				}
				
				if(m_v2OffsetBySecond.y != 0)
				{
					fNewY = m_fInitialOffsetY + m_v2OffsetBySecond.y * m_fAccumulatedTime;
				}
				
				// Example: origin x 100 and speed 10 px/s after 2.35 s give 123.5, floored to 123;
				// an axis with zero speed keeps its current pixel.
				m_sprite.SetLowerLeftPixel(Mathf.FloorToInt(fNewX), Mathf.FloorToInt(fNewY));
			}
		}
	}
	
	public void ResetAccumulatedTime()
	{
		if(m_sprite != null)
		{
			m_fInitialOffsetX = m_sprite.lowerLeftPixel.x;
			m_fInitialOffsetY = m_sprite.lowerLeftPixel.y;
		}
		
		m_fAccumulatedTime = 0f;
	}
}
