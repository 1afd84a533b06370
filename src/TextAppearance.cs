/*
 * Reveals a localized string on a label once the language manager is ready, either by growing a
 * truncated prefix or by sliding the full label up from below, then can fade it and the title out.
 * Start scales sizes to the GUI camera, wires the next button and runs the whole sequence as one
 * coroutine. Update feeds that coroutine a touch flag that picks the reveal speed. ShowNextButton
 * keeps the button hidden for a delay and then fades it in. OnNextButtonPushed may open the
 * controls popup once before it loads the next level.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Handle text appearance 
/// can be character by character of fill from top to bottom.
/// </summary>
public class TextAppearance : MonoBehaviour
{
    public Camera					m_cameraGUI;
    public SpriteText               m_label						= null;
	public SpriteText               m_titleText						= null;
    public string                   m_sTextId					= string.Empty;
    public float                    m_fDelay						= 2.0f;
    /// <summary>
    /// Reveal speed per second, in width units for character mode and height units for slide mode;
    /// the touched speed is used instead while the screen is held.
    /// </summary>
    public float                    m_fSpeed						= 0.0f;
    public float                    m_fSpeedIfTouched				= 0.0f;
    public UIButton                 m_nextButton					= null;
	public bool						m_bShowControlsOnNextBtn		= false;
	public Rect						m_clippingRect					= new Rect(0.0f, 0.0f, 0.0f, 0.0f);
	public bool						m_bUseCharByChar				= true;
	public string					m_sNextRace						= string.Empty;
	public bool						m_bFadeTextAtEnd				= false;
	public float					m_fFadeTextDelay				= 0.0f;
	public float					m_fNextButtonDelay				= 3.0f;
	/// <summary>
	/// About 0.977; the fraction of the screen used both for the label's maximum pixel width and
	/// for the horizontal offset.
	/// </summary>
	public float					m_fSizeInScreenRatio			= 16.0f / 16.384f;
	public bool						m_bComputeSizeInScreen			= true;
	public bool						m_bCenterTextInScreen			= true;
	public float					m_fFadeTextDuration				= 1.0f;
	public float					m_fTextHeightMax				= 500.0f;

    private string                  m_sText                     = string.Empty;
    
    public bool                     m_bIsScreenTouched              = false;


    /// <summary>
    /// Use this for construction
    /// </summary>
    IEnumerator Start()
    {
        if(string.IsNullOrEmpty(m_sTextId))
        {
            Debug.LogError("No text Id assigned !!!");
        }
	
        if(m_label == null)
        {
            m_label = GetComponent<SpriteText>();
        }
        
        if(m_label == null)
        {
            Debug.LogError("No label found !!!");   
        }

		if(m_cameraGUI != null)
		{
			// Scale relative to a 4:3 view: aspect 1.333 gives 1.0, while 16:9 (1.778) gives about
			// 1.333, and size, normal speed, maximum height and clipping rect all grow by it.
			float fScaleRatio 								= m_cameraGUI.aspect * 0.75f;

			m_label.SetCharacterSize(m_label.characterSize * fScaleRatio);
			
			m_fTextHeightMax								*= fScaleRatio; 
			m_fSpeed										*= fScaleRatio;
			
			m_clippingRect.height							*= fScaleRatio;
			m_clippingRect.y								*= fScaleRatio;
			
			if(m_bComputeSizeInScreen)
			{
				// With the default ratio, a 1024 px wide screen gives a maximum width of 1000 px.
				float fSize 								= Screen.width * m_fSizeInScreenRatio;
				
				m_label.maxWidthInPixels					= true;
				m_label.maxWidth							= fSize;
			}
			
			if(m_bCenterTextInScreen)
			{
				Vector3 v3TextPos 							= transform.localPosition;
				// orthographicSize times aspect is the half width of the camera view, so x ends up
				// at that distance times the ratio toward the negative side.
				v3TextPos.x 								= -m_cameraGUI.orthographicSize * m_cameraGUI.aspect * m_fSizeInScreenRatio;
				transform.localPosition 					= v3TextPos;
			}
		}

        // Cleared before the delay so no text shows until the reveal starts.
        m_label.Text                                    = string.Empty;
        
		// Clipping applies only when both sides are positive; the default zero rect leaves the
		// label unclipped.
		if(m_clippingRect.width > 0.0f && m_clippingRect.height > 0.0f)
		{
        	Rect3D clippingRect3D 							= new Rect3D(m_clippingRect);
        	m_label.ClippingRect 							= clippingRect3D;
		}
		
		if(m_nextButton != null)
		{
			m_nextButton.SetValueChangedDelegate(OnNextButtonPushed);
			
			// With a delay of zero or less, the button keeps its current state and is not hidden.
			if(m_fNextButtonDelay > 0.0f)
			{
				StartCoroutine(ShowNextButton(m_fNextButtonDelay));	
			}
		}
		
        lwLangManager langMng                           = lwLangManager.GetInstance();
        
		// The string lookup below needs the language manager, so this waits frame by frame until
		// it reports ready.
		while(!langMng.IsInitialized)
        {
            yield return null;
        }
		
        m_sText                                         = langMng.GetString(m_sTextId);        
		// Full rendered width; it is the target that the growing prefix width must reach.
		float fTextSize													= m_label.GetWidth(m_sText);        
                
        yield return new WaitForSeconds(m_fDelay);
		
        float fTime                                     = 0.0f;
		if(m_bUseCharByChar)
		{
	        float fWidth                                    = 0.0f;
	        // Each frame the allowed width grows by speed times deltaTime, e.g. 120 per second at
	        // 60 fps adds 2 units, and the label shows the longest prefix that fits; while the
	        // current speed is zero the width does not grow.
	        while(fWidth < fTextSize)
	        {
	            fWidth                                      += (m_bIsScreenTouched ? m_fSpeedIfTouched : m_fSpeed) * Time.deltaTime;
	            m_label.Text                                = TruncTextOnSize(m_sText, fWidth);
	            yield return null;
	        }		
	        // Sets the whole string at the end because the last truncated prefix may not be the
	        // full text.
	        m_label.Text                                    = m_sText;
		}
		else
		{
			m_label.Text									= m_sText;
			
			Vector3 v3LabelPos								= m_label.transform.localPosition;
			float fHeight									= 0.0f;
			// The label starts m_fTextHeightMax below its stored position and rises as fHeight
			// grows; with a maximum of 500 and fHeight 200 it sits 300 below, and it stops at or
			// just past its stored spot.
			while(fHeight < m_fTextHeightMax)
			{
				fHeight 									+= (m_bIsScreenTouched ? m_fSpeedIfTouched : m_fSpeed) * Time.deltaTime;
				m_label.transform.localPosition				= v3LabelPos + Vector3.down * (m_fTextHeightMax - fHeight);
				
				m_label.UpdateMesh();
				yield return null;
			}
		}
	
		if(m_bFadeTextAtEnd)
		{
			if(m_fFadeTextDelay > 0.0f)
			{
				yield return new WaitForSeconds(m_fFadeTextDelay);
			}
			
			fTime 											= 0.0f;
			float fRatio									= 0.0f;
			Color color										= m_label.color;
			float fInitialAlpha 							= color.a;

			// Alpha falls linearly from its starting value, e.g. start 1 and duration 1 s gives
			// 0.5 after 0.5 s; the title gets the label's color rather than its own.
			while(fTime < m_fFadeTextDuration)
			{
				fRatio										= fTime / m_fFadeTextDuration;
				
				color.a										= fInitialAlpha * (1.0f - fRatio);

				m_label.SetColor(color);
			
				if(m_titleText != null)
				{
					m_titleText.SetColor(color);
				}
				fTime 										+= Time.deltaTime;
				
				yield return null;
			}
			
			// since we have a fadeing text, after that the text should not be displayed anymore so we need to disable its renderer
			m_label.renderer.enabled						= false;
			if(m_titleText != null)
			{
				m_titleText.renderer.enabled				= false;
			}
		}
    }

    void Update()
    {
        // Any held key or mouse button counts as a touch, except while the next button is pressed,
        // so tapping that button does not speed up the reveal.
        m_bIsScreenTouched                                  = Input.anyKey;
		if(m_nextButton != null)
		{
			m_bIsScreenTouched                              = m_bIsScreenTouched && !(m_nextButton.controlState == UIButton.CONTROL_STATE.ACTIVE);
		}
    }

    private string TruncTextOnSize(string sText, float fSize)
    {
        if (m_label != null)
        {
            // Drops one character from the end per pass until the measured width is at most fSize;
            // without a label the text comes back unchanged.
            while (m_label.GetWidth(sText) > fSize)
            {
                sText = sText.Substring(0, sText.Length - 1);
            }
        }

        return sText;
    }
    
    private void OnNextButtonPushed(IUIObject obj)
    {
		GameContext gameContext								= GameSingleton.Instance.context;

        gameContext.PlaySFX(SFX.Validate);
		
		// On non-mobile builds with the flag set, the first push opens the controls popup instead
		// of moving on; the flag is cleared and the popup's back button calls this handler, so the
		// next push takes the level-loading branch.
		if(m_bShowControlsOnNextBtn && !GameContext.MOBILE_VERSION)
		{
			// ControlsPopup replaces the "Next" button after the "Back" button
			FF_ControlsPopup.OpenPopup();
			FF_ControlsPopup controlPopup					= FF_ControlsPopup.GetInstance();
			controlPopup.transform.localScale				= Vector3.one * 3.84f;
			
			
			// remove the TranslationScript from the back button of ControlsPopup not to have it replaced by "Back" which is incorrect here and change its text
			SpriteText backBtnText							= controlPopup.m_backButton.GetComponentInChildren<SpriteText>();
			SpriteText nextBtnText							= m_nextButton.GetComponentInChildren<SpriteText>();
			
			if(backBtnText != null && nextBtnText != null)
			{
				backBtnText.Text							= nextBtnText.Text;
				
				TranslationScript translationScript			= backBtnText.GetComponent<TranslationScript>();
				if(translationScript != null)
				{
					Destroy(translationScript);
				}
			}

			m_bShowControlsOnNextBtn						= false;

			controlPopup.m_backButton.SetValueChangedDelegate(OnNextButtonPushed);
		}
		else if(!string.IsNullOrEmpty(m_sNextRace))
		{
	        // With no next race name set, a push only plays the sound.
	        gameContext.Application_LoadLevel(m_sNextRace);
		}
    }
	
	private IEnumerator ShowNextButton(float fNextButtonDelay)
	{
		// The button stays disabled and invisible for the whole delay, so it cannot be pushed
		// early.
		m_nextButton.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		lwUtils.SetRendererRecursively(m_nextButton.transform, false);
		
		yield return new WaitForSeconds(fNextButtonDelay);
		
		float fTime 										= 0.0f;
		float fTimer 										= 1.0f;
		
		lwUtils.SetRendererRecursively(m_nextButton.transform, true);
		SpriteText nextSprite								= m_nextButton.GetComponentInChildren<SpriteText>();
		m_nextButton.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		
		// White with only alpha changing, so the button and its text end fully opaque and
		// untinted.
		Color color											= Color.white;
		bool bLoop											= true;
		
		while(bLoop)
		{
			// The loop runs one more frame after fTime reaches fTimer, so the last color set is
			// clamped to alpha 1.
			if(fTime >= fTimer)
			{
				bLoop										= false;
			}
			
			color.a											= Mathf.Clamp01(fTime / fTimer);
			m_nextButton.SetColor(color);
			if(nextSprite != null)
			{
				nextSprite.SetColor(color);
			}
			
			fTime											+= Time.deltaTime;
				
			yield return null;
		}
	}
}
