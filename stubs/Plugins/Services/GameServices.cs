// Stand-in for the studio's sign-in and store bindings (GameCenter / Google Play achievements and leaderboards, the
// store page): no service is reached; each call is logged and reported scores are kept in memory per leaderboard.
using System.Collections.Generic;
using UnityEngine;

public static class lwGameCenterBinding
{
	public static void Init() { Debug.Log("lwGameCenterBinding.Init"); }

	public static void SubmitAchievement(string achievementId, float percentComplete)
	{
		Debug.Log("lwGameCenterBinding.SubmitAchievement " + achievementId + " " + percentComplete + "%");
	}
}

public static class lwLeaderBoard
{
	static readonly Dictionary<string, List<long>> s_scores = new Dictionary<string, List<long>>();

	public static void ReportScore(long score, string leaderboardId)
	{
		List<long> scores;
		if (!s_scores.TryGetValue(leaderboardId, out scores)) s_scores[leaderboardId] = scores = new List<long>();
		scores.Add(score);
		scores.Sort((a, b) => b.CompareTo(a));
		Debug.Log("lwLeaderBoard.ReportScore " + score + " on " + leaderboardId);
	}

	// Best first; empty for a board that got no score.
	public static IList<long> GetScores(string leaderboardId)
	{
		List<long> scores;
		return s_scores.TryGetValue(leaderboardId, out scores) ? scores.AsReadOnly() : new List<long>().AsReadOnly();
	}

	public static void ShowLeaderBoard(string leaderboardId)
	{
		Debug.Log("lwLeaderBoard.ShowLeaderBoard " + leaderboardId + ": " + string.Join(", ", GetScores(leaderboardId)));
	}
}

public static class TallariaSDKBinding
{
	public static void OpenAppStorePage(string appId) { Debug.Log("TallariaSDKBinding.OpenAppStorePage " + appId); }
}
