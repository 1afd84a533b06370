// Stand-in for UnityEngine's Application (the real engine is not available here): scene loading from the player's scene table, paths, platform.
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4, WindowsWebPlayer = 5,
		WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13
	}

	public static class Application
	{
		internal static int s_level = -1;
		internal static string s_levelName = "";
		static string s_dataPath;
		public static string loadedLevelName => s_levelName;
		public static bool isLoadingLevel => Runtime.LoadPending;
		/// <summary>
		/// Fixed to Android whatever the host, and isEditor to false, unlike Unity, which reports
		/// the platform and editor it actually runs in.
		/// </summary>
		public static RuntimePlatform platform => RuntimePlatform.Android;
		public static bool isEditor => false;
		public static bool isPlaying => true;
		public static int targetFrameRate { get; set; } = -1;
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

		internal static int SceneIndex(string name)
		{
			for (int i = 0; i < Runtime.s_scenes.Count; i++) if (string.Equals(Runtime.s_scenes[i].name, name, StringComparison.OrdinalIgnoreCase)) return i;
			return -1;
		}
		static bool Request(int index, AsyncOperation op)
		{
			if (index < 0 || index >= Runtime.s_scenes.Count)
			{
				Debug.LogError("Level '" + index + "' couldn't be loaded because it has not been added to the build settings.");
				return false;
			}
			Runtime.RequestLoad(index, op);
			return true;
		}
		static int Index(string name)
		{
			int i = SceneIndex(name);
			if (i < 0) Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
			return i;
		}
		public static void LoadLevel(string name) { int i = Index(name); if (i >= 0) Request(i, null); }
		public static AsyncOperation LoadLevelAsync(int index)
		{
			var op = new AsyncOperation();
			if (!Request(index, op)) op.m_done = true;
			return op;
		}
		public static AsyncOperation LoadLevelAsync(string name)
		{
			int i = Index(name);
			if (i >= 0) return LoadLevelAsync(i);
			return new AsyncOperation { m_done = true };
		}

		public static void Quit()
		{
			if (Runtime.QuitRequested) return;
			Runtime.QuitRequested = true;
			foreach (GameObject go in Runtime.SceneObjects())
				foreach (Component c in go.m_components.ToArray())
					if (c is MonoBehaviour mb && !mb.m_destroyed) Messages.Call(mb, "OnApplicationQuit");
		}

		// The repo's Assets folder: UNITY_DATA_PATH, else the first folder upward holding Assets/Resources.
		public static string dataPath
		{
			get
			{
				if (s_dataPath != null) return s_dataPath;
				string env = Environment.GetEnvironmentVariable("UNITY_DATA_PATH");
				if (!string.IsNullOrEmpty(env)) return s_dataPath = Path.GetFullPath(env).Replace('\\', '/');
				foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
					for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
						if (Directory.Exists(Path.Combine(d.FullName, "Assets", "Resources")))
							return s_dataPath = Path.Combine(d.FullName, "Assets").Replace('\\', '/');
				return s_dataPath = Path.Combine(Directory.GetCurrentDirectory(), "Assets").Replace('\\', '/');
			}
		}
	}
}
