using System.IO;
using Xunit;

public class BootTests
{
	// Logos -> Loading scene (tip, gauge, percent) -> menu in English, with the save (player name, language) made and written.
	[Fact]
	public void BootGoesThroughLoadingToTheMenuAndWritesTheSave()
	{
		string prefs = PlayerRun.NewPrefs();
		string output = PlayerRun.RunWith(prefs, null, "wait 1", "show", "wait 6", "show", "wait 8", "show", "quit");
		string[] shows = output.Split("scene: ");
		Assert.StartsWith("Logos", shows[1]);
		Assert.StartsWith("menu", shows[2]);
		Assert.Contains("text Title: Loading...", shows[2]);
		Assert.Matches("text Tip: \\w+", shows[2]);
		Assert.Matches("slider Gauge: [01]\\.\\d\\d", shows[2]);
		Assert.Matches("text Percent: \\d+%", shows[2]);
		Assert.StartsWith("menu", shows[3]);
		Assert.DoesNotContain("Loading...", shows[3]);
		Assert.Contains("text Label: Play", shows[3]);
		Assert.Contains("LangId=\"0\" Name=\"Player1\"", File.ReadAllText(prefs));
	}

	// A save that does not read (cut short, or of another format) gives way to a new save: the game still reaches the menu.
	[Fact]
	public void CorruptSaveBootsToTheMenuWithANewSave()
	{
		string prefs = PlayerRun.NewPrefs();
		File.WriteAllText(prefs, "s\tFF_SaveData\t<?xml version=\"1.0\"?><SaveData><Player\n");
		string output = PlayerRun.RunWith(prefs, null, "wait 15", "show", "quit");
		Assert.Contains("text Label: Play", output);
		Assert.Contains("Name=\"Player1\"", File.ReadAllText(prefs));
	}

	// The Loading screen hides the race info box for the menu pass and shows it again for a race (conflict, high score, star score).
	[Fact]
	public void LoadingShowsTheRaceBoxAgainAfterTheMenuPass()
	{
		string output = PlayerRun.Run("wait 7", "show", "wait 5", "click 1_Play", "wait 2", "click Solo", "wait 3", "click MapStart",
			"wait 7", "click Next", "wait 3", "show", "quit");
		string[] shows = output.Split("scene: ");
		Assert.Contains("text Title: Loading...", shows[1]);
		Assert.DoesNotContain("text Value:", shows[1]);
		Assert.StartsWith("Race", shows[2]);
		Assert.Contains("text Value: Wasteland", shows[2]);
		Assert.Contains("text Value: 6,000 pts", shows[2]);
		Assert.Contains("text Click: Touch the screen to continue", shows[2]);
	}
}
