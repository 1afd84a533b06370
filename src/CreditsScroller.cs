using UnityEngine;
using System.Collections;
using System.Text;

public class CreditsScroller : MonoBehaviour
{
    public float pixelPerSecond = 60;

    public SpriteText creditsText;
    public SpriteText copyrightsText;

    public UIButton m_backButton;

    public Color m_titleColor = Color.yellow;
    public Color m_functionColor = Color.red;
    public Color m_nameColor = Color.white;

    public float m_fAutoLaunchDelay;

    public delegate void CreditsFinishedDelegate();
    public event CreditsFinishedDelegate CreditsFinishedEvent;

    /// <summary>
    /// Start point of the scroll; Start replaces it with minus the Camera2D height.
    /// </summary>
    private float m_minY = -420f;
    /// <summary>
    /// End point computed in ParseFile: the total text height minus m_minY.
    /// </summary>
    private float m_maxY;

    private bool m_bIsScrolling;

    private float m_y;

    // Always start scrolling when input is released so last input gets ignored
    private bool m_bHasReleasedKey;


    void Start()
    {
		// Must come before ParseFile, because m_maxY is computed there from m_minY.
		m_minY = -Camera2D.s_Height;
        ParseFile("Texts/Credits_UK");
        ResetY();

        // Both texts stay hidden until scrolling starts.
        creditsText.renderer.enabled = false;
        copyrightsText.renderer.enabled = false;

        if (m_backButton != null)
        {
            m_backButton.SetValueChangedDelegate(OnBackButton);

            lwUtils.SetRendererRecursively(m_backButton.transform, false);
            lwUtils.SetColliderRecursively(m_backButton.transform, false);
            lwUtils.SetLayerRecursively(m_backButton.transform, LayerMask.NameToLayer("Ignore Raycast"));
        }

        // With no positive delay, scrolling waits for an outside call to StartScrolling.
        if (m_fAutoLaunchDelay > 0.0f)
        {
            StartCoroutine(LaunchScrolling(m_fAutoLaunchDelay));
        }
    }

    void OnDestroy()
    {
        creditsText = null;
        copyrightsText = null;
    }

    void Update()
    {
        if (m_bIsScrolling)
        {
            float d = Time.deltaTime;

            bool bKeyPressed = Input.anyKey;
            // A key held when scrolling starts does not fast-forward until all keys have been
            // released once.
            if (!m_bHasReleasedKey && !bKeyPressed)
            {
                m_bHasReleasedKey = true;
            }

            bool bFastForward = bKeyPressed && m_bHasReleasedKey;
            // Fast-forward is suppressed while the back button is being pressed.
            if (m_backButton != null && m_backButton.controlState == UIButton.CONTROL_STATE.ACTIVE)
            {
                bFastForward = false;
            }

            if (bFastForward)
            {
                d *= 6.0f;
            }

            // At the default 60 per second and 1/60 s frames, the text moves 1 unit per frame, or
            // 6 while fast-forwarding.
            float fDelta = d * pixelPerSecond;

            float y = m_y + fDelta;

            if (y != m_y)
            {
                m_y = y;
                Vector3 npos = creditsText.gameObject.transform.localPosition;
                npos.y = m_y;
                creditsText.gameObject.transform.localPosition = npos;

                // Stopping and resetting happen before the event is raised, so handlers find the
                // texts hidden and the credits back at m_minY.
                if (m_y >= m_maxY)
                {
                    StopScrolling();

                    if (CreditsFinishedEvent != null)
                    {
                        CreditsFinishedEvent();
                    }
                }
            }
        }
    }

    void OnBackButton(IUIObject obj)
    {
        StopScrolling();

        if (CreditsFinishedEvent != null)
        {
            CreditsFinishedEvent();
        }
    }

    IEnumerator LaunchScrolling(float fDelay)
    {
        yield return new WaitForSeconds(fDelay);
        StartScrolling();
    }

