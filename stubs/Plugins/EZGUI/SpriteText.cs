// Stand-in for the EZ GUI asset's SpriteText and Rect3D (the real asset is not available here).
// Text, colour, size, anchor and layout are kept; colour tags ("RGBA(r, g, b, a)", "[#RRGGBB]") are stripped from the
// displayed string; widths use a fixed glyph advance (no font metrics here, one pixel = one unit); nothing is drawn.
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class SpriteText : MonoBehaviour
{
	public enum Anchor_Pos { Upper_Left, Upper_Center, Upper_Right, Middle_Left, Middle_Center, Middle_Right, Lower_Left, Lower_Center, Lower_Right }
	public enum Alignment_Type { Left, Center, Right }

	const float CHAR_ADVANCE = 0.5f; // glyph advance as a share of the character size
	static readonly Regex s_colorTag = new Regex(@"RGBA\(\s*[-\d.]+\s*,\s*[-\d.]+\s*,\s*[-\d.]+\s*,\s*[-\d.]+\s*\)|\[#[0-9A-Fa-f]{6}([0-9A-Fa-f]{2})?\]");

	public string text = "";
	public Color color = Color.white;
	public float characterSize = 1f;
	public float lineSpacing = 1.1f;
	public float offsetZ;
	public float maxWidth;
	public bool maxWidthInPixels;
	public bool multiline = true;
	public Anchor_Pos anchor = Anchor_Pos.Upper_Left;
	public Alignment_Type alignment = Alignment_Type.Left;
	public TextAsset font;
	protected Rect3D clippingRect;
	protected bool clipped, m_hidden;

	public string Text
	{
		get { return text; }
		set { text = value ?? ""; UpdateMesh(); }
	}

	public Color Color { get { return color; } set { SetColor(value); } }

	public void SetColor(Color c) { color = c; }

	public void SetCharacterSize(float size) { characterSize = size; UpdateMesh(); }

	public Anchor_Pos Anchor { get { return anchor; } set { SetAnchor(value); } }

	public void SetAnchor(Anchor_Pos a) { anchor = a; UpdateMesh(); }

	public void SetAlignment(Alignment_Type a) { alignment = a; UpdateMesh(); }

	public void SetFont(TextAsset fontDef, Material fontMaterial)
	{
		font = fontDef;
		Renderer r = GetComponent<Renderer>();
		if (r != null)
			r.sharedMaterial = fontMaterial;
		UpdateMesh();
	}

	public Rect3D ClippingRect
	{
		get { return clippingRect; }
		set { clippingRect = value; clipped = true; UpdateMesh(); }
	}

	// The mesh is not built (nothing is drawn); the layout is computed when read.
	public void UpdateMesh() { }

	public bool IsHidden() { return m_hidden || !UIManager.IsVisible(this); }

	public static string StripColorTags(string s) { return s_colorTag.Replace(s ?? "", ""); }

	// The text as laid out: colour tags removed, lines wrapped (multiline) or cut (single line) at maxWidth.
	public string DisplayString
	{
		get
		{
			string s = StripColorTags(text);
			if (maxWidth <= 0f)
				return s;
			StringBuilder sb = new StringBuilder();
			foreach (string line in s.Split('\n'))
			{
				if (sb.Length > 0)
					sb.Append('\n');
				sb.Append(multiline ? Wrap(line) : Cut(line));
			}
			return sb.ToString();
		}
	}

	string Cut(string line)
	{
		while (line.Length > 0 && GetWidth(line) > maxWidth)
			line = line.Substring(0, line.Length - 1);
		return line;
	}

	string Wrap(string line)
	{
		StringBuilder sb = new StringBuilder();
		string cur = "";
		foreach (string word in line.Split(' '))
		{
			string next = cur.Length == 0 ? word : cur + " " + word;
			if (cur.Length > 0 && GetWidth(next) > maxWidth)
			{
				sb.Append(cur).Append('\n');
				next = word;
			}
			cur = next;
		}
		return sb.Append(cur).ToString();
	}

	public float LineSpan { get { return characterSize * lineSpacing; } }

	public int GetDisplayLineCount() { return DisplayString.Split('\n').Length; }

	// Width of the widest line of the string, in the text's units.
	public float GetWidth(string s)
	{
		int longest = 0;
		foreach (string line in StripColorTags(s).Split('\n'))
			longest = Mathf.Max(longest, line.Length);
		return longest * characterSize * CHAR_ADVANCE;
	}
}

public struct Rect3D
{
	public Vector3 topLeft, topRight, bottomLeft;

	public Rect3D(Vector3 tl, Vector3 tr, Vector3 bl)
	{
		topLeft = tl; topRight = tr; bottomLeft = bl;
	}

	public Rect3D(Rect r) : this(new Vector3(r.xMin, r.yMax, 0f), new Vector3(r.xMax, r.yMax, 0f), new Vector3(r.xMin, r.yMin, 0f)) { }
}
