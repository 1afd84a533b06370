/*
 * Defines the saved game state, moves it in and out of PlayerPrefs, and adds a debug component
 * that dumps shader usage. SaveData gathers car, player, free-run, career, score, option and
 * achievement parts. Its parameterless constructor and Reset both run InitArray, which builds
 * every part with default values. SaveLoad.Save writes a SaveData as UTF-8 XML text under the key
 * "FF_SaveData". Load reads that text back and falls back to a fresh SaveData when the text is
 * empty, LIMITED_VERSION is set, or deserialization fails. Each ISerializable constructor must
 * read the same string keys its GetObjectData writes.
 */
using System;
using System.IO;
using System.Xml;
using System.Text;
using System.Runtime.Serialization;
using System.Xml.Serialization;

/// <summary>
/// Score table stored as one row per track-and-difficulty pair, each row holding MAX_ENTRIES
/// entries. The constructor maps row i to track i % 10 and difficulty i / 10, so row 23 is track 3
/// at difficulty 2. Any code that looks up a score row must use the same mapping. MAX_ENTRIES is a
/// mutable static, and the constructor uses its value at call time for every row length and every
/// preset index.
/// </summary>
[Serializable]
// *** Score Data *** !
public struct ScoreData : ISerializable
{
// ********* Static *********** //
	
    public static int MAX_ENTRIES = 10;

// ********* Fields *********** //

    public ScoreEntryData[][] entries;
	
// ********* Methods *********** //
	
	// *** Serialization methods *** //
	public ScoreData(SerializationInfo info, StreamingContext ctxt)
    {
		// Reads back the array stored under "entries" by GetObjectData. If the key is renamed on
		// one side only, GetValue finds no such name and deserialization throws.
		entries = (ScoreEntryData[][]) info.GetValue("entries", typeof(ScoreEntryData[][]));
    }

    public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
    {
        info.AddValue("entries", entries);
    }
	
	// *** Constructors *** //
    public ScoreData(int nTracks, int nDifficulties)
    {
        // Sized to the configured name list, so the values ChooseValue returns can serve as
        // indexes into that list in GetRandomName. Reading Length here means the constructor needs
        // m_sScoreNameArray to be non-null.
        lwRndArray rndArray = new lwRndArray((uint)GameSingleton.Instance.config.m_sScoreNameArray.Length);

        // One row per track per difficulty: with SaveData's 10 tracks and, say, 3 difficulty
        // levels, there are 30 rows.
        int nLength = nTracks*nDifficulties;
        entries = new ScoreEntryData[nLength][];

        int nDifficulty = 0;
        for (int i = 0; i < nLength; i++)
        {
            if (rndArray != null)
            {
                // Reset at the start of every row, so each row draws its random names from a
                // freshly reset chooser.
                rndArray.Reset();
            }

            entries[i] = new ScoreEntryData[MAX_ENTRIES];
            // The track index uses a fixed 10 rather than nTracks, so the row-to-track mapping
            // holds when nTracks is 10, which is the value SaveData passes.
            FF_TrackPreset trackPreset = GameSingleton.Instance.assetHolder.GetTrackPreset(i% 10);
            // i / 10 is already integer division, so FloorToInt returns it unchanged: i = 27 gives
            // difficulty 2.
            nDifficulty =  UnityEngine.Mathf.FloorToInt(i/10);

            for (int j = 0; j < MAX_ENTRIES; j++)
            {
                // The preset name and score arrays are flat, with one block of MAX_ENTRIES per
                // difficulty: difficulty 2, slot 4 reads index 24. A non-empty preset array must
                // therefore hold at least difficulties × MAX_ENTRIES items, or this index throws.
                int index = (nDifficulty * MAX_ENTRIES) + j;

                // A preset name is used only when the array exists and that slot is not empty. In
                // every other case, including a preset with no names at all, a random name fills
                // the slot.
                if (trackPreset.m_nRaceHighScoreName != null && trackPreset.m_nRaceHighScoreName.Length != 0)
                {
                    if(trackPreset.m_nRaceHighScoreName[index] == string.Empty)
                        entries[i][j].sName = GetRandomName(rndArray);
                    else
                        entries[i][j].sName = trackPreset.m_nRaceHighScoreName[index];
                }
                else
                {
                    entries[i][j].sName = GetRandomName(rndArray);
                }

                if (trackPreset.m_nRaceHighScoreValue != null && trackPreset.m_nRaceHighScoreValue.Length != 0)
                {
                    // The generated score drops 800 per rank plus noise from Random.Range(-100,
                    // 100), whose int upper bound is exclusive. So rank 3 lands between 7500 and
                    // 7699. Neighbouring generated ranks differ by at least 601, which keeps a
                    // fully generated row in descending order.
                    if(trackPreset.m_nRaceHighScoreValue[index] > 9)               // si valeur est null ou moindre --> random
                        entries[i][j].nScore = trackPreset.m_nRaceHighScoreValue[index];
                    else
                        entries[i][j].nScore = 10000 - j * 800 + UnityEngine.Random.Range(-100, 100);
                }
                else
                {
                    entries[i][j].nScore = 10000 - j *800 + UnityEngine.Random.Range(-100,100);
                }
            }
        }
        rndArray = null;
    }
    
