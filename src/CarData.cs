/*
 * Holds one car's unlock state and its upgrade and cosmetic choices, and saves or restores them by
 * hand through ISerializable. The serialization constructor and GetObjectData read and write the
 * same eight keys, which match the field names, so renaming a key on one side only makes saved
 * data unreadable. The bool constructor builds a fresh record with every upgrade, sticker and
 * brake-light slot cleared.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
public struct CarData : ISerializable
{
	[XmlAttribute]
	public bool isCarUnlockable;
	[XmlAttribute]
	public bool isCarUnlocked;
		
	[XmlAttribute]
	public bool[] UpgradeUnlocked;
	[XmlAttribute]
	public bool[] UpgradeEquiped;
	[XmlAttribute]
	public bool[] StickerUnlocked;
	[XmlAttribute]
	public bool[] BrakeLightsUnlocked;
	[XmlAttribute]
	public int stickerId;
	[XmlAttribute]
	public int nBrakeLightsId;


	/// <summary>
	/// Called by the formatter when reading saved data. SerializationInfo.GetValue throws when a
	/// key is missing, so data saved before a field was added cannot be read back here.
	/// </summary>
	public CarData(SerializationInfo info, StreamingContext ctxt)
	{
		isCarUnlockable = (bool)info.GetValue("isCarUnlockable", typeof(bool));
		isCarUnlocked = (bool)info.GetValue("isCarUnlocked", typeof(bool));
		
		UpgradeUnlocked = (bool[])info.GetValue("UpgradeUnlocked", typeof(bool[]));
		UpgradeEquiped = (bool[])info.GetValue("UpgradeEquiped", typeof(bool[]));
		StickerUnlocked = (bool[])info.GetValue("StickerUnlocked", typeof(bool[]));
		BrakeLightsUnlocked = (bool[])info.GetValue("BrakeLightsUnlocked", typeof(bool[]));
		stickerId = (int)info.GetValue("stickerId", typeof(int));
		nBrakeLightsId = (int)info.GetValue("nBrakeLightsId", typeof(int));
	}
	
	
	/// <summary>
	/// Both unlock flags take the same argument, so a car built here is either unlockable and
	/// unlocked or neither. Slot counts are fixed only here, at 4 upgrades, 5 stickers and 6 brake
	/// lights; arrays read back keep whatever length they were saved with.
	/// </summary>
	public CarData(bool isUnlocked) 
	{
		isCarUnlockable = isUnlocked;
		isCarUnlocked = isUnlocked;
		
		int nUpgradeCount = 4;
		UpgradeUnlocked = new bool[nUpgradeCount];
		UpgradeEquiped = new bool[nUpgradeCount];
		
		int nNumberOfStickers = 5;
		StickerUnlocked = new bool[nNumberOfStickers];
		
		int nNumberOfBrakes = 6;
		BrakeLightsUnlocked = new bool[nNumberOfBrakes];
		
		for(int i = 0 ; i < nUpgradeCount ; ++i)
		{
			UpgradeUnlocked[i] = false;
			UpgradeEquiped[i] = false;
		}
		
		for(int j = 0 ; j < nNumberOfStickers ; ++j)
		{
			StickerUnlocked[j] = false;
		}
		
		for(int k = 0 ; k < nNumberOfBrakes ; ++k)
		{
			BrakeLightsUnlocked[k] = false;
		}
		
		stickerId = 0;
		nBrakeLightsId = 0;
	}
	
	public void GetObjectData(SerializationInfo info, StreamingContext context)
	{
		info.AddValue("isCarUnlockable", isCarUnlockable, typeof(bool));
		info.AddValue("isCarUnlocked", isCarUnlocked, typeof(bool));
		
		info.AddValue("UpgradeUnlocked", UpgradeUnlocked, typeof(bool[]));
		info.AddValue("UpgradeEquiped", UpgradeEquiped, typeof(bool[]));
		info.AddValue("StickerUnlocked", StickerUnlocked, typeof(bool[]));
		info.AddValue("BrakeLightsUnlocked", BrakeLightsUnlocked, typeof(bool[]));
		info.AddValue("stickerId", stickerId, typeof(int));
		info.AddValue("nBrakeLightsId", nBrakeLightsId, typeof(int));
		
	}
	
	
	public void DebugPrint()
	{
		Debug.Log("### CarData");
		Debug.Log("### isCarUnlockable " + isCarUnlockable);
		Debug.Log("### isCarUnlocked " + isCarUnlocked);
		Debug.Log("### stickerId " + stickerId);
		Debug.Log("### nBrakeLightsId " + nBrakeLightsId);
	}
}
