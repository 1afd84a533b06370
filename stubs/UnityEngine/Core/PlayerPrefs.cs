// Stand-in for UnityEngine's PlayerPrefs (the real engine is not available here): a plain text file, UNITY_PLAYERPREFS or ./PlayerPrefs.txt.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		// One entry a line: type (i, f, s), key, value, tab separated, with \\ \t \n \r escaped.
		static Dictionary<string, (char type, string value)> s_prefs;
		static string FilePath => Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS") is string p && p.Length > 0 ? p : "PlayerPrefs.txt";

		static Dictionary<string, (char type, string value)> Prefs
		{
			get
			{
				if (s_prefs != null) return s_prefs;
				s_prefs = new Dictionary<string, (char type, string value)>();
				if (File.Exists(FilePath))
					foreach (string line in File.ReadAllLines(FilePath))
					{
						string[] f = line.Split('\t');
						if (f.Length == 3 && f[0].Length == 1) s_prefs[Unescape(f[1])] = (f[0][0], Unescape(f[2]));
					}
				return s_prefs;
			}
		}
		internal static void Unload() { s_prefs = null; }

		static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		static string Unescape(string s)
		{
			var sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
				char c = s[++i];
				sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Every set rewrites the whole file at once in this stub; Unity keeps changes in memory
		/// and writes them to disk on Save or when the application quits.
		/// </summary>
		static void Set(string key, char type, string value) { Prefs[key] = (type, value); Save(); }
		static string Get(string key, char type) => Prefs.TryGetValue(key, out var v) && v.type == type ? v.value : null;

		public static void SetInt(string key, int value) { Set(key, 'i', value.ToString(CultureInfo.InvariantCulture)); }
		public static void SetString(string key, string value) { Set(key, 's', value ?? ""); }
		public static int GetInt(string key, int defaultValue = 0) => Get(key, 'i') is string s ? int.Parse(s, CultureInfo.InvariantCulture) : defaultValue;
		public static string GetString(string key, string defaultValue = "") => Get(key, 's') ?? defaultValue;

		public static void Save()
		{
			var sb = new StringBuilder();
			foreach (var kv in Prefs) sb.Append(kv.Value.type).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(kv.Value.value)).Append('\n');
			string dir = Path.GetDirectoryName(Path.GetFullPath(FilePath));
			Directory.CreateDirectory(dir);
			File.WriteAllText(FilePath, sb.ToString());
		}
	}
}