	// *** Private Methods *** //
	private string GetRandomName(lwRndArray rndArray)
    {
        // Returns an empty name when no name list is configured. Otherwise the chooser's value
        // indexes the list directly, so it must stay below the list length the chooser was built
        // with.
        string[] nameArray = GameSingleton.Instance.config.m_sScoreNameArray;
        if (nameArray != null)
        {
            uint value = rndArray.ChooseValue();
            return nameArray[value];
        }
        return string.Empty;
    }
	
	
	// *** Debug *** //
	
	public void DebugPrint()
    {
		UnityEngine.Debug.Log("### Score Array");
        // Each row is labelled "Track" with its row index, which combines track and difficulty as
        // in the constructor's mapping.
        for(int i = 0; i < entries.Length; i++)
        {
            UnityEngine.Debug.Log("### Track " + i + ": ");
            for (int j = 0; j < entries[i].Length; j++)
            {
                UnityEngine.Debug.Log("### " + (entries[i][j].sName) + " - " + (entries[i][j].nScore) + " - " + (entries[i][j].bIsPlayerScore));
            }
        }
	}
}

/// <summary>
/// Player settings. The XmlAttribute markings make XmlSerializer write each field as an attribute
/// of the OptionData element. The keyed ISerializable pair below covers formatter-based
/// serialization.
/// </summary>
[Serializable]
// *** Option Data *** //
public struct OptionData : ISerializable
{
	[XmlAttribute]
	public float fBgmVolume;
	[XmlAttribute]
	public float fSfxVolume;
	[XmlAttribute]
	public bool bFlightUpDownInversed;
	[XmlAttribute]
	public bool bStraightHorizon;
	[XmlAttribute]
	public float fSensitivity;
	[XmlAttribute]
	public float fQuality;
	
	// *** Serialization methods *** //
	public OptionData(SerializationInfo info, StreamingContext ctxt)
    {
        // Every key read here must match one written in GetObjectData; a missing key makes
        // GetValue throw SerializationException.
        fBgmVolume = (float)info.GetValue("fBgmVolume", typeof(float));
        fSfxVolume = (float)info.GetValue("fSfxVolume", typeof(float));
        bFlightUpDownInversed = (bool) info.GetValue("bFlightUpDownInversed", typeof(bool));
		bStraightHorizon = (bool) info.GetValue("bStraightHorizon", typeof(bool));
		fSensitivity = (float) info.GetValue("fSensitivity", typeof(float));
		fQuality = (float) info.GetValue("fQuality", typeof(float));
    }

    public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
    {
        info.AddValue("fBgmVolume", fBgmVolume);
        info.AddValue("fSfxVolume", fSfxVolume);
        info.AddValue("bFlightUpDownInversed", bFlightUpDownInversed);
        info.AddValue("bStraightHorizon", bStraightHorizon);
        info.AddValue("fSensitivity", fSensitivity);
		info.AddValue("fQuality", fQuality);
    }
	
