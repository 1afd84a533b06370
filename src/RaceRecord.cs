/*
 * Defines the saved race records: per-race best times and ranks for free runs, and per-difficulty,
 * per-conflict progress for the career, each written and read by hand through ISerializable.
 * TimeEntry and RankEntry wrap a single value so they can sit in arrays that FreeRunData
 * serializes under its own keys, and CareerData stores a jagged ConflictState array the same way.
 */
using UnityEngine;

using System;
using System.Xml.Serialization;
using System.Security.Cryptography;
using System.Runtime.Serialization;

[Serializable]
public struct FreeRunData : ISerializable
{
    /// <summary>
    /// Parallel arrays indexed by race; DebugPrint walks both with one index, so they must keep the
    /// same length.
    /// </summary>
    public TimeEntry [] FreeRunBestTime;
    public RankEntry [] FreeRunBestRank;
    public FreeRunData(SerializationInfo info, StreamingContext ctxt)
    {
        FreeRunBestTime = (TimeEntry[])info.GetValue("TimeArray", typeof(TimeEntry[]));
        FreeRunBestRank = (RankEntry[])info.GetValue("RankArray", typeof(RankEntry[]));
		
    }

    /// <summary>
    /// Entries start as default structs, so every race begins with time 0 and rank 0.
    /// </summary>
    public FreeRunData(int nRaceCount)
    {
        FreeRunBestTime = new TimeEntry[nRaceCount];
        FreeRunBestRank = new RankEntry[nRaceCount];
    }

    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        info.AddValue("TimeArray", FreeRunBestTime);
        info.AddValue("RankArray", FreeRunBestRank);
    }
	
	public void DebugPrint()
	{
		Debug.Log("### RaceRecord Time Array");
		for(int i = 0 ; i < FreeRunBestTime.Length ; ++i)
		{
			FreeRunBestTime[i].DebugPrint();
			FreeRunBestRank[i].DebugPrint();
		}
	}
};

[Serializable]
public struct TimeEntry : ISerializable
{
    [XmlAttribute]
    public float fTime;
    public TimeEntry(SerializationInfo info, StreamingContext ctxt)
    {
        fTime = (float)info.GetValue("fTime", typeof(float));
    }

    public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
    {
        info.AddValue("fTime", fTime);
    }

	public void DebugPrint() { Debug.Log(" ## Time : " + fTime); }
};

[Serializable]
public struct RankEntry : ISerializable
{
    [XmlAttribute]
    public int nRank;
    public RankEntry(SerializationInfo info, StreamingContext ctxt)
    {
        nRank = (int)info.GetValue("nRank", typeof(int));
    }

    public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
    {
        info.AddValue("nRank", nRank);
    }

    public void DebugPrint() { Debug.Log(" ## Rank : " + nRank); }
};

[Serializable]
public struct CareerData : ISerializable
{
	/// <summary>
	/// Indexed first by difficulty, then by conflict; rows built by the constructor hold 10
	/// conflicts each.
	/// </summary>
	public ConflictState[][] CareerConflictStates;
    public int CareerNumDifficulty;
    public int CareerNumConflict;
    public int CareerNumCurrentconflict;
    public int CareerNumCurrentdifficulty;

    public CareerData(SerializationInfo info, StreamingContext ctxt)
    {
        CareerConflictStates = (ConflictState[][])info.GetValue("CareerConflictStates", typeof(ConflictState [][]));
        CareerNumDifficulty = (int)info.GetValue("CareerNumDifficulty", typeof(int));
        CareerNumConflict = (int)info.GetValue("CareerNumConflict", typeof(int));
        CareerNumCurrentconflict = (int)info.GetValue("CareerNumCurrentconflict", typeof(int));
        CareerNumCurrentdifficulty = (int)info.GetValue("CareerNumCurrentdifficulty", typeof(int));		
    }

    /// <summary>
    /// Every conflict in every difficulty starts LOCKED except the first conflict of the first
    /// difficulty, which is NEXT. nDifficultyCount must be at least 1, or the final assignment
    /// indexes past the array. With 3 difficulties the result is 3 rows of 10: one NEXT and 29
    /// LOCKED.
    /// </summary>
    public CareerData(int nDifficultyCount)
    {
        CareerConflictStates = new ConflictState [nDifficultyCount][];
        CareerNumDifficulty = 0;
        CareerNumConflict = 0;
        CareerNumCurrentconflict = 0;
        CareerNumCurrentdifficulty = 0;
        int nConflictCount = 0;
        nConflictCount = 10;

		for(int i = 0 ; i < nDifficultyCount ; ++i)
		{
        	CareerConflictStates[i] = new ConflictState[nConflictCount];
	        for (int ii = 0; ii < nConflictCount; ++ii)
	            CareerConflictStates [i][ii] = ConflictState.LOCKED;
		}

        CareerConflictStates [0][0] = ConflictState.NEXT;

    }

    public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
    {
        // The jagged array is added whole, so each row's length is restored as saved rather than
        // fixed at 10.
        info.AddValue("CareerConflictStates", CareerConflictStates);
        info.AddValue("CareerNumDifficulty", CareerNumDifficulty);
        info.AddValue("CareerNumConflict", CareerNumConflict);
        info.AddValue("CareerNumCurrentconflict", CareerNumCurrentconflict);
        info.AddValue("CareerNumCurrentdifficulty", CareerNumCurrentdifficulty);
    }

    public void DebugPrint() { }
};
