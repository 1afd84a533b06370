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
}

public interface IEZDragDrop
{
	GameObject gameObject { get; }
}

public interface IUIObject : IEZDragDrop
{
}

public interface IKeyFocusable
{
	void LostFocus();
}

public struct EZDragDropParams
{
}