	// *** Constructors *** //
	public OptionData(float bgmValue, float sfxValue, bool bFlightUpDownInversed, bool bStraightHorizon, float fSensitivity, float fQuality)
	{
		this.fBgmVolume = bgmValue;
		this.fSfxVolume = sfxValue;
        this.bFlightUpDownInversed = bFlightUpDownInversed;
		this.bStraightHorizon = bStraightHorizon;
		this.fSensitivity = fSensitivity;
		this.fQuality = fQuality;
	}
	
	// *** Debug *** //
	public void DebugPrint()
	{		
		// Logs only the two volumes and the inversion flag; horizon, sensitivity and quality are
		// not printed.
		UnityEngine.Debug.Log("### fBgmVolume : " + fBgmVolume + " ## fSfxVolume : " + fSfxVolume + " ## bFlightUpDownInversed : " + bFlightUpDownInversed);        
	}
	
	/// <summary>
	/// Restores only the two volumes and the inversion flag. The volumes go to 1.0 and 0.8, not the
	/// 0.5 each that InitArray uses. Horizon, sensitivity and quality keep their current values.
	/// </summary>
	public void Reset()
    {
        fBgmVolume = 1.0f;
        fSfxVolume = 0.8f;
		bFlightUpDownInversed = false;
    }
	
}

/// <summary>
/// Achievement counters and records, serialized the same two ways as OptionData: XmlAttribute
/// fields for XmlSerializer and a keyed ISerializable pair.
/// </summary>
[Serializable]
// *** SUCCESS *** //
public struct SuccessData : ISerializable
{
	[XmlAttribute]
	public int nFinishedCareerStarCount;
	[XmlAttribute]
	public int nBoughtCarCount;	
	[XmlAttribute]
	public int nBoughtUpgradeCount;		
	[XmlAttribute]
	public int nBoughtTuningCount;
	[XmlAttribute]
	public int nMaximumCash;		
	[XmlAttribute]
	public int nFreeRunWonRaceCount;
	[XmlAttribute]
	public float fMaxDriftDistance;						
	[XmlAttribute]
	public float fMaxAirDistance;
	[XmlAttribute]
	public int nSmokedCarCount;								
	[XmlAttribute]
	public int nDodgedCarCount;
	[XmlAttribute]
	public float fMaxBackTrackDuration;						
	[XmlAttribute]
	public float fMaxHighSpeedTime;
	[XmlAttribute]
	public int nCrashCount;
	[XmlAttribute]
	public int nArrivedFirstOneCount;					
	[XmlAttribute]
	public int nArrivedLastOneCount;	
	[XmlAttribute]
	public int nPoliceWithoutAccidentCount;					
	[XmlAttribute]
	public float fMaxUsedBoost;
	[XmlAttribute]
	public float fTotalUsedBoost;
	
	// les stats // 	
	
	[XmlAttribute]
	public float fTotalDistance;
	[XmlAttribute]
	public float fDriftDistance;
	[XmlAttribute]
	public float fAirDistance;
	[XmlAttribute]
	public int nTruckBonusCount;
	[XmlAttribute]
	public float fMinEarlyTime;						
	[XmlAttribute]
	public float fMaxEarlyTime;
	
