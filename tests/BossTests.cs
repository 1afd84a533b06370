using System.IO;
using UnityEngine;
using Xunit;

public class BossTests
{
	// J13: a race on the first conflict reaches the boss at the finish line; the boss fights, escapes, and the end
	// box shows the score parts and the total; the win (a star over the threshold) and the top-10 entry are saved,
	// the first star's reward is offered, and Continue leads back with the next conflict selected. The Android
	// build reports no leaderboard score (the report is the iPhone build's).
	[Fact]
	public void ARaceEndsWithTheBossEscapingAndIsScoredAndSaved()
	{
		string prefs = PlayerRun.NewPrefs();
		string output = PlayerRun.RunWith(prefs, "Race", "wait 3", "key Return", "press Gun", "wait 90", "show", "key Return",
			"wait 5", "show", "click Next", "show", "click Equip", "click Continue", "wait 3", "quit");
		string[] shows = output.Split("scene: ");
		Assert.Contains("Boss appears at the finish line", output);
		Assert.Contains("Boss escapes", output);
		Assert.Contains("text Message: The raider escapes into the dust!", shows[1]);
		Assert.Matches("text Score_PLAYERLIFE: [\\d,]+ pts", shows[2]);
		Assert.Contains("text Value_DISTANCE: 100%", shows[2]);
		Assert.Matches("text Value_ENEMIES: [1-9]", shows[2]);	// the counts beside the points
		Assert.Matches("text Value_BONUS: [1-9]", shows[2]);
		Assert.Matches("text Total: [\\d,]+ pts", shows[2]);
		Assert.Contains("button Next", shows[2]);
		Assert.Contains("text Reward: Upgrades 01 : Rims upgrade", shows[3]);
		Assert.DoesNotContain("lwLeaderBoard.ReportScore", output);
		Assert.Contains("ASE_ChartBoost.ShowInterstitial AfterScore: shown and closed", output);
		string save = File.ReadAllText(prefs);
		Assert.Contains("<ArrayOfConflictState><ConflictState>STAR</ConflictState><ConflictState>NEXT</ConflictState>", save);
		Assert.Contains("<sName>Player1</sName>", save);
		Assert.Contains("<CareerNumCurrentconflict>1</CareerNumCurrentconflict>", save);
	}

	// The game's singleton and save, in this process, on a fresh save, on the first conflict; with a race state
	// that has ended (not started: no frame runs while it is there).
	static GameContext NewGame(bool bRaceEnded, bool bBossEscaped)
	{
		System.Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", PlayerRun.NewPrefs());
		Player.Content.Register();
		Runtime.Reset();
		GameContext ctx = GameSingleton.Instance.context;
		if (bRaceEnded)
		{
			GameSingleton.Instance.gameState = new GameObject("GameState").AddComponent<GameState>();
			GameSingleton.Instance.gameState.m_bEndOfRace = true;
		}
		ctx.isBossEscaped = bBossEscaped;
		ctx.selectedConflict = 0;
		ctx.m_difficulty = DifficultyLevel.EASY;
		return ctx;
	}

	// A race ends in a win only with the boss escaped; the win is a star from the track preset's threshold on,
	// opens the next conflict (after the tenth, the first of the next difficulty), and a star is never lost again.
	[Fact]
	public void WinOrStarAgainstTheThreshold()
	{
		GameContext ctx = NewGame(true, false);
		int nStar = ctx.GetScoreToObtainStar(0, 0);
		ctx.UpdateStarWin(nStar * 2);
		Assert.Equal(ConflictState.NEXT, ctx.GetConflictState(DifficultyLevel.EASY, 0));

		ctx.isBossEscaped = true;
		ctx.UpdateStarWin(nStar - 1);
		Assert.Equal(ConflictState.WIN, ctx.GetConflictState(DifficultyLevel.EASY, 0));
		Assert.Equal(ConflictState.NEXT, ctx.GetConflictState(DifficultyLevel.EASY, 1));
		Assert.Equal(0, ctx.GetPlayerStarCount());

		ctx.UpdateStarWin(nStar);
		Assert.Equal(ConflictState.STAR, ctx.GetConflictState(DifficultyLevel.EASY, 0));
		ctx.UpdateStarWin(0);
		Assert.Equal(ConflictState.STAR, ctx.GetConflictState(DifficultyLevel.EASY, 0));
		Assert.Equal(1, ctx.GetPlayerStarCount());

		ctx.selectedConflict = 9;
		ctx.UpdateStarWin(0);
		Assert.Equal(ConflictState.WIN, ctx.GetConflictState(DifficultyLevel.EASY, 9));
		Assert.Equal(ConflictState.NEXT, ctx.GetConflictState(DifficultyLevel.NORMAL, 0));
		Assert.Equal(1, ctx.GetCareerDifficulty());
	}

