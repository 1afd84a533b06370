// Stand-in for UnityEngine's Resources and TextAsset (the real engine is not available here): player-registered assets, else text files under Assets/Resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] m_bytes;
		public TextAsset(byte[] bytes) { m_bytes = bytes; }
		public string text => Encoding.UTF8.GetString(m_bytes).TrimStart('\uFEFF');
		public override string ToString() => text;
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> s_loaded = new Dictionary<string, Object>();
		static readonly string[] s_textExt = { ".txt", ".xml", ".bytes", ".csv", ".json" };

		public static Object Load(string path) => Load(path, typeof(Object));
		public static Object Load(string path, Type type)
		{
			Object o = Find(path);
			if (o is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
			return o != null && type.IsInstanceOfType(o) ? o : null;
		}

		// Loaded once and kept, as Unity keeps an asset until it is unloaded.
		static Object Find(string path)
		{
			if (s_loaded.TryGetValue(path, out Object o) && o) return o;
			o = null;
			if (Runtime.s_resources.TryGetValue(path, out Func<Object> load))
			{
				using (Runtime.AssetScope())
					try { o = load(); } catch (Exception e) { Debug.LogException(e); }
			}
			else
				foreach (string ext in s_textExt)
				{
					string file = Path.Combine(Application.dataPath, "Resources", path + ext);
					if (File.Exists(file)) { o = new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) }; break; }
				}
			if (o != null) s_loaded[path] = o;
			return o;
		}

		/// <summary>
		/// Nothing is unloaded in this stub, and the returned operation is already done; Unity
		/// frees assets that nothing references and completes the operation later.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { m_done = true };
		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			var list = new List<Object>(Runtime.FindObjects(type, true));
			foreach (Object o in s_loaded.Values) if (o && !(o is GameObject) && type.IsInstanceOfType(o) && !list.Contains(o)) list.Add(o);
			var arr = (Object[])Array.CreateInstance(type, list.Count);
			list.CopyTo(arr);
			return arr;
		}
	}
}