	// *** Serialization methods *** //
	public SuccessData(SerializationInfo info, StreamingContext ctxt)
    {
		// Each key must match one written by GetObjectData. Adding a field means adding it here,
		// in GetObjectData and in DebugPrint together.
		nFinishedCareerStarCount = (int) info.GetValue("nFinishedCareerStarCount", typeof(int));
		nBoughtCarCount = (int) info.GetValue("nBoughtCarCount", typeof(int));
        nBoughtUpgradeCount = (int) info.GetValue("nBoughtUpgradeCount", typeof(int));
		nBoughtTuningCount = (int)info.GetValue("nBoughtTuningCount", typeof(int));
		nMaximumCash = (int) info.GetValue("nMaximumCash", typeof(int));
		nFreeRunWonRaceCount = (int) info.GetValue("nFreeRunWonRaceCount", typeof(int));       
		fMaxDriftDistance = (float) info.GetValue("fMaxDriftDistance", typeof(float));								
		fMaxAirDistance = (float) info.GetValue("fMaxAirDistance", typeof(float));                
		nSmokedCarCount = (int) info.GetValue("nSmokedCarCount", typeof(int));
		nDodgedCarCount = (int) info.GetValue("nDodgedCarCount", typeof(int));
		fMaxBackTrackDuration = (float) info.GetValue("fMaxBackTrackDuration", typeof(float));								
		fMaxHighSpeedTime = (float) info.GetValue("fMaxHighSpeedTime", typeof(float));
		nCrashCount = (int) info.GetValue("nCrashCount", typeof(int)); 
        nArrivedFirstOneCount = (int)info.GetValue("nArrivedFirstOneCount", typeof(int));
		nArrivedLastOneCount = (int)info.GetValue("nArrivedLastOneCount", typeof(int));
		nPoliceWithoutAccidentCount = (int)info.GetValue("nPoliceWithoutAccidentCount", typeof(int));
		fMaxUsedBoost = (float)info.GetValue("fMaxUsedBoost", typeof(float));
		fTotalUsedBoost = (float) info.GetValue("fTotalUsedBoost", typeof(float)); 
		
		fTotalDistance = (float) info.GetValue("fTotalDistance", typeof(float));								
		fDriftDistance = (float) info.GetValue("fDriftDistance", typeof(float));                
		fAirDistance = (float) info.GetValue("fAirDistance", typeof(float));
		nTruckBonusCount = (int) info.GetValue("nTruckBonusCount", typeof(int));
		fMinEarlyTime = (float) info.GetValue("fMinEarlyTime", typeof(float));								
		fMaxEarlyTime = (float) info.GetValue("fMaxEarlyTime", typeof(float));
    }
	
    public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
    {
		info.AddValue("nFinishedCareerStarCount", nFinishedCareerStarCount);
		info.AddValue("nBoughtCarCount", nBoughtCarCount);
        info.AddValue("nBoughtUpgradeCount", nBoughtUpgradeCount);
        info.AddValue("nBoughtTuningCount", nBoughtTuningCount);
		info.AddValue("nMaximumCash", nMaximumCash);
		info.AddValue("nFreeRunWonRaceCount", nFreeRunWonRaceCount); 
		info.AddValue("fMaxDriftDistance", fMaxDriftDistance);
		info.AddValue("fMaxAirDistance", fMaxAirDistance);
        info.AddValue("nSmokedCarCount", nSmokedCarCount);
        info.AddValue("nDodgedCarCount", nDodgedCarCount);
        info.AddValue("fMaxBackTrackDuration", fMaxBackTrackDuration);
        info.AddValue("fMaxHighSpeedTime", fMaxHighSpeedTime);
        info.AddValue("nCrashCount", nCrashCount);
        info.AddValue("nArrivedFirstOneCount", nArrivedFirstOneCount);
        info.AddValue("nArrivedLastOneCount", nArrivedLastOneCount);
        info.AddValue("nPoliceWithoutAccidentCount", nPoliceWithoutAccidentCount);
        info.AddValue("fMaxUsedBoost", fMaxUsedBoost);
        info.AddValue("fTotalUsedBoost", fTotalUsedBoost);
		info.AddValue("fTotalDistance", fTotalDistance);
		info.AddValue("fDriftDistance", fDriftDistance);
        info.AddValue("fAirDistance", fAirDistance);
        info.AddValue("nTruckBonusCount", nTruckBonusCount);
        info.AddValue("fMinEarlyTime", fMinEarlyTime);
        info.AddValue("fMaxEarlyTime", fMaxEarlyTime);
    }
	
