/*
 * Goal pairs a race goal type with a target value and builds readable text for it. It looks up a
 * localized template from lwLangManager and replaces "%val%" with the formatted value. RaceConfig
 * is a component that stores a race's settings in the Inspector: tracks, difficulty, level,
 * infringement threshold, star bounties, goal arrays for three star tiers, and a traffic factor.
 */
using UnityEngine;
using System;

[Serializable]
public class Goal {
	public RaceGoal goal;
	public float value;
	
	public Goal(){
	}
	
	public string GetDescription(){
		lwLangManager lang = lwLangManager.GetInstance();
		
		switch(goal){
		case RaceGoal.Ranking:
			// float.ToString follows the current culture, so the decimal separator can change
			// between locales.
			return lang.GetString("str_menu_GRanking").Replace("%val%", value.ToString());
		
		case RaceGoal.RaceTime: {
			// The value is in seconds and this takes its hundredths. For 83.456, Floor(8345.6) is
			// 8345, % 100 gives 45, seconds 83 becomes 1 minute 23, and the result is "01:23.45".
			int miliseconds = ((int)Mathf.Floor(value*100.0f))%100;
			int seconds = (int)Mathf.Floor(value);
			int minutes = seconds/60;
			seconds %= 60;
			
			string time =  string.Format("{0:00}:{1:00}.{2:00}", minutes, seconds, miliseconds);
			return lang.GetString("str_menu_GRaceTime").Replace("%val%", time);
		}		
		
		
		case RaceGoal.MaxCrashCount:
			return lang.GetString("str_menu_GMaxCrash").Replace("%val%", value.ToString());
		
		case RaceGoal.TotalDriftCash:
			return lang.GetString("str_menu_GTotDrift").Replace("%val%", value.ToString());
		
		case RaceGoal.TotalJumpCash:
			return lang.GetString("str_menu_GTotJump").Replace("%val%", value.ToString());
		
		case RaceGoal.TotalTruckCount:
			return lang.GetString("str_menu_GTotTruck").Replace("%val%", value.ToString());
		
		case RaceGoal.TotalSmokeCash:
			return lang.GetString("str_menu_GTotSmoke").Replace("%val%", value.ToString());
		
		case RaceGoal.TotalStickCash:
			return lang.GetString("str_menu_GTotStick").Replace("%val%", value.ToString());
		
		case RaceGoal.TotalDodgeCash:
			return lang.GetString("str_menu_GTotDodge").Replace("%val%", value.ToString());
		
		case RaceGoal.SingleDriftCash:
			return lang.GetString("str_menu_GSinDrift").Replace("%val%", value.ToString());
		
		case RaceGoal.SingleJumpCash:
			return lang.GetString("str_menu_GSinJump").Replace("%val%", value.ToString());
		
		case RaceGoal.TotalCash:
			return lang.GetString("str_menu_GTotCash").Replace("%val%", value.ToString());
		
		case RaceGoal.PoliceWithoutCrash:
			return lang.GetString("str_menu_GPolice").Replace("%val%", value.ToString());
		}
		
		// Any goal type with no case above gets an empty description.
		return string.Empty;
	}
}


[AddComponentMenu("Crazy Cars/Race Config")]
public class RaceConfig : MonoBehaviour 
{	
	// Configuration variables
	public TrackID[] tracks;
	public DifficultyLevel difficulty;
	public int level;
	public float infringementThreshold;
	public int[] StarBountyArray;
	
	public Goal[] Star1Goals;
	public Goal[] Star2Goals;
	public Goal[] Star3Goals;
	
	/// <summary>
	/// Defaults to 1.0 unless it is changed in the Inspector.
	/// </summary>
	public float trafficFactor = 1.0f;
}
