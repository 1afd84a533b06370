// Stand-in for the EZ GUI asset's input types (POINTER_INFO, IUIObject, IEZDragDrop, IKeyFocusable, EZDragDropParams) (the real asset is not available here).
// The delegates, KEYBOARD_INFO and IUIContainer that use them are declared in src/Messages.cs.
using UnityEngine;

public struct POINTER_INFO
{
	public enum INPUT_EVENT { NO_CHANGE, PRESS, RELEASE, TAP, MOVE, MOVE_OFF, RELEASE_OFF, DRAG }

	public INPUT_EVENT evt;
	public Vector3 devicePos;
	public bool isTap;
	public IUIObject targetObj;
	public RaycastHit hitInfo;
}

public interface IEZDragDrop
{
	GameObject gameObject { get; }
	Transform transform { get; }
	object data { get; set; }
}

public interface IUIObject : IEZDragDrop
{
	string name { get; set; }
	bool controlIsEnabled { get; set; }
	void OnInput(ref POINTER_INFO ptr);
	void SetValueChangedDelegate(EZValueChangedDelegate del);
	void AddValueChangedDelegate(EZValueChangedDelegate del);
	void RemoveValueChangedDelegate(EZValueChangedDelegate del);
	void AddInputDelegate(EZInputDelegate del);
	void RemoveInputDelegate(EZInputDelegate del);
}

public interface IKeyFocusable
{
	string Content { get; }
	void Commit();
	void LostFocus();
}

public struct EZDragDropParams
{
	public EZDragDropEvent evt;
	public IUIObject dragObj;
	public POINTER_INFO ptr;

	public EZDragDropParams(EZDragDropEvent e, IUIObject obj, POINTER_INFO p)
	{
		evt = e; dragObj = obj; ptr = p;
	}
}