	// *** Constructors *** //
	public SuccessData(bool bAreAllUnlocked)
    {	   
	   // true fills every field with the preset values below, and false starts them at zero. The
	   // one exception is fMinEarlyTime, which starts at 10 when false and 0.1 when true.
	   // InitArray passes false.
	   nFinishedCareerStarCount = (bAreAllUnlocked==true)? 3 : 0;
       nBoughtCarCount = (bAreAllUnlocked==true)? 4 : 0;
       nBoughtUpgradeCount = (bAreAllUnlocked==true)? 60 : 0;
       nBoughtTuningCount = (bAreAllUnlocked==true)? 5 : 0;
       nMaximumCash = (bAreAllUnlocked==true)? 10000000 : 0;
       nFreeRunWonRaceCount = (bAreAllUnlocked==true)? 10 : 0;
       fMaxDriftDistance = (bAreAllUnlocked==true)? 500 : 0;
       fMaxAirDistance = (bAreAllUnlocked==true)? 1000 : 0;
       nSmokedCarCount = (bAreAllUnlocked==true)? 25 : 0;
       nDodgedCarCount = (bAreAllUnlocked==true)? 250 : 0;
       fMaxBackTrackDuration = (bAreAllUnlocked==true)? 15 : 0;
       fMaxHighSpeedTime = (bAreAllUnlocked==true)? 15 : 0;
       nCrashCount = (bAreAllUnlocked==true)? 25 : 0;
       nArrivedFirstOneCount = (bAreAllUnlocked==true)? 25 : 0;
       nArrivedLastOneCount = (bAreAllUnlocked==true)? 3 : 0;
       nPoliceWithoutAccidentCount = (bAreAllUnlocked==true)? 25 : 0;
       fMaxUsedBoost = (bAreAllUnlocked==true)? 10 : 0;
       fTotalUsedBoost = (bAreAllUnlocked==true)? 100 : 0;
	   
	   fTotalDistance = (bAreAllUnlocked==true)? 20000 : 0;
	   fDriftDistance = (bAreAllUnlocked==true)? 20000 : 0;
	   fAirDistance = (bAreAllUnlocked==true)? 10000 : 0;
	   nTruckBonusCount = (bAreAllUnlocked==true)? 30 : 0;
	   fMinEarlyTime = (bAreAllUnlocked==true)? 0.1f : 10;
	   fMaxEarlyTime = (bAreAllUnlocked==true)? 10 : 0;
    }
	
	// *** Debug *** //
	public void DebugPrint()
	{		
		UnityEngine.Debug.Log("###--------------------------------------------- SUCCESS");
		UnityEngine.Debug.Log("### nFinishedCareerStarCount : " + nFinishedCareerStarCount);
		UnityEngine.Debug.Log("### nBoughtCarCount : " + nBoughtCarCount);
        UnityEngine.Debug.Log("### nBoughtUpgradeCount : " + nBoughtUpgradeCount);
        UnityEngine.Debug.Log("### nBoughtTuningCount : " + nBoughtTuningCount);
		UnityEngine.Debug.Log("### nMaximumCash : " + nMaximumCash);
		UnityEngine.Debug.Log("### nFreeRunWonRaceCount : " + nFreeRunWonRaceCount);
		UnityEngine.Debug.Log("### fMaxDriftDistance : " + fMaxDriftDistance);
		UnityEngine.Debug.Log("### fMaxAirDistance : " + fMaxAirDistance);
		UnityEngine.Debug.Log("### nSmokedCarCount : " + nSmokedCarCount);
		UnityEngine.Debug.Log("### nDodgedCarCount : " + nDodgedCarCount);
		UnityEngine.Debug.Log("### fMaxBackTrackDuration : " + fMaxBackTrackDuration);
		UnityEngine.Debug.Log("### fMaxHighSpeedTime : " + fMaxHighSpeedTime);
		UnityEngine.Debug.Log("### nCrashCount : " + nCrashCount);
        UnityEngine.Debug.Log("### nArrivedFirstOneCount : " + nArrivedFirstOneCount);
        UnityEngine.Debug.Log("### nArrivedLastOneCount : " + nArrivedLastOneCount);
        UnityEngine.Debug.Log("### nPoliceWithoutAccidentCount : " + nPoliceWithoutAccidentCount);
		UnityEngine.Debug.Log("### fMaxUsedBoost : " + fMaxUsedBoost);
		UnityEngine.Debug.Log("### fTotalUsedBoost : " + fTotalUsedBoost);
		UnityEngine.Debug.Log("### fTotalDistance : " + fTotalDistance);
		UnityEngine.Debug.Log("### fDriftDistance : " + fDriftDistance);
		UnityEngine.Debug.Log("### fAirDistance : " + fAirDistance);
		UnityEngine.Debug.Log("### nTruckBonusCount : " + nTruckBonusCount);
		UnityEngine.Debug.Log("### fMinEarlyTime : " + fMinEarlyTime);
		UnityEngine.Debug.Log("### fMaxEarlyTime : " + fMaxEarlyTime);
		
		UnityEngine.Debug.Log("###--------------------------------------------- SUCCESS");
	}
}

