// Scene content: the world map of the "menu" scene (the conflict markers and paths, difficulty buttons, bottom
// panel with high score, top-10 line and star score, Start and Back), and the freemium popup (Resources
// "GUI/FreemiumPopup", the view of Freemium).
using UnityEngine;

namespace Player
{
	public static partial class Content
	{
		/// <summary>
		/// Creates the WorldMap object under menuRoot, fills every reference its component uses,
		/// then stores it in rootMenu.m_WorldMap.
		/// </summary>
		static partial void BuildWorldMap(Transform menuRoot, RootMenu rootMenu)
		{
			GameObject go = Obj("WorldMap", menuRoot);
			WorldMap map = go.AddComponent<WorldMap>();
			Transform tr = go.transform;
			// Ten conflicts give nine paths, one joining each consecutive pair.
			map.m_conflictArray = new ConflictButton[10];
			map.m_pathSpriteArray = new PackedSprite[9];
			for (int i = 0; i < 10; ++i)
			{
				// The markers zigzag 80 units apart: i = 0 sits at (-360, 0), i = 1 at (-280, 60),
				// i = 9 at (360, 60).
				Vector3 pos = new Vector3(-360f + 80f * i, (i % 2) * 60f, 0f);
				ConflictButton conflict = new ConflictButton();
				conflict.sprite = MapStateSprite("ConflictSprite" + (i + 1).ToString("00"), tr, pos);
				conflict.button = Sprite<UIButton>("Conflict" + (i + 1).ToString("00"), tr);
				// Gives the button a collider, which raycast-based touch input needs in order to
				// hit it.
				conflict.button.gameObject.AddComponent<BoxCollider>();
				conflict.button.transform.localPosition = pos;
				map.m_conflictArray[i] = conflict;
				if (i > 0)
				{
					// Path i - 1 is placed halfway in x between conflicts i - 1 and i, at conflict
					// i's height; Path01 lands at (-320, 60).
					map.m_pathSpriteArray[i - 1] = MapSprite("Path" + i.ToString("00"), tr, pos - new Vector3(40f, 0f, 0f), "Path");
				}
			}
			map.m_selectionTr = Sprite<SimpleSprite>("Selection", tr).transform;
			string[] sDifficulties = { "Easy", "Normal", "Hard" };
			map.m_difficultyButtonArray = new UIButton[3];
			for (int i = 0; i < 3; ++i)
			{
				// The text keys run str_mnu_difficulty1 to 3; the buttons sit at x = -120, 0 and
				// 120, at y = 150.
				map.m_difficultyButtonArray[i] = Button(sDifficulties[i], tr, "str_mnu_difficulty" + (i + 1));
				map.m_difficultyButtonArray[i].transform.localPosition = new Vector3(-120f + 120f * i, 150f, 0f);
			}
			map.m_starInfoTr = Obj("StarInfo", tr).transform;
			map.m_difficultyStarText = Text("DifficultyStars", map.m_starInfoTr);
			map.m_startButton = Button("MapStart", tr, "str_map_start");
			map.m_backButton = Button("MapBack", tr, "str_mnu_back");
			map.m_conflictText = Text("ConflictName", tr);
			// Built like the conflict markers, so it gets the same Lock, Current and Done
			// animations and its own star icon.
			map.m_psConflictState = MapStateSprite("ConflictState", tr, new Vector3(0f, -150f, 0f));
			map.m_highScoreValue = Text("HighScore", tr);
			map.m_starValue = Text("StarScore", tr);
			map.m_defilHighScore = Text("TopTen", tr);
			TextLine topTen = map.m_defilHighScore.gameObject.AddComponent<TextLine>();
			// The negative margin makes the line scroll within its panel, which is narrower than
			// the text.
			topTen.m_fMargin = -1f;	// scrolls within its panel (negative margin), narrower than the line
			topTen.m_fWidthMax = 60f;
			rootMenu.m_WorldMap = map;
		}

		// A conflict state sprite (animations Lock, Current, Done) with its star icon.
		static PackedSprite MapStateSprite(string sName, Transform parent, Vector3 pos)
		{
			// Lock is the first name, so it is the animation MapSprite starts.
			PackedSprite sprite = MapSprite(sName, parent, pos, "Lock", "Current", "Done");
			MapSprite("Star_Icon", sprite.transform, Vector3.zero, "Star");
			return sprite;
		}

		static PackedSprite MapSprite(string sName, Transform parent, Vector3 pos, params string[] sAnims)
		{
			PackedSprite sprite = Sprite<PackedSprite>(sName, parent);
			// Creates one TextureAnim per name in the given order, so an animation's index matches
			// its position in sAnims.
			sprite.textureAnimations = System.Array.ConvertAll(sAnims, s => new TextureAnim(s));
			// Plays index 0; an empty sAnims would leave nothing to play.
			sprite.PlayAnim(0);
			sprite.transform.localPosition = pos;
			return sprite;
		}

		static Object BuildFreemiumPopup()
		{
			using (Runtime.AssetScope())
			{
				GameObject go = Obj("FreemiumPopup");
				Freemium freemium = go.AddComponent<Freemium>();
				freemium.m_notice = Text("Notice", go.transform);
				SpriteText label;
				// Neither call's label is used afterwards; the second call overwrites the first.
				freemium.m_buyButton = PopupButton("FreemiumBuy", go.transform, "BuyText", out label);
				freemium.m_cancelButton = PopupButton("FreemiumCancel", go.transform, "CancelText", out label);
				return go;
			}
		}
	}
}
