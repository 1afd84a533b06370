// Stand-in for the EZ GUI asset's UIManager (the real asset is not available here).
// Besides EZ GUI's input lock and keyboard focus, it holds the player's entry points: Click, Press, Release, Type and Slide
// act on a control by its GameObject as a touch would, sending POINTER_INFO events through the control's OnInput.
using System.Collections.Generic;
using UnityEngine;

public class UIManager : MonoBehaviour
{
	public static bool UseAlignTexel = true;
	static UIManager s_instance;
	int m_inputLockCount;
	IKeyFocusable m_focus;
	readonly List<UIScrollKnob> m_slidKnobs = new List<UIScrollKnob>();

	// The scene's UIManager; one is made when the scene has none.
	public static UIManager instance
	{
		get
		{
			if (s_instance == null)
				s_instance = (UIManager)FindObjectOfType(typeof(UIManager));
			if (s_instance == null)
				s_instance = new GameObject("UIManager").AddComponent<UIManager>();
			return s_instance;
		}
	}

	void Awake()
	{
		if (s_instance == null)
			s_instance = this;
	}

	public void LockInput() { ++m_inputLockCount; }

	public void UnlockInput() { m_inputLockCount = Mathf.Max(0, m_inputLockCount - 1); }

	public bool IsInputLocked() { return m_inputLockCount > 0; }

	public IKeyFocusable FocusObject
	{
		get { return m_focus; }
		set
		{
			if (m_focus != null && m_focus != value)
				m_focus.LostFocus();
			m_focus = value;
		}
	}

	// Shown: active in the hierarchy, not on the "Ignore Raycast" layer (culled by the GUI camera, skipped by the
	// UI raycast), with its renderer (if any) enabled, and on screen: its bounds reach into the view of a camera that
	// draws its layer (a touch ray from the camera meets only what lies in that view; depth is not checked).
	public static bool IsVisible(Component c)
	{
		if (c == null || !c.gameObject.activeInHierarchy || c.gameObject.layer == LayerMask.NameToLayer("Ignore Raycast"))
			return false;
		Renderer r = c.GetComponent<Renderer>();
		if (r != null && !r.enabled)
			return false;
		SpriteText t = c as SpriteText;
		Bounds b = (t != null) ? TextBounds(t) : (r != null) ? r.bounds : new Bounds(c.transform.position, Vector3.zero);
		foreach (Camera cam in FindObjectsOfType(typeof(Camera)))
		{
			if (!cam.enabled || !cam.gameObject.activeInHierarchy || (cam.cullingMask & (1 << c.gameObject.layer)) == 0)
				continue;
			Vector3 lo = cam.WorldToViewportPoint(b.min), hi = cam.WorldToViewportPoint(b.max);
			if (Mathf.Max(lo.x, hi.x) >= 0f && Mathf.Min(lo.x, hi.x) <= 1f && Mathf.Max(lo.y, hi.y) >= 0f && Mathf.Min(lo.y, hi.y) <= 1f)
				return true;
		}
		return false;
	}

	// A text's box as laid out (its mesh is not built): the widest line by the lines' height, placed by its anchor.
	static Bounds TextBounds(SpriteText t)
	{
		string s = t.DisplayString;
		float w = t.GetWidth(s), h = t.GetDisplayLineCount() * t.LineSpan;
		int a = (int)t.anchor;
		Vector3 lo = new Vector3(-w * (a % 3) * 0.5f, -h * (2 - a / 3) * 0.5f, 0f);
		Bounds b = new Bounds(t.transform.TransformPoint(lo), Vector3.zero);
		b.Encapsulate(t.transform.TransformPoint(lo + new Vector3(w, h, 0f)));
		return b;
	}

	// The control a touch on this GameObject reaches, or null when input is locked or the control can't be hit
	// (inactive, hidden or off screen, collider disabled) or is disabled.
	public AutoSpriteControlBase Target(GameObject go)
	{
		AutoSpriteControlBase c = go == null ? null : go.GetComponent<AutoSpriteControlBase>();
		if (c == null || IsInputLocked() || c.IsHidden() || !c.controlIsEnabled)
			return null;
		Collider col = go.GetComponent<Collider>();
		return (col == null || col.enabled) ? c : null;
	}

	static void Send(AutoSpriteControlBase c, POINTER_INFO.INPUT_EVENT evt)
	{
		POINTER_INFO ptr = default(POINTER_INFO);
		ptr.evt = evt;
		ptr.isTap = evt == POINTER_INFO.INPUT_EVENT.TAP;
		ptr.targetObj = c;
		ptr.devicePos = c.transform.position;
		c.OnInput(ref ptr);
	}

	// A tap: PRESS then TAP. False when the control can't be reached.
	public bool Click(GameObject go)
	{
		AutoSpriteControlBase c = Target(go);
		if (c == null)
			return false;
		Send(c, POINTER_INFO.INPUT_EVENT.PRESS);
		Send(c, POINTER_INFO.INPUT_EVENT.TAP);
		return true;
	}

	// Touch down and hold: the control stays ACTIVE until Release.
	public bool Press(GameObject go)
	{
		AutoSpriteControlBase c = Target(go);
		if (c == null)
			return false;
		Send(c, POINTER_INFO.INPUT_EVENT.PRESS);
		return true;
	}

	public bool Release(GameObject go)
	{
		AutoSpriteControlBase c = Target(go);
		if (c == null)
			return false;
		Send(c, POINTER_INFO.INPUT_EVENT.RELEASE);
		return true;
	}

	// Focus a text field, set its text (cut at maxLength) and commit it, as the keyboard's return key does.
	public bool Type(GameObject go, string s)
	{
		UITextField field = Target(go) as UITextField;
		if (field == null)
			return false;
		Send(field, POINTER_INFO.INPUT_EVENT.PRESS);
		Send(field, POINTER_INFO.INPUT_EVENT.TAP);
		FocusObject = field;
		field.SetInputText(s);
		field.Commit();
		return true;
	}

	// Drag a slider's knob (the slider or its knob by GameObject) to a value in 0..1: the knob is ACTIVE until this frame's
	// LateUpdate, so scripts polling its state in Update see the drag, then it is released.
	public bool Slide(GameObject go, float value)
	{
		UIScrollKnob knob = go == null ? null : go.GetComponent<UIScrollKnob>();
		UISlider slider = knob != null ? knob.slider : (go == null ? null : go.GetComponent<UISlider>());
		if (slider == null || Target(slider.gameObject) == null)
			return false;
		knob = slider.GetKnob();
		if (knob != null)
		{
			Send(knob, POINTER_INFO.INPUT_EVENT.PRESS);
			m_slidKnobs.Add(knob);
		}
		slider.Value = value;
		return true;
	}

	void LateUpdate()
	{
		foreach (UIScrollKnob knob in m_slidKnobs)
			if (knob != null)
				Send(knob, POINTER_INFO.INPUT_EVENT.RELEASE);
		m_slidKnobs.Clear();
	}
}