/// <summary>
/// Root object of the save. InitArray builds all of its parts. Load creates fresh saves through the
/// parameterless constructor, which XmlSerializer also needs to create the object when reading XML.
/// </summary>
[Serializable]
// *** Save Data *** //
public class SaveData : ISerializable
{

    // *** Static *** //
	public static string DEFAULT_PLAYER_NAME = "Player1";

    //*** Public ***//
    public CarData[] carsData;
    public PlayerData playerData;
    public FreeRunData freeRun;
	public CareerData careerData;   
	public ScoreData scoreData;
    public OptionData optionData;
	public SuccessData successData;
	
	// *** Constructors *** //
	public SaveData()
    {
	   InitArray();
	}
	
	// *** Serialization methods *** //
	public SaveData(SerializationInfo info, StreamingContext ctxt)
    {
		// If any part is missing from the stream, Reset rebuilds every part with defaults instead
		// of letting the exception escape. Parts already read are discarded.
		try
		{
			carsData = (CarData[]) info.GetValue("carsData", typeof(CarData[]));
			playerData = (PlayerData) info.GetValue("playerData", typeof(PlayerData));
			freeRun = (FreeRunData) info.GetValue("freeRun", typeof(FreeRunData));
			careerData = (CareerData) info.GetValue("careerData", typeof(CareerData));
			scoreData = (ScoreData) info.GetValue("scoreData", typeof(ScoreData));
			optionData = (OptionData) info.GetValue("optionData", typeof(OptionData));
			successData = (SuccessData) info.GetValue("successData", typeof(SuccessData));
		}
		catch(SerializationException)
		{
			Reset();
		}
    }

    public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
    {
        // Each value is added with its declared type. The keys must match the ones the
        // deserializing constructor reads.
        info.AddValue("carsData", carsData, typeof(CarData[]));
        info.AddValue("playerData", playerData, typeof(PlayerData));
        info.AddValue("freeRun", freeRun, typeof(FreeRunData));
        info.AddValue("careerData", careerData, typeof(CareerData));
        info.AddValue("scoreData", scoreData, typeof(ScoreData));
        info.AddValue("optionData", optionData, typeof(OptionData));
        info.AddValue("successData", successData, typeof(SuccessData));
    }
	
	// *** Public Methods *** //
	 public void InitArray()
	{
        // AssetHolder supplies the track count for the free-run data.
        AssetHolder assetHolder = AssetHolder.get();

		carsData = new CarData[GameContext.CAR_COUNT];

		for(int i = 0; i < GameContext.CAR_COUNT; i++)
		{
			// Only car 0 is built with true; every other car gets false.
			carsData[i] = new CarData((i < 1));
		}
		
		// Starts with zero in the three numeric slots and the default player name.
		playerData = new PlayerData(0, 0, DEFAULT_PLAYER_NAME, 0);
		freeRun = new FreeRunData(assetHolder.GetTrackCount());

		careerData = new CareerData((int)DifficultyLevel.Count);
		
		// The 10 tracks passed here match the fixed 10 in ScoreData's row-to-track mapping. That
		// constructor also reads presets and names through GameSingleton, so the singleton and its
		// asset holder must be ready before a SaveData is created.
		scoreData = new ScoreData(10, (int)DifficultyLevel.Count);
		// Default options: both volumes 0.5, inversion off, horizon on, sensitivity 0.5 and
		// quality 0.25.
		optionData = new OptionData(0.5f, 0.5f, false, true, 0.5f, 0.25f);
		successData = new SuccessData(false);
	}
	
