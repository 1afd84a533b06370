// Stand-in for the EZ GUI asset's controls (AutoSpriteControlBase, UIButton, UIActionBtn, UIScrollKnob, UISlider, UITextField) (the real asset is not available here).
// Pointer events reach a control through OnInput(ref POINTER_INFO), sent by UIManager's Click/Press/Release/Type/Slide.
using UnityEngine;

public class AutoSpriteControlBase : AutoSpriteBase, IUIObject
{
	public SpriteText spriteText;
	public string text = "";
	protected bool m_controlIsEnabled = true;
	protected EZValueChangedDelegate changeDelegate;
	protected EZInputDelegate inputDelegate;
	object m_data;

	public object data { get { return m_data; } set { m_data = value; } }

	public virtual bool controlIsEnabled { get { return m_controlIsEnabled; } set { m_controlIsEnabled = value; } }

	public virtual string Text
	{
		get { return spriteText != null ? spriteText.Text : text; }
		set
		{
			text = value ?? "";
			if (spriteText != null)
				spriteText.Text = text;
		}
	}

	public virtual void OnInput(ref POINTER_INFO ptr)
	{
		if (inputDelegate != null)
			inputDelegate(ref ptr);
	}

	public void SetValueChangedDelegate(EZValueChangedDelegate del) { changeDelegate = del; }
	public void AddValueChangedDelegate(EZValueChangedDelegate del) { changeDelegate += del; }

	protected void FireValueChanged()
	{
		if (changeDelegate != null)
			changeDelegate(this);
	}
}

public class UIButton : AutoSpriteControlBase
{
	public enum CONTROL_STATE { NORMAL, OVER, ACTIVE, DISABLED }

	public POINTER_INFO.INPUT_EVENT whenToInvoke = POINTER_INFO.INPUT_EVENT.TAP;
	protected CONTROL_STATE m_ctrlState;

	public CONTROL_STATE controlState { get { return m_ctrlState; } }

	public override bool controlIsEnabled
	{
		get { return m_controlIsEnabled; }
		set { SetControlState(value ? CONTROL_STATE.NORMAL : CONTROL_STATE.DISABLED); }
	}

	// Each state shows the animation of the same index, when the control has one.
	public virtual void SetControlState(CONTROL_STATE s)
	{
		m_ctrlState = s;
		m_controlIsEnabled = s != CONTROL_STATE.DISABLED;
		PlayAnim((int)s);
	}

	public override void OnInput(ref POINTER_INFO ptr)
	{
		if (!m_controlIsEnabled || IsHidden())
		{
			base.OnInput(ref ptr);
			return;
		}
		switch (ptr.evt)
		{
			case POINTER_INFO.INPUT_EVENT.PRESS:
			case POINTER_INFO.INPUT_EVENT.DRAG:
				SetControlState(CONTROL_STATE.ACTIVE);
				break;
			case POINTER_INFO.INPUT_EVENT.TAP:
			case POINTER_INFO.INPUT_EVENT.RELEASE:
			case POINTER_INFO.INPUT_EVENT.RELEASE_OFF:
			case POINTER_INFO.INPUT_EVENT.MOVE_OFF:
				SetControlState(CONTROL_STATE.NORMAL); // a touch screen has no hover (OVER) state
				break;
		}
		base.OnInput(ref ptr);
		if (ptr.evt == whenToInvoke)
			FireValueChanged();
	}
}

public class UIActionBtn : UIButton
{
}

// The draggable knob of a slider; it is ACTIVE while the player holds or drags it.
public class UIScrollKnob : UIButton
{
	public UISlider slider;
}

public class UISlider : AutoSpriteControlBase
{
	protected float m_value;
	protected UIScrollKnob knob;

	protected override void Awake()
	{
		base.Awake();
		if (knob != null)
			return;
		GameObject go = new GameObject("Knob");
		go.transform.parent = transform;
		go.transform.localPosition = Vector3.zero;
		knob = go.AddComponent<UIScrollKnob>();
		knob.slider = this;
	}

	// Setting a new value (0..1) fires the value-changed delegate.
	public float Value
	{
		get { return m_value; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (v == m_value)
				return;
			m_value = v;
			FireValueChanged();
		}
	}

	public UIScrollKnob GetKnob() { return knob; }

	public override bool controlIsEnabled
	{
		get { return m_controlIsEnabled; }
		set
		{
			m_controlIsEnabled = value;
			if (knob != null)
				knob.controlIsEnabled = value;
		}
	}
}

public class UITextField : AutoSpriteControlBase, IKeyFocusable
{
	public int maxLength;
	public bool commitOnLostFocus;
	protected EZKeyboardCommitDelegate commitDelegate;

	public override string Text
	{
		get { return base.Text; }
		set { base.Text = (maxLength > 0 && value != null && value.Length > maxLength) ? value.Substring(0, maxLength) : value; }
	}

	// A tap gives the field the keyboard focus.
	public override void OnInput(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP && m_controlIsEnabled)
			UIManager.instance.FocusObject = this;
		base.OnInput(ref ptr);
	}

	public void AddCommitDelegate(EZKeyboardCommitDelegate del) { commitDelegate += del; }

	public void Commit()
	{
		if (commitDelegate != null)
			commitDelegate(this);
	}

	public void LostFocus()
	{
		if (commitOnLostFocus)
			Commit();
	}

	// Text typed by the player: it replaces the content (cut at maxLength) and fires the value-changed delegate.
	public void SetInputText(string s)
	{
		Text = s;
		FireValueChanged();
	}
}
