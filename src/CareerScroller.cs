/*
 * Keeps a window of cup buttons over the career cups, tracking which cup index sits in the top
 * button and setting the two arrows to match. Init counts the cups from AssetHolder, tags each cup
 * button with its index and binds the click handler. After that, every change of the top index
 * goes through UpdateRenderers, which refreshes the buttons and then the arrows.
 */
using UnityEngine;

public class CareerScroller : MonoBehaviour
{

    public UIButton[] ArrowButtonArray;
    public UIButton[] CupButtonArray;
    public PackedSprite[] LockArray;
    public PackedSprite[] DollarArray;
    public SpriteText[] m_StarTextArray;

    public BuyPopup m_BuyPopup;

    // Top button which represents the cup
    private int m_nTopButtonCupIdx = 0;

    /// <summary>
    /// Total cup count from AssetHolder, set in Init; the down-arrow check compares against it.
    /// </summary>
    private int m_nCupCount;
	
    public System.Collections.IEnumerator ButtonScaling(UIButton btn)
    {
        yield return null;
    }

    public void Init(int nTopButtonCupIdx, TopBar topBar)
        {
            m_nCupCount = AssetHolder.get().GetCupCount();

            int nButtons = CupButtonArray.Length;
            for (int iButton = 0; iButton < nButtons; ++iButton)
            {
                UIButton btn = CupButtonArray[iButton];

                // Each button carries its own index in its data field for the click handler.
                btn.data = iButton;
                btn.SetValueChangedDelegate(CupButtonClicked);

                StartCoroutine(ButtonScaling(btn));
            }

            m_nTopButtonCupIdx = nTopButtonCupIdx;
            UpdateRenderers();
        }

        /// <summary>
        /// Scrolls so the focused cup is fourth from the top; focus 5 gives top index 2, and any
        /// focus below 3 gives 0.
        /// </summary>
        public void SetCupFocus(int nFocus)
        {
            if (nFocus < 3)
            {
                m_nTopButtonCupIdx = 0;
            }
            else
            {
                m_nTopButtonCupIdx = nFocus - 3;
            }
            UpdateRenderers();
        }

        public void ScrollUp()
        {
            // Incompatible with disabled arrow background when at top.
            if (m_nTopButtonCupIdx <= 0)
            {
                return;
            }

            m_nTopButtonCupIdx -= 1;
            UpdateRenderers();

        }

        public void ScrollDown()
        {
            m_nTopButtonCupIdx += 1;
            UpdateRenderers();
        }

        public void UpdateRenderers()
        {
            UpdateCupButtons();
            EnsureArrowCoherency();
        }

        private void UpdateCupButtons()
        {
        }

        public void EnsureArrowCoherency()
        {
            // Move tMax==0 up button to top state, bottom state
            if (m_nTopButtonCupIdx == 0)
            {
                // Index 0 of ArrowButtonArray is the up arrow and index 1 the down arrow.
                ArrowButtonArray[0].SetControlState(UIButton.CONTROL_STATE.DISABLED);
            }
            else
            {
                ArrowButtonArray[0].SetControlState(UIButton.CONTROL_STATE.NORMAL);
            }

            // Move tMax==tLast down button to the down state, upper state
            if (m_nTopButtonCupIdx == m_nCupCount - CupButtonArray.Length)
            {
                // The down arrow is disabled only when the top index equals the cup count minus
                // the number of cup buttons; for example, 10 cups and 4 buttons disable it at
                // index 6.
                ArrowButtonArray[1].SetControlState(UIButton.CONTROL_STATE.DISABLED);
            }
            else
            {
                ArrowButtonArray[1].SetControlState(UIButton.CONTROL_STATE.NORMAL);
            }
        }

    public void CupButtonClicked(IUIObject obj)
    {
    }
}