	/// <summary>
	/// Rebuilds every part through InitArray, so nothing from the previous state survives.
	/// </summary>
	public void Reset()
    {
        InitArray();
    }
	
	// *** Debug *** //
    public void DebugPrintSaveData()
    {
        UnityEngine.Debug.Log("####################### Save Data ##########################");
		
        
		// Prints each part except carsData.
		playerData.DebugPrint();
		freeRun.DebugPrint();
		careerData.DebugPrint();
		scoreData.DebugPrint();
		optionData.DebugPrint();
		 successData.DebugPrint();
        
        UnityEngine.Debug.Log("############################################################");
    }

}

// *** SAVE LOAD *** //
public class SaveLoad 
{

	/// <summary>
	/// Cuts the last five characters off the application data path. The next line drops the last
	/// path segment of what remains and appends the file name. For example, a data path of
	/// /a/b/App/Data gives /a/b/Documents/FF_SaveData.dat. If no '/' is left after the trim,
	/// LastIndexOf returns -1 and Substring throws during type initialization.
	/// </summary>
	public static string s_currentFilePathTmp = UnityEngine.Application.dataPath.Substring(0, UnityEngine.Application.dataPath.Length - 5);
	public static string s_currentFilePath = (s_currentFilePathTmp.Substring(0, s_currentFilePathTmp.LastIndexOf('/'))) + "/Documents/FF_SaveData.dat";
	
	// *** Methods *** //
	public static void Save(SaveData data)
    {
        string XMLStr = null;

        // The XML is built in memory as UTF-8 bytes, then turned into a string, since SetString
        // takes text. Load reverses each step with the same key and encoding.
        MemoryStream stream = new MemoryStream();
        XmlSerializer serializer = new XmlSerializer(typeof(SaveData));
        XmlTextWriter xmlWriter = new XmlTextWriter((stream), System.Text.Encoding.UTF8);        
        serializer.Serialize(xmlWriter, data);

        // BaseStream is the MemoryStream the writer was created over, and ToArray reads the bytes
        // written into it.
        stream = (MemoryStream)xmlWriter.BaseStream;
        XMLStr = UTF8ByteArrayToString(stream.ToArray());
             
        UnityEngine.PlayerPrefs.SetString("FF_SaveData", XMLStr);
    }

    public static SaveData Load()
    {
        SaveData sData = null;        
        
        // GetString returns an empty string when the key is absent, which sends a first run down
        // the fresh-save path.
        string save = UnityEngine.PlayerPrefs.GetString("FF_SaveData");
        // LIMITED_VERSION discards any stored text, so every load builds a fresh SaveData.
        if (GameContext.LIMITED_VERSION)
            save = string.Empty;

        if (!string.IsNullOrEmpty(save))
        {
            XmlSerializer serialize = new XmlSerializer(typeof(SaveData));
            MemoryStream stream = new MemoryStream(StringToUTF8ByteArray(save));
            XmlTextReader reader = new XmlTextReader(stream);
            // The reader reports only significant whitespace. With XmlResolver set to null, it
            // resolves no external resources referenced by the stored text.
            reader.WhitespaceHandling = WhitespaceHandling.Significant;
            reader.Normalization = true;
            reader.XmlResolver = null;

            try
            {
                // XmlSerializer reports malformed or mismatched XML as InvalidOperationException.
                // That case becomes null and is replaced below, while other exception types
                // propagate to the caller.
                sData = (SaveData)serialize.Deserialize(reader);
            }
            catch (System.InvalidOperationException)
            {
                sData = null; // corrupt or older save: a new one is made below
            }
        }
        else
        {
            // With no stored text, a fresh save is built without logging the warning.
            sData = new SaveData();
        }

        if (sData == null)
        {
            // Reached only when deserialization threw InvalidOperationException or returned null.
            UnityEngine.Debug.LogWarning("Savedata loading failed creating new one");

            sData = new SaveData();
        }

        return sData;
    }
	
