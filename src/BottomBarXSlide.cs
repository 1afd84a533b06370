/*
 * Lays out the buttons of the bottom bar's current mode in fixed slots and positions the bar
 * horizontally: centred between two screen placements when it fits, pinned to the left bound
 * otherwise. Setup parks every button under a hidden root and parents the chosen mode's buttons to
 * slots in order. For upgrades, OpenCloseUpgrade eases a gap open after one upgrade button, or
 * moves the turbo hider for the last one. Each animation step recomputes the bar length and
 * position through ComputeSlideBounds.
 */
using UnityEngine;
using System.Collections;

public class BottomBarXSlide : MonoBehaviour
{
	public EZScreenPlacement m_LeftPlacement;
	public EZScreenPlacement m_RightPlacement;
	
	public UIButton m_BGTopBarLeft;
	public UIButton m_BGTopBarRight;
	public UIButton m_LeftButton;
	public UIButton m_RightButton;
	
	public SpriteText m_TextItemSelected;
	public SpriteText m_TextDefil;
	public SpriteText m_TextUpgradeVersionSelected;

	public PackedSprite m_psZoneText;
	public PackedSprite m_psDelimiter;
	
	public UIButton[] m_ColorButtonArray;
	public UIButton[] m_StickerButtonArray;
	public UIButton[] m_UpgradeButtonArray;
	public UIButton[] m_LangButtonArray;
	
	public Transform[] m_SlotArray;
	public Transform m_HiddenRoot;
	
	public Transform m_TurboHider;
	private Vector3 m_TurboHiderDefaultPos;
	
	/// <summary>
	/// Width of the gap opened after an upgrade button.
	/// </summary>
	private float m_fMaxOpenedLength = 345;
	
	/// <summary>
	/// Index of the upgrade whose gap is open, or -1 when none is.
	/// </summary>
	public int m_nCurrentOpenedUpgrade = -1;
	private bool m_bCurrentlyAnimating;
	public float m_fTransitionDuration = .5f;
	
	private float m_fCurrentOpenedLength;
	
	public float m_fSlideSpeed = 300.0f;
	private float m_fBarLength;
	private float m_fMinX;
	private float m_fMaxX;
	private float m_fCenterX;
	private float m_fLeftBound;
	private float m_fRightBound;
	
	private bool m_bNoSlide;
	
	private int m_nVisibleButtonCount;
	
	void Start()
	{
		// Each bound sits 50 units inside its screen placement.
		m_fLeftBound = m_LeftPlacement.transform.localPosition.x + 50;
		m_fRightBound = m_RightPlacement.transform.localPosition.x - 50;
		
		if (m_TurboHider != null)
			m_TurboHiderDefaultPos = m_TurboHider.localPosition;
	}

	/// <summary>
	/// Button i of the mode goes to slot i, so m_SlotArray needs at least as many slots as the
	/// largest button array. The gap state is reset because every button is back at its slot
	/// origin.
	/// </summary>
	public void Setup(BarMode mode)
	{
		foreach (UIButton btn in m_ColorButtonArray)
		{
			btn.transform.parent = m_HiddenRoot;
			btn.transform.localPosition = Vector3.zero;
		}
		
		foreach (UIButton btn in m_StickerButtonArray)
		{
			btn.transform.parent = m_HiddenRoot;
			btn.transform.localPosition = Vector3.zero;
		}
		
		foreach (UIButton btn in m_UpgradeButtonArray)
		{
			btn.transform.parent = m_HiddenRoot;
			btn.transform.localPosition = Vector3.zero;
		}
		
		foreach (UIButton btn in m_LangButtonArray)
		{
			btn.transform.parent = m_HiddenRoot;
			btn.transform.localPosition = Vector3.zero;
		}
		
		UIButton[] btnArray = null;

		float fSpacing = 0;
		
		switch (mode)
		{
		case BarMode.BrakeLights:
			btnArray = m_ColorButtonArray;
			foreach (UIButton btn in btnArray)
				fSpacing += btn.width;
			break;
		case BarMode.Sticker:
			btnArray = m_StickerButtonArray;
			foreach (UIButton btn in btnArray)
				fSpacing += btn.width;
			break;
		case BarMode.Upgrade:
			btnArray = m_UpgradeButtonArray;
			foreach (UIButton btn in btnArray)
				fSpacing += btn.width;
			break;
		case BarMode.Lang:
			btnArray = m_LangButtonArray;
			foreach (UIButton btn in btnArray)
				fSpacing += btn.width;
			break;
		}
		
		m_nVisibleButtonCount = btnArray.Length;
		for (int i = 0; i < m_nVisibleButtonCount; i++)
		{
			btnArray[i].transform.parent = m_SlotArray[i];
			btnArray[i].transform.localPosition = Vector3.zero;
		}

		m_nCurrentOpenedUpgrade = -1;
		m_fCurrentOpenedLength = 0;
		ComputeSlideBounds(btnArray[0].width);
	}
	
