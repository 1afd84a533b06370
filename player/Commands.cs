// The player's typed commands: one a line, e.g. "wait 3", "click 1_Play", "show". Tests drive the game
// through the same class.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace Player
{
	public class Commands
	{
		private TextWriter m_out;

		public Commands(TextWriter output)
		{
			m_out = output;
		}

		public void Execute(string sLine)
		{
			// Only the first space splits the line, so the argument keeps any inner spaces. For
			// example, "slide Music Volume 0.5" gives the verb "slide" and the argument "Music
			// Volume 0.5", while "show" gives an empty argument. Blank lines and lines that begin
			// with # do nothing.
			sLine = sLine.Trim();
			if (sLine.Length == 0 || sLine.StartsWith("#"))
				return;
			int nSpace = sLine.IndexOf(' ');
			string sCmd = nSpace < 0 ? sLine : sLine.Substring(0, nSpace);
			string sArg = nSpace < 0 ? "" : sLine.Substring(nSpace + 1).Trim();
			// The verbs are matched case-sensitively. Most input verbs step one frame after
			// acting, so their effect has taken place before the next line runs.
			switch (sCmd)
			{
				// A missing or unreadable argument waits 1. The frames verb truncates its number,
				// so "frames 2.7" runs 2 frames.
				case "wait": Runtime.Wait(Number(sArg, 1f)); break;
				case "frames": Runtime.Frames((int)Number(sArg, 1f)); break;
				case "click": Click(sArg); break;
				case "press": Control(sArg, true); break;
				case "unpress": Control(sArg, false); break;
				case "key": InputFeed.PressKey(Key(sArg)); Runtime.Frame(); break;
				case "hold": InputFeed.HoldKey(Key(sArg)); Runtime.Frame(); break;
				case "release": InputFeed.ReleaseKey(Key(sArg)); Runtime.Frame(); break;
				case "button": InputFeed.PressButton(sArg); Runtime.Frame(); break;
				// Only the x axis of the acceleration is set, and a missing value tilts to 0.
				case "tilt": InputFeed.SetAcceleration(new Vector3(Number(sArg, 0f), 0f, 0f)); Runtime.Frame(); break;
				case "touch": Touch(sArg); break;
				case "type": Type(sArg); break;
				case "slide": Slide(sArg); break;
				case "show": m_out.Write(Show()); break;
				case "where": Where(sArg); break;
				case "quit": Application.Quit(); break;
				default: m_out.WriteLine("unknown command: " + sCmd); break;
			}
		}

		private static float Number(string sArg, float fDefault)
		{
			float f;
			// Parsing uses the invariant culture, so "0.5" reads the same under any locale. A
			// parse failure returns the caller's default.
			return float.TryParse(sArg, NumberStyles.Float, CultureInfo.InvariantCulture, out f) ? f : fDefault;
		}

		private KeyCode Key(string sArg)
		{
			KeyCode key;
			// Key names are matched ignoring case, so "space" and "Space" pick the same key.
			if (!Enum.TryParse(sArg, true, out key))
				m_out.WriteLine("unknown key: " + sArg);
			return key;
		}

		private void Touch(string sArg)
		{
			string[] xy = sArg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			// "touch 100 200" touches at x 100, y 200. Either missing coordinate becomes 0.
			InputFeed.Touch(Number(xy.Length > 0 ? xy[0] : "", 0f), Number(xy.Length > 1 ? xy[1] : "", 0f));
			Runtime.Frame();
		}

		// The control of that name a touch can reach (several panels may hold one), else the first of that name.
		private static GameObject FindControl(string sName)
		{
			GameObject first = null;
			foreach (GameObject go in Runtime.SceneObjects())
			{
				// Only active objects with exactly this name and an IUIObject component count.
				if (go.name != sName || !go.activeInHierarchy || go.GetComponent(typeof(IUIObject)) == null)
					continue;
				// The first match that UIManager.Target resolves wins. Otherwise the first match
				// in scene order is used, or null if there is none.
				if (UIManager.instance.Target(go) != null)
					return go;
				if (first == null)
					first = go;
			}
			return first;
		}

		private void Click(string sName)
		{
			GameObject go = FindControl(sName);
			if (go != null)
				UIManager.instance.Click(go);
			else
				GUI.ClickNext(sName);
			Runtime.Frame();
		}

		private void Control(string sName, bool bPress)
		{
			GameObject go = FindControl(sName);
			if (go == null)
			{
				// Unlike click, a missing control is only reported, and no frame runs.
				m_out.WriteLine("no control: " + sName);
				return;
			}
			if (bPress)
				UIManager.instance.Press(go);
			else
				UIManager.instance.Release(go);
			Runtime.Frame();
		}

		// "slide NAME VALUE": drags a slider's knob to VALUE (0..1).
		private void Slide(string sArg)
		{
			// The last space splits name from value, so the control name may hold spaces. With no
			// space, the name lookup is skipped and the line is reported.
			int nSpace = sArg.LastIndexOf(' ');
			GameObject go = nSpace < 0 ? null : FindControl(sArg.Substring(0, nSpace));
			// An unreadable value slides to 0. A false result from Slide is reported like a
			// missing control.
			if (go == null || !UIManager.instance.Slide(go, Number(sArg.Substring(nSpace + 1), 0f)))
				m_out.WriteLine("no slider: " + sArg);
			Runtime.Frame();
		}

		private void Type(string sText)
		{
			// Text goes to the focused text field if there is one, else to the input feed as raw
			// typing.
			UITextField field = UIManager.instance.FocusObject as UITextField;
			if (field != null)
				UIManager.instance.Type(field.gameObject, sText);
			else
				InputFeed.TypeText(sText);
			Runtime.Frame();
		}

		// "where NAME": the position of each active object whose name begins with NAME (e.g. a car, the other player's ghost).
		private void Where(string sName)
		{
			foreach (GameObject go in Runtime.SceneObjects())
			{
				// The prefix comparison is ordinal, and an empty NAME lists every active object.
				if (go.activeInHierarchy && go.name.StartsWith(sName, StringComparison.Ordinal))
					m_out.WriteLine("  " + go.name + ": " + go.transform.position);
			}
		}

		// The scene name, then every visible text, button and slider value, then the IMGUI texts (faded out to
		// alpha 0 is not visible; a button is seen by its sprite or its label).
		public string Show()
		{
			// Output is gathered in a string so tests can read it directly; Execute only writes it
			// out.
			StringWriter w = new StringWriter();
			w.WriteLine("scene: " + Application.loadedLevelName);
			foreach (GameObject go in Runtime.SceneObjects())
			{
				if (!go.activeInHierarchy)
					continue;
				SpriteText text = go.GetComponent<SpriteText>();
				// A text is listed only if it is shown, non-empty, its renderer is absent or
				// enabled, and its alpha is above 0. Line breaks become " | " so each text stays
				// on one output line.
				if (text != null && !text.IsHidden() && !string.IsNullOrEmpty(text.DisplayString) && (text.renderer == null || text.renderer.enabled) && text.Color.a > 0f)
					w.WriteLine("  text " + go.name + ": " + text.DisplayString.Replace("\n", " | "));
				UIButton button = go.GetComponent<UIButton>();
				// A button counts as seen if either its sprite or its label has alpha above 0.
				if (button != null && !button.IsHidden() && (button.Color.a > 0f || (button.spriteText != null && button.spriteText.Color.a > 0f)))
					w.WriteLine("  button " + go.name + (button.controlState == UIButton.CONTROL_STATE.DISABLED ? " (disabled)" : ""));
				PackedSprite sprite = go.GetComponent<PackedSprite>();
				if (sprite != null && !sprite.IsHidden() && sprite.GetCurAnim() != null && sprite.Color.a > 0f)
					w.WriteLine("  sprite " + go.name + ": " + sprite.GetCurAnim().name);
				UISlider slider = go.GetComponent<UISlider>();
				if (slider != null && !slider.IsHidden() && slider.Color.a > 0f)
					w.WriteLine("  slider " + go.name + ": " + slider.Value.ToString("0.00", CultureInfo.InvariantCulture));
			}
			// The IMGUI texts follow every scene object.
			foreach (string s in GUI.LastPassTexts)
				w.WriteLine("  gui " + s);
			return w.ToString();
		}
	}
}
