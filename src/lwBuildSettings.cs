/*
 * Parses settings text once into a static table and answers lookups by key; the getters compare
 * the raw string, so a flag is on only when its value is exactly "1".
 */
using UnityEngine;
using System.Collections.Generic;

// Build settings read from "KEY=VALUE" lines; a key that is not set keeps its default (empty, off)
public static class lwBuildSettings
{
	private static Dictionary<string, string> s_variableDico = new Dictionary<string, string>();
	//----------------------------------------------
	public static void LoadInitSettings(string sContent)
	{
		// A new load replaces earlier settings rather than merging with them.
		s_variableDico.Clear();
		foreach (string sLine in sContent.Split('\n'))
		{
			int nSep = sLine.IndexOf('=');
			// Lines without '=' or starting with it are skipped; a later duplicate key wins, and
			// Trim also drops the \r of CRLF lines.
			if (nSep > 0)
			{
				s_variableDico[sLine.Substring(0, nSep).Trim()] = sLine.Substring(nSep + 1).Trim();
			}
		}
	}
	//----------------------------------------------
	public static string GetVariableValue(string sKey)
	{
		string sValue;
		return s_variableDico.TryGetValue(sKey, out sValue) ? sValue : string.Empty;
	}
	//----------------------------------------------
	public static string GetGooglePlayKey()
	{
		return GetVariableValue("GOOGLE_PLAY_KEY");
	}
	//----------------------------------------------
	public static bool IsCheatEnabled()
	{
		return GetVariableValue("CHEAT") == "1";
	}
	//----------------------------------------------
	public static bool IsPartnerBuild()
	{
		return GetVariableValue("PARTNER") == "1";
	}
}
