// Stand-in for the EZ GUI asset's SpriteManager 2 sprites (SpriteRoot, SimpleSprite, Sprite, PackedSprite, their animation data) (the real asset is not available here).
// A sprite keeps its size, colour, anchor, UV rectangle and hidden state, and a quad mesh built from them; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class SpriteRoot : MonoBehaviour
{
	public enum ANCHOR_METHOD { UPPER_LEFT, UPPER_CENTER, UPPER_RIGHT, MIDDLE_LEFT, MIDDLE_CENTER, MIDDLE_RIGHT, BOTTOM_LEFT, BOTTOM_CENTER, BOTTOM_RIGHT, TEXTURE_OFFSET }

	public ANCHOR_METHOD anchor = ANCHOR_METHOD.MIDDLE_CENTER;
	public float width, height;
	public Color color = Color.white;
	public Vector2 lowerLeftPixel, pixelDimensions;
	protected Rect uvRect = new Rect(0f, 0f, 1f, 1f);
	protected bool m_hidden;
	Mesh m_mesh;

	protected virtual void Awake()
	{
		m_mesh = null; // a copy made by Instantiate gets its own mesh
		UpdateMesh();
	}

	public Color Color { get { return color; } set { SetColor(value); } }

	public virtual void SetColor(Color c)
	{
		color = c;
		UpdateMesh();
	}

	public void SetSize(float w, float h)
	{
		width = w;
		height = h;
		UpdateMesh();
	}

	// Hidden by Hide(), by a disabled renderer or by an inactive GameObject: the player shows and clicks only what is visible.
	public bool IsHidden() { return m_hidden || !UIManager.IsVisible(this); }

	public void SetLowerLeftPixel(int x, int y) { SetLowerLeftPixel(new Vector2(x, y)); }

	public void SetLowerLeftPixel(Vector2 px)
	{
		lowerLeftPixel = px;
		Vector2 ll = PixelCoordToUVCoord(px), size = PixelSpaceToUVSpace(pixelDimensions);
		uvRect = new Rect(ll.x, ll.y, size.x, size.y);
		UpdateUVs();
	}

	// Pixel coordinates count down from the texture's top edge, UVs up from its bottom.
	public Vector2 PixelCoordToUVCoord(Vector2 px)
	{
		Vector2 uv = PixelSpaceToUVSpace(px);
		return new Vector2(uv.x, 1f - uv.y);
	}

	public Vector2 PixelSpaceToUVSpace(Vector2 px)
	{
		Renderer r = GetComponent<Renderer>();
		Texture t = (r != null && r.sharedMaterial != null) ? r.sharedMaterial.mainTexture : null;
		return (t == null || t.width == 0 || t.height == 0) ? px : new Vector2(px.x / t.width, px.y / t.height);
	}

	public virtual void UpdateUVs() { UpdateMesh(); }

	protected void UpdateMesh()
	{
		MeshFilter mf = GetComponent<MeshFilter>();
		if (mf == null)
			return;
		if (m_mesh == null)
		{
			m_mesh = new Mesh();
			mf.mesh = m_mesh;
		}
		int a = anchor == ANCHOR_METHOD.TEXTURE_OFFSET ? (int)ANCHOR_METHOD.MIDDLE_CENTER : (int)anchor;
		float x0 = -width * (a % 3) * 0.5f, y0 = -height * (2 - a / 3) * 0.5f;
		m_mesh.vertices = new Vector3[] { new Vector3(x0, y0 + height, 0f), new Vector3(x0 + width, y0 + height, 0f), new Vector3(x0 + width, y0, 0f), new Vector3(x0, y0, 0f) };
		m_mesh.uv = new Vector2[] { new Vector2(uvRect.xMin, uvRect.yMax), new Vector2(uvRect.xMax, uvRect.yMax), new Vector2(uvRect.xMax, uvRect.yMin), new Vector2(uvRect.xMin, uvRect.yMin) };
		m_mesh.colors = new Color[] { color, color, color, color };
		m_mesh.triangles = new int[] { 0, 1, 2, 0, 2, 3 };
		m_mesh.RecalculateBounds();
	}
}

public class SimpleSprite : SpriteRoot
{
}

public class CSpriteFrame
{
	public Rect uvs = new Rect(0f, 0f, 1f, 1f);
}

// A named animation of a packed sprite: its frames in the packed atlas.
public class TextureAnim
{
	public string name = "";
	public CSpriteFrame[] spriteFrames = new CSpriteFrame[0];

	public TextureAnim() { }
	public TextureAnim(string n) { name = n; }
}

// SM2 Sprite: animations are grids of cells cut from the texture.
public class Sprite : SpriteRoot
{
	public UVAnimation_Multi[] animations = new UVAnimation_Multi[0];
}

public class UVAnimation_Auto
{
	public Vector2 start, pixelsToNextColumnAndRow;
	public int cols = 1, rows = 1, totalCells = 1;
	public Rect[] frames = new Rect[0];

	public Rect[] BuildUVAnim(SpriteRoot s)
	{
		List<Rect> list = new List<Rect>();
		Vector2 size = s.PixelSpaceToUVSpace(s.pixelDimensions);
		for (int i = 0; i < totalCells && i < cols * rows; ++i)
		{
			Vector2 ll = s.PixelCoordToUVCoord(start + new Vector2((i % cols) * pixelsToNextColumnAndRow.x, (i / cols) * pixelsToNextColumnAndRow.y));
			list.Add(new Rect(ll.x, ll.y, size.x, size.y));
		}
		frames = list.ToArray();
		return frames;
	}
}

public class UVAnimation_Multi
{
	public UVAnimation_Auto[] clips = new UVAnimation_Auto[0];
	public Rect[] frames = new Rect[0];

	public UVAnimation_Multi BuildUVAnim(SpriteRoot s)
	{
		List<Rect> list = new List<Rect>();
		foreach (UVAnimation_Auto clip in clips)
			if (clip != null)
				list.AddRange(clip.BuildUVAnim(s));
		frames = list.ToArray();
		return this;
	}
}

// Base of packed sprites and controls: named animations from a packed atlas; the playing one sets the UVs.
public class AutoSpriteBase : SpriteRoot
{
	public TextureAnim[] textureAnimations = new TextureAnim[0];
	protected int m_curAnim = -1;

	public TextureAnim GetCurAnim() { return m_curAnim < 0 ? null : textureAnimations[m_curAnim]; }

	public void PlayAnim(int index)
	{
		if (index < 0 || index >= textureAnimations.Length)
			return;
		m_curAnim = index;
		UpdateUVs();
	}

	public void PlayAnim(string animName)
	{
		for (int i = 0; i < textureAnimations.Length; ++i)
			if (textureAnimations[i] != null && textureAnimations[i].name == animName)
			{
				PlayAnim(i);
				return;
			}
	}

	public override void UpdateUVs()
	{
		TextureAnim anim = GetCurAnim();
		if (anim != null && anim.spriteFrames.Length > 0)
			uvRect = anim.spriteFrames[0].uvs;
		base.UpdateUVs();
	}
}

public class PackedSprite : AutoSpriteBase
{
}
