// The scene table and the assets: what the Unity editor's scenes, prefabs and Resources folder would hold,
// in its plainest working form (data only, no game logic; art is blank). Each part lives in its own file.
using System;
using UnityEngine;

namespace Player
{
	public static partial class Content
	{
		public const string FIRST_SCENE = "Logos";

		private static bool s_bRegistered = false;

		// Registers every scene and resource once (the tests call it before each boot).
		public static void Register()
		{
			if (s_bRegistered)
				return;
			s_bRegistered = true;
			// No run sends to the broadcast address the code names: the network stays on this machine.
			GameContext.NET_USE_LOCALCONNECT = true;
			RegisterBoot();
			RegisterMenu();
			RegisterRace();
			RegisterCombat();
			RegisterBoss();
			RegisterNetwork();
			RegisterCutScenes();
			RegisterDebugScenes();
		}

		static partial void RegisterBoot();
		static partial void RegisterMenu();
		static partial void RegisterRace();
		static partial void RegisterCombat();
		static partial void RegisterBoss();
		static partial void RegisterNetwork();
		static partial void RegisterCutScenes();
		static partial void RegisterDebugScenes();

		// A new GameObject under a parent (scene object, or asset inside Runtime.AssetScope()).
		public static GameObject Obj(string sName, Transform parent = null)
		{
			GameObject go = new GameObject(sName);
			if (parent != null)
				go.transform.parent = parent;
			return go;
		}

		// A new child with one component, for controls and texts.
		public static T Add<T>(string sName, Transform parent) where T : Component
		{
			return Obj(sName, parent).AddComponent<T>();
		}

		// An EZ GUI text with its renderer.
		public static SpriteText Text(string sName, Transform parent, string sText = "")
		{
			GameObject go = Obj(sName, parent);
			go.AddComponent<MeshRenderer>();
			SpriteText text = go.AddComponent<SpriteText>();
			text.Text = sText;
			return text;
		}

		// A GUI camera: orthographic, its half height the 384 units of half the screen the controls are laid out on.
		public static Camera GuiCamera(string sName, Transform parent = null)
		{
			Camera camera = Add<Camera>(sName, parent);
			camera.orthographic = true;
			camera.orthographicSize = 384f;
			return camera;
		}

		// An EZ GUI sprite with its renderer.
		public static T Sprite<T>(string sName, Transform parent) where T : Component
		{
			GameObject go = Obj(sName, parent);
			go.AddComponent<MeshRenderer>();
			return go.AddComponent<T>();
		}
	}
}
