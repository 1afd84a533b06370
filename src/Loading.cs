/*
 * Runs the loading screen: StartLoading fills in a random tip, a status line and, for a selected
 * single-player conflict, score panels, then shows the screen and starts a fade-in and the gauge
 * coroutine. The gauge creeps toward full until StopLoading is called, then fills, releases loaded
 * resources, optionally waits for a key press, and fades the screen out before deactivating it.
 * The three flags are shared between those coroutines and outside callers, so the order in which
 * they are set matters.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;

public class Loading : MonoBehaviour
{
    public UISlider m_slider;
    public SpriteText m_loadingText;
    public SpriteText m_conflictText;
    public SpriteText m_highScoreText;
    public SpriteText m_startScoreText;
    public SpriteText m_percentText;
    public SpriteText m_clickText;
    public SpriteText m_tipText;
    public Sprite m_faderSprite;
    /// <summary>
    /// Read only when the gauge reaches its click step, so clearing it through DontWaitForUserClick
    /// before then skips the wait.
    /// </summary>
    public bool m_bWaitForUserClick = false;

    /// <summary>
    /// Holds the first gauge loop open; StopLoading clears it to let the gauge finish.
    /// </summary>
    private bool m_bUpdateLoadingGauge = false;
    private bool m_bHasUserClicked = false;

    public static uint TIPS_COUNT = 21; 
    private lwRndArray m_rndTips;

    /// <summary>
    /// Hides the screen until StartLoading runs, and ties slider changes to the percentage text so
    /// the text follows the gauge without separate updates.
    /// </summary>
    void Awake()
    {
        gameObject.SetActive(false);
        
        if (m_slider != null)
        {
            m_slider.SetValueChangedDelegate(OnSliderChangeValue);
        }

        m_rndTips = new lwRndArray( TIPS_COUNT, true );
    }
	
    public void StartLoading()
    {
        StartLoading(false);
    }
	
    /// <summary>
    /// Does nothing without a slider, since the gauge coroutine needs one. Stopping every running
    /// coroutine first cancels a gauge or fade left from an earlier call, so a second call restarts
    /// the screen from an empty gauge.
    /// </summary>
    public void StartLoading(bool bWaitForUserClick)
    {
        if ( m_slider != null )
        {
            StopAllCoroutines();

            GameContext globalGameContext = GameSingleton.Instance.context;
            lwLangManager langManager = lwLangManager.GetInstance();
		
            m_bWaitForUserClick = bWaitForUserClick;
            m_bHasUserClicked = false;

            if( m_clickText!=null )
                m_clickText.renderer.enabled = false;

            if( m_tipText!=null )
            {
                uint nTipVal = m_rndTips.ChooseValue();
				// Tip IDs count from one with two digits: a chosen value of 4 gives str_tip_05.
				string sId = "str_tip_" + ( ( nTipVal + 1 ).ToString("00") );
                string sTipStr = langManager.GetString (sId);
                // On mobile builds, key wording in English and French tip text is swapped for
                // button wording; text in other languages passes through unchanged.
                if (GameContext.MOBILE_VERSION)
                {
                    sTipStr = sTipStr.Replace ("key", "button");
                    sTipStr = sTipStr.Replace ("la touche", "le bouton");
                }
                m_tipText.Text = sTipStr;
            }

            if (m_loadingText != null)
            {
                // The disconnection flag is consumed here, so the disconnect message appears on
                // one loading screen only.
                if (globalGameContext.m_bIsInDeconnection)
                {
                    m_loadingText.Text = langManager.GetString("str_net_disconnect");
                    globalGameContext.m_bIsInDeconnection = false;
                }
                else
                {
                    m_loadingText.Text = langManager.GetString("str_hud_load");
                }
            }
            
            // Activated before the coroutines start, since Unity does not run coroutines on an
            // inactive object.
            gameObject.SetActive(true);

            // Score panels appear only when a conflict is selected (not -1), the race is not
            // multiplayer and a click will be awaited; any other case hides their parent objects.
            if (globalGameContext.selectedConflict != -1 && globalGameContext.raceMode != RaceMode.Multi && bWaitForUserClick)
            {
                foreach (SpriteText st in new SpriteText[] { m_conflictText, m_highScoreText, m_startScoreText })
                    if (st != null) st.transform.parent.gameObject.SetActive(true); // hidden by an earlier pass
                if (m_conflictText != null)
                    m_conflictText.Text = GameContext.GetConflictName(globalGameContext.selectedConflict);
                if (m_highScoreText != null)
                    m_highScoreText.Text = GameContext.ValToScore( globalGameContext.GetHighScoreConflict((int)globalGameContext.m_difficulty, globalGameContext.selectedConflict));
                if (m_startScoreText != null)
                    m_startScoreText.Text = GameContext.ValToScore(globalGameContext.GetScoreToObtainStar(globalGameContext.selectedConflict, (int)globalGameContext.m_difficulty));
            }
            else
            {
                if (m_conflictText != null)
                    m_conflictText.transform.parent.gameObject.SetActive(false);
                if (m_highScoreText != null)
                    m_highScoreText.transform.parent.gameObject.SetActive(false);
                if (m_startScoreText != null)
                    m_startScoreText.transform.parent.gameObject.SetActive(false);
            }

            // A delay of zero skips the fade loop, so the screen becomes fully opaque at once.
            StartCoroutine(FadeIn(0.0f));

            StartCoroutine(UpdateLoadingGauge(m_slider));
        }
    }

    public void DontWaitForUserClick()
    {
        m_bWaitForUserClick = false;
    }

    public void StopLoading()
    {
        if (GameContext.DEBUG_ANDROID_FREEMIUM)
        {
            Debug.Log("StopLoading called");
        }

        m_bUpdateLoadingGauge = false;
    }

    public bool HasUserClicked()
    {
        return m_bHasUserClicked;
    }

    /// <summary>
    /// While the flag stays set, each second covers half the remaining distance to full: 0 to 0.5
    /// in the first second, then to 0.75, 0.875 and so on, so the bar never reaches 1 by itself.
    /// After StopLoading, the rest fills over half a second, starting from wherever the bar
    /// stopped.
    /// </summary>
    IEnumerator UpdateLoadingGauge(UISlider slider)
    {
        slider.Value = 0.0f;
        m_bUpdateLoadingGauge = true;
        float fTime = 0.0f;
        float fNextTime = 1.0f;
        float fValueMin = 0.0f;
        float fValueMax = 0.50f;
        while (m_bUpdateLoadingGauge)
        {
            // At each one-second boundary the old top becomes the new bottom and the new top lies
            // halfway between it and 1; subtracting instead of resetting keeps any overshoot of
            // fTime.
            if (fTime > fNextTime)
            {
                fTime -= fNextTime;
                fValueMin = fValueMax;
                fValueMax = (1.0f + fValueMax) * 0.5f;
            }

            slider.Value = Mathf.Lerp(fValueMin, fValueMax, fTime / fNextTime);
            fTime += Time.deltaTime;

            yield return null;
        }

        if (GameContext.DEBUG_ANDROID_FREEMIUM)
        {
            Debug.Log("UpdateLoadingGauge - Exit from While - timeScale " + Time.timeScale);
        }

        fTime = 0.0f;
        fValueMin = slider.Value;
        fNextTime = 0.5f;
        while (fTime < fNextTime)
        {
            slider.Value = Mathf.Lerp(fValueMin, 1.0f, fTime / fNextTime);
            fTime += Time.deltaTime;

            if (GameContext.DEBUG_ANDROID_FREEMIUM)
            {
                Debug.Log("UpdateLoadingGauge - Update fTime " + fTime);
            }

            yield return null;
        }

        slider.Value = 1.0f;

        if (GameContext.DEBUG_ANDROID_FREEMIUM)
        {
            Debug.Log("UpdateLoadingGauge - End loading");
        }

        // Resources are released only after the bar shows full, and before any click wait.
        yield return StartCoroutine(GameSingleton.Instance.ReleaseLoadedResourcesAsync());

        if (GameContext.DEBUG_ANDROID_FREEMIUM)
        {
            Debug.Log("UpdateLoadingGauge - After ReleaseLoadedResourcesAsync");
        }

        if (m_bWaitForUserClick)
        {
            // Input is locked around the interstitial, and the click wait begins only after it
            // returns.
            if (GameContext.USE_CHARTBOOST_BEFORE_RUN && GameContext.IsFreemiumActivated())
            {
                UIManager.instance.LockInput();

                yield return StartCoroutine(Freemium.GetInstance().ShowChartBoostInterstitial("EndLoading"));

                UIManager.instance.UnlockInput();
            }

            StartCoroutine(ShowUserMustClickText());
            
            while (!Input.anyKeyDown)
            {
                yield return null;
            }
		
		
		    GameSingleton.Instance.context.PlayOneShotSFX(SFX.Validate);
		
		    m_bHasUserClicked = true;
        }
        
        if(GameContext.MOBILE_VERSION)
        {
            if (GameContext.DEBUG_ANDROID_FREEMIUM)
            {
                Debug.Log("UpdateLoadingGauge - PatchForAllButtonsInputMethod");
            }

            GameContext globalGameContext = GameSingleton.Instance.context;
            globalGameContext.PatchForAllButtonsInputMethod(POINTER_INFO.INPUT_EVENT.PRESS);
        }

        if (GameContext.DEBUG_ANDROID_FREEMIUM)
        {
            Debug.Log("UpdateLoadingGauge - FadeOut");
        }

        // Not yielded: the gauge coroutine ends here while the fade-out runs on and deactivates
        // the object when done.
        StartCoroutine(FadeOut(1.0f));
    }

    /// <summary>
    /// Blinks the prompt with alpha 1 - cos(5t): 0 at the start, 2 at about 0.63 s, back to 0 at
    /// about 1.26 s. It stops changing once m_bHasUserClicked is set but leaves the renderer on;
    /// StartLoading hides it again.
    /// </summary>
    IEnumerator ShowUserMustClickText()
    {
        if (m_clickText != null)
        {
            m_clickText.renderer.enabled = true;

            string sTextId = "str_mnu_skip";

            if (GameContext.MOBILE_VERSION)
            {
                sTextId += "_ios";
            }

            m_clickText.Text = lwLangManager.GetInstance().GetString(sTextId);

            float fTime = 0.0f;

            Color color = Color.white;

            while (!m_bHasUserClicked)
            {
                color.a = 1.0f - Mathf.Cos(fTime * 5.0f);
                
                m_clickText.SetColor(color);

                fTime += Time.deltaTime;

                yield return null;
            }
        }
    }

    /// <summary>
    /// Sets every child sprite, every child text, the slider and the fader transparent, then raises
    /// them together to opaque over fDelay seconds; the final set to 1 covers the last step the
    /// loop skips.
    /// </summary>
    IEnumerator FadeIn(float fDelay)
    {
        PackedSprite[] spriteArray = transform.GetComponentsInChildren<PackedSprite>();
        SpriteText[] textArray = transform.GetComponentsInChildren<SpriteText>();

        ChangeAlpha(spriteArray, textArray, m_slider, 0.0f);
        ChangeAlpha(m_faderSprite, 0.0f);

        float fTime = 0.0f;
        while (fTime < fDelay)
        {
            float fAlpha = fTime / fDelay;
            ChangeAlpha(spriteArray, textArray, m_slider, fAlpha);
            ChangeAlpha(m_faderSprite, fAlpha);

            fTime += Time.deltaTime;
            yield return null;
        }

        ChangeAlpha(spriteArray, textArray, m_slider, 1.0f);
        ChangeAlpha(m_faderSprite, 1.0f);
    }

    /// <summary>
    /// Runs two phases of fDelay each: the UI elements fade while the fader stays opaque, then the
    /// fader fades alone. Before deactivating, everything is set back to opaque, so the object
    /// keeps full alpha while hidden.
    /// </summary>
    IEnumerator FadeOut(float fDelay)
    {
        PackedSprite[] spriteArray = transform.GetComponentsInChildren<PackedSprite>();
        SpriteText[] textArray = transform.GetComponentsInChildren<SpriteText>();

        ChangeAlpha(spriteArray, textArray, m_slider, 1.0f);
        ChangeAlpha(m_faderSprite, 1.0f);
        
        float fTime = 0.0f;
        while (fTime < fDelay)
        {
            float fAlpha = 1.0f - fTime / fDelay;
            ChangeAlpha(spriteArray, textArray, m_slider, fAlpha);

            fTime += Time.deltaTime;
            yield return null;
        }

        ChangeAlpha(spriteArray, textArray, m_slider, 0.0f);
        
        fTime = 0.0f;
        while (fTime < fDelay)
        {
            float fAlpha = 1.0f - fTime / fDelay;
            ChangeAlpha(m_faderSprite, fAlpha);

            fTime += Time.deltaTime;
            yield return null;
        }

        ChangeAlpha(m_faderSprite, 0.0f);

        ChangeAlpha(spriteArray, textArray, m_slider, 1.0f);
        ChangeAlpha(m_faderSprite, 1.0f);

        gameObject.SetActive(false);
    }

    /// <summary>
    /// Children named Fader are skipped, so the separate fader sprite keeps its own alpha while the
    /// rest of the screen fades.
    /// </summary>
    void ChangeAlpha(PackedSprite[] spriteArray, SpriteText[] textArray, UISlider slider, float fAlpha)
    {
        foreach (PackedSprite ps in spriteArray)
        {
            if (ps.name != "Fader")
            {
                ChangeAlpha(ps, fAlpha);
            }
        }
        foreach (SpriteText st in textArray)
        {
            ChangeAlpha(st, fAlpha);
        }

        ChangeAlpha(m_slider, fAlpha);

    }

    void ChangeAlpha(SpriteText st, float fAlpha)
    {
        if (st != null)
        {
            Color color = st.Color;
            color.a = fAlpha;
            st.SetColor(color);
        }
    }

    void ChangeAlpha(Sprite s, float fAlpha)
    {
        if (s != null)
        {
            Color color = s.Color;
            color.a = fAlpha;
            s.SetColor(color);
        }
    }

    void ChangeAlpha(PackedSprite ps, float fAlpha)
    {
        if (ps != null)
        {
            Color color = ps.Color;
            color.a = fAlpha;
            ps.SetColor(color);
        }
    }

    void ChangeAlpha(UISlider slider, float fAlpha)
    {
        if (slider != null)
        {
            Color color = slider.Color;
            color.a = fAlpha;
            slider.SetColor(color);
        }
    }

    /// <summary>
    /// Rounds the 0 to 1 slider value to a whole percent, e.g. 0.75 gives 75%.
    /// </summary>
    void OnSliderChangeValue( IUIObject obj )
    {
        float fPercent = m_slider.Value;
        m_percentText.Text = Mathf.RoundToInt(fPercent * 100.0f).ToString() + "%";
    }
}
