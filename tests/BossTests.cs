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
		Assert.Contains("text Reward: Upgrades 01 : Engine upgrade", shows[3]);
		Assert.DoesNotContain("lwLeaderBoard.ReportScore", output);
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
	// J13: the player's car destroyed (its life at 0 through the game's damage path) ends the race in failure: the
	// end box tells it, offers Restart and Quit, and no win is saved.
	[Fact]
	public void ThePlayerCarDestroyedEndsTheRaceInFailure()
	{
		GameContext ctx = NewGame(false, false);
		Player.Commands commands = new Player.Commands(TextWriter.Null);
		Runtime.Boot("Race");
		Runtime.Frame();
		for (int i = 0; i < 300 && GameSingleton.Instance.gameState?.phase != GameState.Phase.Racing; ++i)
			Runtime.Frame();
		GameState state = GameSingleton.Instance.gameState;
		Assert.Equal(GameState.Phase.Racing, state.phase);
		// at GO, before the race loop has started (it clears the end flag as it starts)
		FF_CarGameplay car = Object.FindObjectOfType<FF_CarGameplay>();
		car.AddDamages(0.6f);
		car.AddDamages(0.6f);
		Assert.Equal(0f, car.PlayerLife);
		Runtime.Wait(10f);
		string sFailure = commands.Show();
		commands.Execute("key Return");
		Runtime.Wait(5f);
		string sEndBox = commands.Show();
		Assert.Contains("Your car is destroyed. Mission failed!", sFailure);
		Assert.Contains("text Value_PLAYERLIFE: 0%", sEndBox);
		Assert.Contains("button RestartEnd", sEndBox);
		Assert.Contains("button QuitEnd", sEndBox);
		Assert.DoesNotContain("button ContinueEnd", sEndBox);
		Assert.Equal(GameState.Phase.EndOfRace, state.phase);
		Assert.Equal(ConflictState.NEXT, ctx.GetConflictState(DifficultyLevel.EASY, 0));
	}
}
