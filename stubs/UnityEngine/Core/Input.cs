// Stand-in for UnityEngine's Input, Touch and TouchScreenKeyboard (the real engine is not available here): state fed by the player through InputFeed.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Delete = 127,
		Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
		KeypadPeriod = 266, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt, Menu = 319,
		Mouse0 = 323, Mouse1, Mouse2
	}
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		internal int m_FingerId, m_TapCount;
		internal Vector2 m_Position, m_PositionDelta;
		internal TouchPhase m_Phase;
		public Vector2 position => m_Position;
		public TouchPhase phase => m_Phase;
	}

	public static class Input
	{
		internal static HashSet<KeyCode> s_keys = new(), s_prevKeys = new(), s_nextKeys = new(), s_autoKeys = new();
		internal static HashSet<string> s_buttons = new(), s_prevButtons = new(), s_nextButtons = new(), s_autoButtons = new();
		internal static readonly Dictionary<string, float> s_axes = new();
		internal static readonly List<Vector2> s_newTouches = new();
		static readonly List<Touch> s_touches = new();
		static bool s_mouse, s_prevMouse;
		static int s_nextFinger;
		internal static string s_typed = "";
		static string s_inputString = "";
		internal static Vector3 s_acceleration = new Vector3(0f, 0f, -1f);
		static Vector3 s_mousePosition;

		internal static void BeginFrame()
		{
			s_prevKeys = s_keys; s_keys = new HashSet<KeyCode>(s_nextKeys); s_nextKeys.ExceptWith(s_autoKeys); s_autoKeys.Clear();
			s_prevButtons = s_buttons; s_buttons = new HashSet<string>(s_nextButtons); s_nextButtons.ExceptWith(s_autoButtons); s_autoButtons.Clear();
			// A fed touch begins this frame and ends the next one; touch 0 also drives mouse button 0, as Unity's touch-to-mouse does.
			s_touches.RemoveAll(t => t.m_Phase == TouchPhase.Ended);
			for (int i = 0; i < s_touches.Count; i++) { Touch t = s_touches[i]; t.m_Phase = TouchPhase.Ended; t.m_PositionDelta = Vector2.zero; s_touches[i] = t; }
			foreach (Vector2 p in s_newTouches)
			{
				s_touches.Add(new Touch { m_FingerId = s_nextFinger++, m_TapCount = 1, m_Position = p, m_Phase = TouchPhase.Began });
				s_mousePosition = new Vector3(p.x, p.y, 0f);
			}
			s_newTouches.Clear();
			s_prevMouse = s_mouse;
			s_mouse = s_touches.Exists(t => t.m_Phase == TouchPhase.Began);
			s_inputString = s_typed;
			s_typed = "";
			if (s_inputString.Length > 0) TouchScreenKeyboard.Typed(s_inputString);
		}
		internal static void Reset()
		{
			foreach (var set in new[] { s_keys, s_prevKeys, s_nextKeys, s_autoKeys }) set.Clear();
			foreach (var set in new[] { s_buttons, s_prevButtons, s_nextButtons, s_autoButtons }) set.Clear();
			s_axes.Clear(); s_touches.Clear(); s_newTouches.Clear();
			s_mouse = s_prevMouse = false; s_typed = s_inputString = ""; s_acceleration = new Vector3(0f, 0f, -1f); s_mousePosition = Vector3.zero;
			TouchScreenKeyboard.s_open = null;
		}

		public static bool GetKey(KeyCode key) => key >= KeyCode.Mouse0 ? GetMouseButton(key - KeyCode.Mouse0) : s_keys.Contains(key);
		public static bool GetKeyDown(KeyCode key) => key >= KeyCode.Mouse0 ? GetMouseButtonDown(key - KeyCode.Mouse0) : s_keys.Contains(key) && !s_prevKeys.Contains(key);

		/// <summary>
		/// An unknown button name reads as not pressed in this stub, where Unity throws an
		/// ArgumentException for a button that is not set up in its input settings.
		/// </summary>
		public static bool GetButton(string name) => s_buttons.Contains(name);
		public static bool GetButtonDown(string name) => s_buttons.Contains(name) && !s_prevButtons.Contains(name);
		/// <summary>
		/// An axis that was never set gives 0 in this stub, where Unity throws an ArgumentException
		/// for an axis name that is not set up in its input settings.
		/// </summary>
		public static float GetAxis(string name) => s_axes.TryGetValue(name, out float v) ? v : 0f;

		/// <summary>
		/// Only button 0 can read as pressed in this stub, and it is driven by fed touches; Unity
		/// also reports the right and middle mouse buttons (1 and 2).
		/// </summary>
		public static bool GetMouseButton(int button) => button == 0 && s_mouse;
		public static bool GetMouseButtonDown(int button) => button == 0 && s_mouse && !s_prevMouse;
		public static Vector3 mousePosition => s_mousePosition;

		public static bool anyKey => s_keys.Count > 0 || s_buttons.Count > 0 || s_mouse;
		public static bool anyKeyDown => !s_prevKeys.IsSupersetOf(s_keys) || !s_prevButtons.IsSupersetOf(s_buttons) || (s_mouse && !s_prevMouse);

		public static int touchCount => s_touches.Count;
		public static Touch[] touches => s_touches.ToArray();
		public static Touch GetTouch(int index) => s_touches[index];
		public static Vector3 acceleration => s_acceleration;
		public static string inputString => s_inputString;
	}

	// The player's side of input: what it feeds is seen by the game from the next frame on.
	public static class InputFeed
	{
		public static void PressKey(KeyCode key) { Input.s_nextKeys.Add(key); Input.s_autoKeys.Add(key); }
		public static void HoldKey(KeyCode key) { Input.s_nextKeys.Add(key); Input.s_autoKeys.Remove(key); }
		public static void ReleaseKey(KeyCode key) { Input.s_nextKeys.Remove(key); }
		public static void PressButton(string name) { Input.s_nextButtons.Add(name); Input.s_autoButtons.Add(name); }
		public static void SetAcceleration(Vector3 value) { Input.s_acceleration = value; }
		public static void Touch(float x, float y) { Input.s_newTouches.Add(new Vector2(x, y)); }
		public static void TypeText(string text) { Input.s_typed += text; }
	}

	public enum TouchScreenKeyboardType { Default, ASCIICapable, NumbersAndPunctuation, URL, NumberPad, PhonePad, NamePhonePad, EmailAddress }
	public enum iPhoneKeyboardType { Default, ASCIICapable, NumbersAndPunctuation, URL, NumberPad, PhonePad, NamePhonePad, EmailAddress }

	// An opened keyboard takes the next text the player types and is then done.
	public class TouchScreenKeyboard
	{
		internal static TouchScreenKeyboard s_open;
		public string text { get; set; }
		public bool done { get; private set; }
		public bool active { get; set; }

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType = TouchScreenKeyboardType.Default, bool autocorrection = true,
			bool multiline = false, bool secure = false, bool alert = false, string textPlaceholder = "")
		{
			// The keyboard type, autocorrection, multiline, secure, alert and placeholder
			// arguments are all ignored in this stub; only the initial text is kept.
			return s_open = new TouchScreenKeyboard { text = text ?? "", active = true };
		}
		internal static void Typed(string s)
		{
			if (s_open == null) return;
			s_open.text += s;
			s_open.done = true;
			s_open.active = false;
			s_open = null;
		}
	}
}