    /// <summary>
    /// Shows the texts and the back button, restarts from m_minY, and requires a key release again
    /// before fast-forward works.
    /// </summary>
    public void StartScrolling()
    {
        creditsText.renderer.enabled = true;
        copyrightsText.renderer.enabled = true;

        if (m_backButton != null)
        {
            lwUtils.SetRendererRecursively(m_backButton.transform, true);
            lwUtils.SetColliderRecursively(m_backButton.transform, true);
            lwUtils.SetLayerRecursively(m_backButton.transform, LayerMask.NameToLayer("GUI"));
        }

        m_bIsScrolling = true;
        ResetY();
        m_bHasReleasedKey = false;
    }

    public void StopScrolling()
    {
        creditsText.renderer.enabled = false;
        copyrightsText.renderer.enabled = false;

        if (m_backButton != null)
        {
            lwUtils.SetRendererRecursively(m_backButton.transform, false);
            lwUtils.SetColliderRecursively(m_backButton.transform, false);
            lwUtils.SetLayerRecursively(m_backButton.transform, LayerMask.NameToLayer("Ignore Raycast"));
        }

        m_bIsScrolling = false;
        ResetY();
        m_bHasReleasedKey = false;
    }

    void ParseFile(string sResourcePath)
    {
        string sFile = string.Empty;

        // Reading from file is not possible on AS3, so we use a asset in Resources/
        TextAsset ta = (TextAsset)Resources.Load(sResourcePath);
        if (ta != null)
        {
            sFile = ta.ToString();
            ta = null;
        }
        
        if (string.IsNullOrEmpty(sFile))
        {
            Debug.LogError(sResourcePath + " is not a valid resource path!");
            return;
        }

        // BOM on UTF-8 may screw this up
        if (sFile[0] == '\uFEFF')
        {
            // Drops a leading byte order mark so the first line's marker character is read
            // correctly.
            sFile = sFile.Substring(1);
        }
        
        string [] lines = sFile.Split('\n');

        // ~Worst case estimate of lines starting with '=' , no point in reserving the theoretical worst case so we use one char per line as an approx.
        string[] copyrightLines = sFile.Split('=');
        StringBuilder sb = new StringBuilder(sFile.Length - copyrightLines.Length);
        StringBuilder sbFinished = new StringBuilder(copyrightLines.Length);

        for (int i=0; i<lines.Length; i++)
        {
            if (lines[i].Length == 0)
            {
                sb.Append('\n');
            }
            else if (lines[i][0] == '#')
            {
                sb.Append(m_titleColor).Append(lines[i].Substring(1)).Append(m_nameColor).Append('\n');
            }
            else if (lines[i][0] == '%')
            {
                sb.Append(m_functionColor).Append(lines[i].Substring(1)).Append(m_nameColor).Append('\n');
            }
            else if (lines[i][0] == '=')
            {
                sbFinished.Append(m_nameColor).Append(lines[i].Substring(1)).Append(m_nameColor).Append('\n');
            }
            else
            {
                sb.Append(lines[i]).Append('\n');
            }
        }


        creditsText.Text = sb.ToString();
        copyrightsText.Text = sbFinished.ToString();

        {
            float fFinalYOffset = creditsText.LineSpan * creditsText.GetDisplayLineCount();
            copyrightsText.transform.localPosition = Vector3.down * fFinalYOffset;
            fFinalYOffset += copyrightsText.LineSpan * copyrightsText.GetDisplayLineCount();
            m_maxY = fFinalYOffset - m_minY;
        }
    }

    /// <summary>
    /// Moves the credits text back to the scroll start, keeping its x and z.
    /// </summary>
    void ResetY()
    {
        m_y = m_minY;

        Vector3 npos = creditsText.gameObject.transform.localPosition;
        npos.y = m_y;
        creditsText.gameObject.transform.localPosition = npos;
    }
}