	/// <summary>
	/// Decodes bytes as UTF-8. StringToUTF8ByteArray is its inverse, and Save and Load rely on that
	/// round trip.
	/// </summary>
	public static string UTF8ByteArrayToString(byte[] characters)
    {
        UTF8Encoding encoding = new UTF8Encoding();
        string constructedString = encoding.GetString(characters);
 
        return (constructedString);
    }
    
 
	public static byte[] StringToUTF8ByteArray(string pXmlString)
    {
		UTF8Encoding encoding = new UTF8Encoding();
		byte[] byteArray = encoding.GetBytes(pXmlString);
 
		return byteArray;
    }

}

// *** SHADER LISTER *** //
public class ShaderLister : UnityEngine.MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
        // Each F5 press rewrites the whole dump.
        if (UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.F5))
        {
            DumpShaderList();
        }
    }

    private void DumpShaderList()
    {
        // Created relative to the current working directory, replacing any earlier file of that
        // name.
        System.IO.StreamWriter sw = System.IO.File.CreateText("ShaderList.txt");

        sw.WriteLine("##################################################################");
        sw.WriteLine("Digest ShaderList :");

        // FindObjectsOfTypeAll returns every loaded renderer, including inactive ones, not only
        // those active in the scene.
        UnityEngine.Renderer[] renderers = UnityEngine.Resources.FindObjectsOfTypeAll(typeof(UnityEngine.Renderer)) as UnityEngine.Renderer[];

        // The set holds each shader name once for the first section. The dictionary maps each
        // shader to "object --> material" lines for the second section.
        System.Collections.Generic.HashSet<string> shaderList = new System.Collections.Generic.HashSet<string>();
        System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> shaderUsageList = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>>();

        int nMaterials = 0;
        string tmpName = null;

        foreach (UnityEngine.Renderer renderer in renderers)
        {
            nMaterials = renderer.sharedMaterials.Length;

            if (nMaterials > 0)
            {
                for (int j = 0; j < nMaterials; j++)
                {
                    tmpName = null;
                    // An empty material slot or a material without a shader throws here and is
                    // skipped, leaving tmpName null.
                    try
                    {
                        tmpName = renderer.sharedMaterials[j].shader.name;
                    }
                    catch
                    { }

                    if (tmpName != null)
                    {
                        shaderList.Add(tmpName);

                        System.Collections.Generic.List<string> meshList = null;

                        shaderUsageList.TryGetValue(tmpName, out meshList);

                        if (meshList != null)
                        {
                            meshList.Add(renderer.gameObject.name + " --> " + renderer.sharedMaterials[j].name);
                        }
                        else
                        {
                            meshList = new System.Collections.Generic.List<string>();
                            meshList.Add(renderer.gameObject.name + " --> " + renderer.sharedMaterials[j].name);
                            shaderUsageList.Add(tmpName, meshList);
                        }
                    }
                }
            }
            else
            {
                // A renderer with no entries in sharedMaterials falls back to its single
                // sharedMaterial, which is checked for null before use.
                tmpName = (renderer.sharedMaterial != null) ? renderer.sharedMaterial.shader.name : null;

                if (tmpName != null)
                {
                    shaderList.Add(tmpName);

                    System.Collections.Generic.List<string> meshList = null;

                    shaderUsageList.TryGetValue(tmpName, out meshList);

                    if (meshList != null)
                    {
                        meshList.Add(renderer.gameObject.name + " --> " + renderer.sharedMaterial.name);
                    }
                    else
                    {
                        meshList = new System.Collections.Generic.List<string>();
                        meshList.Add(renderer.gameObject.name + " --> " + renderer.sharedMaterial.name);
                        shaderUsageList.Add(tmpName, meshList);
                    }
                }
            }
        }

        // Shader List //
        foreach (string name in shaderList)
        {
            sw.WriteLine(name);
        }
        sw.WriteLine("##################################################################");
        sw.WriteLine("Renderers Shader Usage :");

        // Set and dictionary enumeration order is not guaranteed, so the listing order can differ
        // between runs.
        foreach (var kv in shaderUsageList)
        {
            sw.WriteLine(kv.Key);
            foreach (string name in kv.Value)
            {
                sw.WriteLine(" - " + name);
            }
        }

        sw.WriteLine("##################################################################");
        sw.Close();
    }
}
