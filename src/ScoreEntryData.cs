/*
 * Holds one score list entry, made of a name, a score and whether it belongs to the player, and
 * saves or restores it through ISerializable under keys equal to the field names.
 */
using UnityEngine;

using System;
using System.Xml.Serialization;
using System.Security.Cryptography;
using System.Runtime.Serialization;

[Serializable]
public struct ScoreEntryData : ISerializable
{
    /// <summary>
    /// With no other constructor, new entries start from the default struct: null name, score 0,
    /// flag false.
    /// </summary>
    public string sName;
    public int nScore;
    public bool bIsPlayerScore;
    public ScoreEntryData(SerializationInfo info, StreamingContext ctxt)
    {
        sName = (string)info.GetValue("sName", typeof(string));
        nScore = (int)info.GetValue("nScore", typeof(int));
        bIsPlayerScore = (bool)info.GetValue("bIsPlayerScore", typeof(bool));
    }

    public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
    {
        info.AddValue("sName", sName);
        info.AddValue("nScore", nScore);
        info.AddValue("bIsPlayerScore", bIsPlayerScore);
    }
}
