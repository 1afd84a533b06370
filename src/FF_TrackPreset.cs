using UnityEngine;

// This component is used to store best times in each track.
// We have as many components as tracks in the race.
// Similarly to the TrackStat component, these objects are exported as unity components so that level designers can have a clear idea of the difficulties they put in the level. 
[System.Serializable]
public class FF_TrackPreset : MonoBehaviour
{
	public int     [] m_nRaceHighScoreValue;        // Best times for each track of the current race
	public string  [] m_nRaceHighScoreName;         // Names corresponding to best times
	public int     [] m_nScoreToObtainStar;         // This array correspond to the scores needed to obtain gold, silver or bronze medail
	
	//################################################################################
	
	// This function is invoked to use presize values from editor on the game.
	public void CopyPreset (FF_TrackPreset preset)
	{
		m_nRaceHighScoreValue = preset.m_nRaceHighScoreValue;
		m_nRaceHighScoreName = preset.m_nRaceHighScoreName;
		m_nScoreToObtainStar = preset.m_nScoreToObtainStar;
	}
}
