/*
 * Builds one id-to-text table per language from tab separated resource files, merging every file
 * loaded through AddTextFile by language code, and serves texts in the current language. GetString
 * falls back to the table of the first language ever added. ChangeCurrentLanguage switches the
 * index and calls the registered delegates. GetDefaultLanguageIdx maps each column code through
 * LangID to a SystemLanguage to pick the device's language.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

// Localisation singleton: loads tab separated text files from Resources.
// First line: "ID" then one language code per column (LangID names: EN, FR, IT, GE, SP).
// Other lines: id, then one text per language; an empty or missing cell falls back to the first language.
public class lwLangManager
{
	// Indexed by LangID
	private static readonly SystemLanguage[] s_systemLanguageArray = { SystemLanguage.English, SystemLanguage.French, SystemLanguage.Italian, SystemLanguage.German, SystemLanguage.Spanish };

	private static lwLangManager s_instance = null;

	private List<string> m_sLanguageList = new List<string>();
	private List<Dictionary<string, string>> m_textDicoList = new List<Dictionary<string, string>>();
	private int m_nCurrentLanguageIdx = 0;
	private lwLanguageChangedDelegate m_languageChangedCbk = null;

	public bool IsInitialized { get; private set; }
	//----------------------------------------------
	public static lwLangManager GetInstance()
	{
		if (s_instance == null)
		{
			s_instance = new lwLangManager();
		}
		return s_instance;
	}
	//----------------------------------------------
	public void AddTextFile(string sResPath)
	{
		TextAsset textAsset = Resources.Load(sResPath, typeof(TextAsset)) as TextAsset;
		if (textAsset == null)
		{
			Debug.LogError("lwLangManager: text file not found " + sResPath);
			return;
		}

		// Stripping \r lets files with CRLF line ends split the same way as LF ones.
		string[] sLineArray = textAsset.text.Replace("\r", string.Empty).Split('\n');

		// header: column -> language index
		string[] sHeaderArray = sLineArray[0].Split('\t');
		// Slot 0 stays unused because column 0 holds the ids. A code already met keeps its index,
		// so after a file headed ID, EN, FR, a second one headed ID, FR, GE maps FR to 1 and adds
		// GE as 2.
		int[] nLangIdxArray = new int[sHeaderArray.Length];
		for (int i = 1; i < sHeaderArray.Length; ++i)
		{
			string sLang = sHeaderArray[i].Trim();
			nLangIdxArray[i] = m_sLanguageList.IndexOf(sLang);
			if (nLangIdxArray[i] < 0)
			{
				nLangIdxArray[i] = m_sLanguageList.Count;
				m_sLanguageList.Add(sLang);
				m_textDicoList.Add(new Dictionary<string, string>());
			}
		}

		for (int nLine = 1; nLine < sLineArray.Length; ++nLine)
		{
			string[] sCellArray = sLineArray[nLine].Split('\t');
			// Blank lines and lines holding only an id are skipped; cells past the header's
			// columns are ignored below.
			if (sCellArray.Length < 2)
			{
				continue;
			}
			for (int i = 1; i < sCellArray.Length && i < nLangIdxArray.Length; ++i)
			{
				// An empty cell stores nothing, so GetString falls back to the first language; a
				// later file overwrites any id it repeats, and a literal backslash-n becomes a
				// line break.
				if (sCellArray[i].Length > 0)
				{
					m_textDicoList[nLangIdxArray[i]][sCellArray[0]] = sCellArray[i].Replace("\\n", "\n");
				}
			}
		}

		IsInitialized = true;
	}
	//----------------------------------------------
	// Returns "" when the id is unknown
	public string GetString(string sId)
	{
		string sText;
		if (m_textDicoList.Count == 0 || sId == null)
		{
			return string.Empty;
		}
		if (m_textDicoList[m_nCurrentLanguageIdx].TryGetValue(sId, out sText) || m_textDicoList[0].TryGetValue(sId, out sText))
		{
			return sText;
		}
		return string.Empty;
	}
	//----------------------------------------------
	public int GetLanguageCount()
	{
		return m_sLanguageList.Count;
	}
	//----------------------------------------------
	public int GetCurrentLanguageIdx()
	{
		return m_nCurrentLanguageIdx;
	}
	//----------------------------------------------
	public string GetCurrentLanguageName()
	{
		return m_sLanguageList.Count > 0 ? m_sLanguageList[m_nCurrentLanguageIdx] : string.Empty;
	}
	//----------------------------------------------
	public SystemLanguage GetLanguageId(int nIdx)
	{
		LangID langId;
		// A code that is not a LangID name, or that parses to a value at or past LangID.Count,
		// maps to Unknown.
		if (Enum.TryParse<LangID>(m_sLanguageList[nIdx], out langId) && langId < LangID.Count)
		{
			return s_systemLanguageArray[(int)langId];
		}
		return SystemLanguage.Unknown;
	}
	//----------------------------------------------
	// Language of the device when the file has it, else the first one
	public int GetDefaultLanguageIdx()
	{
		for (int i = 0; i < m_sLanguageList.Count; ++i)
		{
			if (GetLanguageId(i) == Application.systemLanguage)
			{
				return i;
			}
		}
		return 0;
	}
	//----------------------------------------------
	public void ChangeCurrentLanguage(int nIdx)
	{
		// An out of range index changes nothing and calls no delegate; a valid one calls them even
		// when it equals the current index.
		if (nIdx < 0 || nIdx >= m_sLanguageList.Count)
		{
			return;
		}
		m_nCurrentLanguageIdx = nIdx;
		if (m_languageChangedCbk != null)
		{
			m_languageChangedCbk();
		}
	}
	//----------------------------------------------
	public void AddLanguageChangedDelegate(lwLanguageChangedDelegate cbk)
	{
		m_languageChangedCbk += cbk;
	}
	//----------------------------------------------
	public void RemoveLanguageChangedDelegate(lwLanguageChangedDelegate cbk)
	{
		m_languageChangedCbk -= cbk;
	}
}