	// A score enters the top 10 only above its lowest entry, which it replaces; the table stays best first, and the
	// player's total is the sum of his best entries.
	[Fact]
	public void TopTenReplacesTheLowestAndStaysInOrder()
	{
		GameContext ctx = NewGame(true, true);
		int nLow = ctx.GetLowScoreConflict(0, 0);
		int nHigh = ctx.GetHighScoreConflict(0, 0);
		ctx.AddScoreData(0, 0, "Low", nLow);
		Assert.Equal(nLow, ctx.GetLowScoreConflict(0, 0));
		Assert.Equal(0, ctx.GetCareerMaxScoreValue());

		int nMiddle = (nLow + nHigh) / 2;
		ctx.AddScoreData(0, 0, "Mid", nMiddle);
		ctx.AddScoreData(0, 0, "Top", nHigh + 1);
		ctx.UpdateTotalPlayerScore();
		ScoreEntryData[] table = ctx.GetSaveGame().scoreData.entries[0];
		Assert.Equal(10, table.Length);
		Assert.Equal("Top", table[0].sName);
		Assert.True(table[0].bIsPlayerScore);
		for (int i = 1; i < table.Length; ++i)
			Assert.True(table[i - 1].nScore >= table[i].nScore);
		Assert.Contains(table, e => e.sName == "Mid" && e.nScore == nMiddle);
		Assert.True(table[9].nScore > nLow);
		Assert.Equal(nHigh + 1, ctx.GetCareerMaxScoreValue());
	}

	// Continue on the end box goes on to the next conflict; after the tenth, to the next difficulty's first
	// conflict through the final cut scene.
	[Fact]
	public void ContinueAfterTheTenthConflictPlaysTheEnding()
	{
		GameContext ctx = NewGame(false, true);
		ctx.selectedConflict = 9;
		FF_Hud hud = ((GameObject)Object.Instantiate(AssetHolder.get().Hud_Prefab)).GetComponent<FF_Hud>();
		Runtime.Frame();
		hud.Continue(hud.ContinueButtonEndMenu);
		Runtime.Wait(3f);
		Assert.Equal("CutScene_Fin", Application.loadedLevelName);
		Assert.Equal(0, ctx.selectedConflict);
		Assert.Equal(DifficultyLevel.NORMAL, ctx.m_difficulty);
		Assert.Equal(1, ctx.GetCareerCurrentDifficulty());
	}
	// J13: the player's car destroyed in play (a save at the hard difficulty: the enemies' shots and mines) ends the race
	// in failure: the end box tells it, offers Restart and Quit, and no win is saved.
	[Fact]
	public void ThePlayerCarDestroyedEndsTheRaceInFailure()
	{
		string prefs = PlayerRun.NewPrefs();
		PlayerRun.RunWith(prefs, "Race", "wait 3", "quit");
		PlayerRun.EditSave(prefs, "<CareerNumCurrentdifficulty>0<", "<CareerNumCurrentdifficulty>2<");
		string output = PlayerRun.RunWith(prefs, "Race", "wait 3", "key Return", "wait 60", "show", "key Return", "wait 5", "show", "quit");
		string[] shows = output.Split("scene: ");
		Assert.Contains("the player car is destroyed", output);
		Assert.Contains("Your car is destroyed. Mission failed!", shows[1]);
		Assert.Contains("text Value_PLAYERLIFE: 0%", shows[2]);
		Assert.Contains("button RestartEnd", shows[2]);
		Assert.Contains("button QuitEnd", shows[2]);
		Assert.DoesNotContain("button Continue", shows[2]);
		Assert.DoesNotMatch("<ConflictState>(WIN|STAR)<", File.ReadAllText(prefs));
	}

	// J13: steady fire on the boss brings it down: its score counts among the enemies' in the end box.
	[Fact]
	public void SteadyFireKillsTheBoss()
	{
		string output = PlayerRun.RunWith(PlayerRun.NewPrefs(), "Race", "wait 3", "key Return", "wait 24", "press Gun", "wait 20",
			"key Return", "wait 5", "show", "quit");
		Assert.Matches("text Score_ENEMIES: [3-9],\\d{3} pts", output);
	}

	// J13: a car flying over the finish line (the fly button held) meets the boss there, and the race ends.
	[Fact]
	public void AFlownFinishBringsTheBoss()
	{
		string output = PlayerRun.RunWith(PlayerRun.NewPrefs(), "Race", "wait 3", "key Return", "wait 21", "press FlyUp", "wait 12",
			"unpress FlyUp", "wait 30", "show", "quit");
		Assert.Contains("Boss appears at the finish line", output);
		Assert.Contains("text Message: The raider escapes into the dust!", output);
	}
}
