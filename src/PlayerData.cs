/*
 * Holds the player's current car, language, name, total and name-validation flag, and saves or
 * restores them by hand through ISerializable. The keys are lower-case variants of the field
 * names, so the serialization constructor and GetObjectData must change together to keep saved
 * data readable.
 */
using UnityEngine;

using System;
using System.Xml.Serialization;
using System.Security.Cryptography;
using System.Runtime.Serialization;

[Serializable]
public struct PlayerData : ISerializable
{	
	[XmlAttribute]
	public int CurrentCar;
	[XmlAttribute]
	public int LangId;
	[XmlAttribute]
	public string Name;
	[XmlAttribute]
	public int Total;

	[XmlAttribute]
	public bool bValidateName;

	/// <summary>
	/// SerializationInfo.GetValue throws when a key is missing, so data saved before a field
	/// existed cannot be read by this constructor.
	/// </summary>
	public PlayerData(SerializationInfo info, StreamingContext ctxt)
	{
		CurrentCar = (int)info.GetValue("currentCar", typeof(int));
		LangId = (int)info.GetValue("langId", typeof(int));
		Name = (string)info.GetValue("name", typeof(string));
		Total = (int)info.GetValue("total", typeof(int));
		bValidateName = (bool)info.GetValue("bValidateName", typeof(bool));
	}

	public PlayerData(int nStartingCash, int nStartingCar, string sPlayerName, int nTotal)
	{
		CurrentCar = nStartingCar;
		LangId = -1;
		Name = sPlayerName;
		Total = nTotal;
		bValidateName = false;
	}

	public void GetObjectData(SerializationInfo info, StreamingContext context)
	{
		info.AddValue("currentCar", CurrentCar);
		info.AddValue("langId", LangId);
		info.AddValue("name", Name);
		info.AddValue("total", Total);
		info.AddValue("bValidateName", bValidateName);
	}
	
	
	public void DebugPrint()
	{
		Debug.Log("### PlayerData");
		Debug.Log("### CurrentCar " + CurrentCar);
		Debug.Log("### LangId " + LangId);
		Debug.Log("### Name " + Name);
		Debug.Log("### Total " + Total);
		Debug.Log("### bValidateName " + bValidateName);
	}
}