	/// <summary>
	/// Ignored while an animation runs. It toggles: with upgrade 2 open, passing 4 closes 2 and
	/// then opens 4, while passing 2 again only closes it and leaves -1.
	/// </summary>
	public void OpenCloseUpgrade(int nUpgradeIdx)
	{
		if (!m_bCurrentlyAnimating)
			StartCoroutine(AnimUpgradeRoutine(nUpgradeIdx));
	}
	
	IEnumerator AnimUpgradeRoutine(int nIdx)
	{
		m_bCurrentlyAnimating = true;
		
		if (m_nCurrentOpenedUpgrade != -1)
			yield return StartCoroutine(Anim(m_nCurrentOpenedUpgrade, false));

		if (m_nCurrentOpenedUpgrade != nIdx)
			yield return StartCoroutine(Anim(nIdx, true));
		
		// The stored index follows the resulting gap length, so a run that only closed records -1.
		if (m_fCurrentOpenedLength == 0)
			m_nCurrentOpenedUpgrade = -1;
		else
			m_nCurrentOpenedUpgrade = nIdx;
		
		yield return null;
		
		m_bCurrentlyAnimating = false;
	}
	
	/// <summary>
	/// Eases the gap between 0 and m_fMaxOpenedLength over m_fTransitionDuration, using the same
	/// cosine curve as BottomBar.YSlide.
	/// </summary>
	IEnumerator Anim(int nIdx, bool bOpen)
	{
		float fStartX = 0;
		float fEndX = 0;
		if (bOpen)
			fEndX = m_fMaxOpenedLength;
		else
			fStartX = m_fMaxOpenedLength;
			
		int nButtonCount = m_UpgradeButtonArray.Length;
			
		float fTransitionRatio = 0.0f;

		while (fTransitionRatio < 1.0f)
		{
			// ratio of transition
			fTransitionRatio = Mathf.Clamp01(fTransitionRatio + Time.deltaTime / m_fTransitionDuration);
			float fLerpParam = 0.5f - (Mathf.Cos(fTransitionRatio * Mathf.PI) * 0.5f);
			
			m_fCurrentOpenedLength = Mathf.Lerp(fStartX, fEndX, fLerpParam);
			
			if (nIdx < nButtonCount - 1)
			{
				// Buttons after nIdx are offset inside their own slots by the gap, which opens
				// space right after button nIdx.
				for (int i = nIdx + 1; i < m_nVisibleButtonCount; ++i)
				{
					m_UpgradeButtonArray[i].transform.localPosition = new Vector3(m_fCurrentOpenedLength, 0, 0);
				}
			}
			else if (m_TurboHider != null)
			{
				// The last upgrade has no buttons after it, so the turbo hider is moved instead,
				// relative to its position at Start.
				m_TurboHider.localPosition = m_TurboHiderDefaultPos + new Vector3(m_fCurrentOpenedLength, 0, 0);
			}
			
			ComputeSlideBounds(m_UpgradeButtonArray[0].width);
			
			yield return null;
		}
	}
	
	/// <summary>
	/// Bar length is the last visible slot's X plus one button width plus any open gap. E.g. with
	/// bounds -450 and 450 and a length of 700, min X is -250, which is not below max X -450, so
	/// the bar is centred at 0 - 350 = -350. With a length of 1000, min X is -550, so the bar goes
	/// to the left bound, -450.
	/// </summary>
	public void ComputeSlideBounds(float fButtonWidth)
	{
		m_fBarLength = m_SlotArray[m_nVisibleButtonCount - 1].localPosition.x + fButtonWidth + m_fCurrentOpenedLength;

		m_fMaxX = m_fLeftBound;
		m_fMinX = m_fRightBound - m_fBarLength;
		m_fCenterX = (m_fLeftBound + m_fRightBound) * 0.5f - (m_fBarLength) * 0.5f;
		m_bNoSlide = (m_fMinX >= m_fMaxX);

		if (m_bNoSlide)
			transform.localPosition = new Vector3(m_fCenterX, 0, 0);
		else
			transform.localPosition = new Vector3(m_fMaxX, 0, 0);
	}
}
