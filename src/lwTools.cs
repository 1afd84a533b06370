using UnityEngine;
using System.Collections;

public static class lwTools
{
	//----------------------------------------------
	// Writes nValue into sText, padded with zeros to nMinDigitCount digits, thousands
	// separated by sSeparator ("," when empty) if bUseSeparator
	public static void ToStringSeparator(ref string sText, int nValue, bool bUseSeparator, string sSeparator, int nMinDigitCount)
	{
		string sDigits = Mathf.Abs(nValue).ToString().PadLeft(nMinDigitCount, '0');
		if (bUseSeparator)
		{
			string sSep = string.IsNullOrEmpty(sSeparator) ? "," : sSeparator;
			for (int i = sDigits.Length - 3; i > 0; i -= 3)
			{
				sDigits = sDigits.Insert(i, sSep);
			}
		}
		sText = (nValue < 0 ? "-" : string.Empty) + sDigits;
	}
	//----------------------------------------------
	// No decoder ships for the encrypted resources: the text is empty, so the settings keep their defaults
	public static string LoadEncryptedTextFile(string sResPath)
	{
		return string.Empty;
	}
	//----------------------------------------------
	// Puts the texture of that name, from the Resources, on the sprite
	public static IEnumerator LoadTextureFromExternal(Sprite sprite, string sName)
	{
		Texture2D texture = Resources.Load(sName, typeof(Texture2D)) as Texture2D;
		if (texture != null)
		{
			sprite.renderer.material.mainTexture = texture;
		}
		yield return null;
	}
}
