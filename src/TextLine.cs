/*
 * Shows one line of SpriteText that fits a set width by either scrolling it back and forth,
 * sliding it continuously, or cropping it to a moving window. Start and UpdateTextScrolling
 * capture the source text, its width and the available width. Update then turns an advancing
 * scroll time into a phase from -1 to 1 and uses it to offset or crop the text each frame, but
 * only while SetVisible(true) is in effect. SetText resets the phase and re-measures the width.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteText))] 
public class TextLine : MonoBehaviour 
{
    private SpriteText m_Text;
	private string m_sInitialText = "";
	
    private float m_fScreenWidth;
    private float m_fTextLength;
	public float m_fMargin = 30.0f;
	
	public  bool  m_bCutTextToFit;
	
	// Alternative scrolling mode : text is duplicated and slides linearly
	public  bool  m_bIsContinueScroll;
	
	public  bool  m_bUpdateRectEachFrame;
	
	public  float m_fWidthMax;
	
	public  float m_ScrollAmplifier = 2.7f;
	private float m_fScrollTime;
	
	private Vector3 m_v3LocalPos;
	
	private bool m_bIsVisible;
	
	void Start()
    {
		// Get sprite text
		m_Text = GetComponent<SpriteText>();
		
		m_sInitialText = m_Text.DisplayString;
		
		// Get screen width
        m_fScreenWidth = Screen.width;
		
        // On wide screens only half the width is used, e.g. 2048 becomes 1024, while 1024 itself
        // is kept.
        if (m_fScreenWidth > 1024.0f)
        {
            m_fScreenWidth *= 0.5f;
        }
		
		// Get text length
		m_fTextLength = m_Text.GetWidth(m_sInitialText);
		
		// Position
		m_v3LocalPos = transform.localPosition;
    }
	
    void Update() 
    {
		// Nothing moves and scroll time does not advance while hidden.
		if (m_bIsVisible)
		{
			float fSin = 0.0f;
			if (m_bIsContinueScroll)
			{
				// Continuous mode uses a sawtooth that climbs from -1 towards 1 and then wraps,
				// while the other mode uses a cosine that swings back and forth.
				fSin = (m_fScrollTime % 2.0f) - 1.0f;
			}
			else
			{
				fSin = Mathf.Cos(m_fScrollTime * 0.5f);
			}
			
			float fScreenWidth = m_fScreenWidth;
			float fMargin = m_fMargin;
			
			// negative margin means "stay in widget", then just treat widget as a 'screen'
			if (fMargin < 0)
			{
				fScreenWidth = m_fWidthMax;
				fMargin = 0;
			}
			
	        if (fScreenWidth < m_fTextLength)
	        {
				// if specified, text is cropped instead of scrolled
				if (m_bCutTextToFit)
				{
					string sText;
					
					// Compute start
					float fStart = (fSin * 0.5f + 0.5f) * (m_fTextLength - fScreenWidth + 2.0f);
					
					int i = 0;
					sText = m_sInitialText.Substring(0, i+1);
					// This finds the first character whose end reaches fStart, and fOffset is how
					// far into that character the window begins.
					while (m_Text.GetWidth(sText) < fStart)
					{
						i++;
						sText = m_sInitialText.Substring(0, i+1);
					}
					
					float fOffset = fStart - m_Text.GetWidth(m_sInitialText.Substring(0, i));
					
					// Crop the end of the text
					sText = m_sInitialText.Substring(i);
					// Characters are dropped from the end until the piece fits within the width
					// plus 4.
					while (m_Text.GetWidth(sText) > fScreenWidth + 4.0f)
					{
						sText = m_sInitialText.Substring(i, sText.Length-1);
					}
					
					m_Text.Text = sText;
					
					if (m_bIsContinueScroll)
					{
						// The text is shifted by the part of a character that was skipped, so
						// continuous scrolling moves smoothly rather than one character at a time.
						Vector3 localPosition = m_v3LocalPos;
						localPosition.x -= fOffset;
						transform.localPosition = localPosition;
					}					
				}
				else
				{
					Vector3 localPosition = m_v3LocalPos;
					
					if (m_bIsContinueScroll)
					{
						// This slides left by zero up to one copy's width, and the text was
						// doubled in UpdateTextScrolling, so the wrap back to zero looks seamless.
						localPosition.x -= (fSin + 1) * 0.5f * m_fTextLength; 
					}
					else
					{
						// The text swings by plus or minus half the overflow including margins,
						// e.g. screen 512, text 700, margin 30 gives about ±124.
						localPosition.x = (m_fTextLength < fScreenWidth) ? 0.0f : (fSin * (fScreenWidth * 0.5f - (m_fTextLength + 2.0f * fMargin) * 0.5f));
					}
					
					transform.localPosition = localPosition;
				}
			}
			
			if (m_bUpdateRectEachFrame)
			{
				m_Text.UpdateMesh();
			}
			
			// With the default amplifier of 2.7, one sawtooth cycle takes about 0.74 s and one
			// cosine cycle about 4.65 s.
			m_fScrollTime += Time.deltaTime * m_ScrollAmplifier;
		}
    }
	
	public void SetVisible(bool bIsVisible)
	{
		m_bIsVisible = bIsVisible;
	}
	
	public void SetText(string text)
	{
		// Start ticking again
		m_fScrollTime = 0.0f;
		
		// Set the new text
		m_Text.Text = text;
		m_sInitialText = m_Text.DisplayString;
		m_fTextLength = m_Text.GetWidth(m_Text.Text);
	}
	
	public SpriteText GetSpriteText()
	{
		return m_Text;
	}
	
	public void UpdateTextScrolling()
	{
		m_Text = GetComponent<SpriteText>();
		
		m_sInitialText = m_Text.DisplayString;
		
		if (m_bIsContinueScroll)
		{
			if (m_bCutTextToFit)
			{
				string sText = m_sInitialText;
				// In cut mode, the prefix that fits m_fWidthMax is appended, so the crop window
				// can run past the end of the text into its start again.
				while (m_Text.GetWidth(sText) > m_fWidthMax + 1.6f)
				{
					sText = m_sInitialText.Substring(0, sText.Length-1);
				}
				m_sInitialText = m_sInitialText + sText;
			}
			else
			{
				m_Text.Text = m_Text.Text + m_Text.Text;
			}
		}
		
		
		m_fScreenWidth = Screen.width;
		
        if (m_fScreenWidth > 1024.0f)
        {
            m_fScreenWidth *= 0.5f;
        }
		
		m_fTextLength = m_Text.GetWidth(m_sInitialText);
	}
}
