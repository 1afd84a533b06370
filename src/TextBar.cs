/*
 * Slides a text bar vertically between a hidden and a visible local Y with ease-in-out motion.
 * SetVisible starts a slide only when none is running and the requested state differs, so calls
 * made during a slide are dropped. ForceHidden cancels any slide and snaps to hidden. The bar
 * starts hidden and keeps a fixed local Z.
 */
using System.Collections;
using UnityEngine;

public class TextBar : MonoBehaviour
{

    private bool       m_bTransitionning = false;
    private bool       m_bIsVisible = false;
    public TextLine    m_TextLine;
    public float       m_fHiddenY = -96.0f;
    public float       m_fVisibleY = 0.06f*1000;
    public float       m_fTransitionDuration = 0.5f;
    public float       m_fLocalZ = 10;

    void Start ()
    {
        transform.localPosition = new Vector3( transform.localPosition.x, m_fHiddenY, m_fLocalZ );
    }
	
    void Update ()
    {
    }

    public void SetText( string text )
    {
        m_TextLine.SetText( text );
    }
     
    public void SetVisible(bool bVisible)
    {
        if (!m_bTransitionning && bVisible != m_bIsVisible)
        {
            StartCoroutine( YSlide(bVisible) );
        }
    }
    
    protected IEnumerator YSlide(bool bVisible)
    {  
        m_bTransitionning = true;

        float fTransitionRatio = 0.0f;
        float fStartY = (m_bIsVisible) ? m_fVisibleY : m_fHiddenY;
        float fEndY = (bVisible) ? m_fVisibleY : m_fHiddenY;

        
        while ( fTransitionRatio < 1.0f )
        {
            fTransitionRatio = Mathf.Clamp01( fTransitionRatio + Time.deltaTime/m_fTransitionDuration );
            // Cosine easing: ratio 0 gives 0, 0.5 gives 0.5 and 1 gives 1, moving slowly at both
            // ends.
            float fLerpParam = 0.5f - Mathf.Cos(fTransitionRatio*Mathf.PI)/2.0f;
            transform.localPosition = new Vector3( transform.localPosition.x, Mathf.Lerp(fStartY, fEndY, fLerpParam ), m_fLocalZ);
            yield return null;
        }

        // Snaps to the exact end value and only then updates the state, so the new visibility
        // counts once the slide finishes.
        transform.localPosition = new Vector3( transform.localPosition.x, fEndY, m_fLocalZ  );
        m_bIsVisible = bVisible;
        m_bTransitionning = false;
    }

    public bool isTransitionning(){
        return m_bTransitionning;
    }

    public void ForceHidden()
    {
        this.StopAllCoroutines();
        m_bTransitionning = false;
        m_bIsVisible = false;
        transform.localPosition = new Vector3( transform.localPosition.x, m_fHiddenY, m_fLocalZ );
    }

}
