// The menu jobs (J2-J8, J17, J19), run from the start as a user does, then the rules they rest on.
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

public class MenuTests
{
	const string BOOT = "wait 12";	// logos, loading, then the menu's title

	static string[] Shows(string output) { return output.Split("scene: "); }

	static string Save(string prefs) { return File.ReadAllText(prefs); }

	// J2, J19, J18: each button leads to its panel and back; Escape goes back a panel, and quits at the title; the
	// garage bar slides off screen, out of reach; More games shows its page on each press.
	[Fact]
	public void ButtonsAndEscapeMoveBetweenThePanels()
	{
		string[] shows = Shows(PlayerRun.Run(BOOT, "click 1_Play", "wait 1", "show", "click Multi", "wait 1", "show",
			"key Escape", "wait 1", "show", "click BackTitle", "wait 1", "click 3_Garage", "wait 1", "show", "click Paintings", "wait 2",
			"key Escape", "wait 2", "click BrakeLights1", "show", "click 5_Quit", "click 5_Quit", "key Escape", "wait 1", "show"));
		Assert.Contains("button Solo", shows[1]);
		Assert.Contains("button Join", shows[2]);
		Assert.DoesNotContain("button Solo", shows[2]);
		Assert.Contains("button Solo", shows[3]);
		Assert.Contains("button Paintings", shows[4]);
		Assert.Contains("button 1_Play", shows[5]);
		Assert.DoesNotContain("button Paintings", shows[5]);
		Assert.DoesNotContain("BrakeLights", shows[5]);
		Assert.DoesNotContain("text Notice", shows[5]);
		Assert.Contains("text Label: More games", shows[5]);
		Assert.Equal(2, Regex.Matches(shows[5], "ASE_ChartBoost.ShowMoreApps shown and closed").Count);
		Assert.Equal(6, shows.Length);	// Escape at the title quit before the last show
	}

	// J3: music, effects, sensitivity, quality (snapped to 5 steps) and straight horizon are saved and come back.
	[Fact]
	public void OptionsAreSavedAndRestoredAtTheNextStart()
	{
		string prefs = PlayerRun.NewPrefs();
		PlayerRun.RunWith(prefs, null, BOOT, "click 4_Options", "wait 1", "slide slider_bgm 0.2", "slide slider_sfx 0.3",
			"slide slider_sensitivity 0.7", "slide slider_quality 0.8", "click FlightUpDown", "wait 3", "quit");
		string output = PlayerRun.RunWith(prefs, null, BOOT, "click 4_Options", "wait 1", "show", "quit");
		Assert.Contains("fQuality 0.75", output);
		string options = Shows(output)[1];
		Assert.Contains("slider slider_bgm: 0.20", options);
		Assert.Contains("slider slider_sfx: 0.30", options);
		Assert.Contains("slider slider_sensitivity: 0.70", options);
		Assert.Contains("slider slider_quality: 0.75", options);
		Assert.Contains("text quality_value: Good", options);
		Assert.Contains("text Label: Straight horizon", options);
		Assert.Contains("sprite Toggle: Off", options);
	}

	// J4: a typed name is saved, an empty one refused; Reinit asks, Cancel keeps the save, Reset resets it.
	[Fact]
	public void PlayerNameAndReinit()
	{
		string prefs = PlayerRun.NewPrefs();
		string output = PlayerRun.RunWith(prefs, null, BOOT, "click 4_Options", "wait 1", "click Pseudo", "click NameField", "type Zed",
			"click Pseudo", "click NameField", "type", "click Pseudo", "show", "click NameOk", "click Reinit", "frames 2", "show",
			"click CancelButton", "wait 3", "quit");
		string[] shows = Shows(output);
		Assert.Contains("text NameText: Zed", shows[1]);
		Assert.Contains("text Notice: Reset the game? | All your progress will be lost!", shows[2]);
		Assert.Contains("Name=\"Zed\"", Save(prefs));
		output = PlayerRun.RunWith(prefs, null, BOOT, "click 4_Options", "wait 1", "click Reinit", "frames 2", "click BuyButton", "frames 2",
			"show", "click OkButton", "wait 3", "quit");
		Assert.Contains("text Notice: The game has been reset.", Shows(output)[1]);
		Assert.Contains("Name=\"Player1\"", Save(prefs));
	}

	// J5: with no star every item but the first is locked and refused with the stars it needs; with five stars
	// the radial brake lights and the first upgrade are equipped and saved.
	[Fact]
	public void GarageItemsFollowTheirStarLocks()
	{
		string prefs = PlayerRun.NewPrefs();
		string output = PlayerRun.RunWith(prefs, null, BOOT, "click 3_Garage", "wait 1", "click Paintings", "wait 2", "show",
			"click BrakeLights2", "show", "click OkButton", "wait 3", "quit");
		string[] shows = Shows(output);
		Assert.Matches("button BrakeLights0\\s+text Label: Line brake lights\\s+text ItemSelected: Selected", shows[1]);
		Assert.Matches("button BrakeLights2\\s+text Label: Radial brake lights\\s+text ItemLocked: Locked", shows[1]);
		Assert.Contains("text Notice: You need 5 stars to unlock this item.", shows[2]);
		Assert.Contains("nBrakeLightsId=\"0\"", Save(prefs));

		PlayerRun.EditSave(prefs, "<ConflictState>LOCKED</ConflictState>", "<ConflictState>STAR</ConflictState>", 5);
		output = PlayerRun.RunWith(prefs, null, BOOT, "click 3_Garage", "wait 1", "click Paintings", "wait 2", "click BrakeLights2",
			"click Upgrades", "wait 3", "click Upgrade0", "click Upgrade3", "show", "click OkButton", "wait 3", "quit");
		Assert.Matches("button Upgrade0\\s+text Label: Rims upgrade\\s+text ItemSelected: Selected", Shows(output)[1]);
		Assert.Contains("text Notice: You need 12 stars", Shows(output)[1]);
		Assert.Contains("UpgradeEquiped=\"true false false false\" StickerUnlocked=\"false false false false false\" BrakeLightsUnlocked=\"false false false false false false\" stickerId=\"0\" nBrakeLightsId=\"2\"", Save(prefs));
	}

	// J6: the language bar turns every label to French, and the next start keeps it.
	[Fact]
	public void LanguageChoiceChangesTheTextsAndIsSaved()
	{
		string prefs = PlayerRun.NewPrefs();
		string output = PlayerRun.RunWith(prefs, null, BOOT, "click 4_Options", "wait 1", "click Languages", "wait 2", "click Lang_FR",
			"wait 3", "show", "quit");
		string options = Shows(output)[1];
		Assert.Contains("text Label: Musique", options);
		Assert.Contains("text Label: Horizon droit", options);
		Assert.Contains("text PlayerTitle: Débutant", options);
		Assert.DoesNotContain("text Label: Music\n", options);
		output = PlayerRun.RunWith(prefs, null, BOOT, "show", "quit");
		Assert.Contains("text Label: Jouer", Shows(output)[1]);
	}

	// J7, J19: the credits from Texts/Credits_UK scroll over the faded options, then close and give the panel back;
	// Escape stops them as the panel's Back does.
	[Fact]
	public void CreditsScrollThenClose()
	{
		string[] shows = Shows(PlayerRun.Run(BOOT, "click 4_Options", "wait 1", "click Credits", "wait 8", "show", "wait 30", "show",
			"click Credits", "wait 1", "key Escape", "wait 1", "show", "click BackTitle", "wait 1", "show"));
		Assert.Contains("text CreditsText: Credits |  | Game design | The development team", shows[1]);
		Assert.Contains("text Copyrights: All rights reserved", shows[1]);
		Assert.DoesNotContain("text Label: Reset", shows[1]);
		Assert.DoesNotContain("CreditsText", shows[2]);
		Assert.Contains("button Reinit", shows[3]);
		Assert.DoesNotContain("CreditsText", shows[3]);
		Assert.Contains("button 1_Play", shows[4]);
	}

	// J8: the top 10 of the chosen conflict and difficulty, read from the save (a player's score in its colour row).
	[Fact]
	public void RecordsShowTheTopTenOfTheSave()
	{
		string prefs = PlayerRun.NewPrefs();
		PlayerRun.RunWith(prefs, null, BOOT, "quit");
		PlayerRun.EditSave(prefs, "<ScoreEntryData><sName>", "<ScoreEntryData><sName>Zed</sName><nScore>12345</nScore><bIsPlayerScore>true</bIsPlayerScore></ScoreEntryData><ScoreEntryData><sName>", 1);
		string[] shows = Shows(PlayerRun.RunWith(prefs, null, BOOT, "click 2_Records", "wait 1", "show", "click TrackRight", "click DifficultyLeft", "show", "quit"));
		Assert.Contains("text TrackName: Wasteland", shows[1]);
		Assert.Contains("text DifficultyName: Easy", shows[1]);
		Assert.Matches("text value_0_0: 1\\s+text value_1_0: Zed\\s+text value_2_0: 12,345 pts", shows[1]);
		Assert.Contains("text value_0_9: 10", shows[1]);
		Assert.Contains("text TrackName: Alpine pass", shows[2]);
		Assert.Contains("text DifficultyName: Hard", shows[2]);
		Assert.DoesNotContain("Zed", shows[2]);
	}

	// J17: "heart", "version" and "showfps" work in the menu; the cheats of other builds stay off.
	[Fact]
	public void OnlyTheBuildsCheatCodesWork()
	{
		string prefs = PlayerRun.NewPrefs();
		string output = PlayerRun.RunWith(prefs, null, BOOT, "type invulnerable", "type unlockall", "type heart", "type version", "type showfps",
			"wait 3", "show", "quit");
		Assert.Contains("Brake lights: HEARTS", output);
		Assert.Contains("GameContext.SHOW_FPS True", output);
		Assert.Matches("text Version: Build \\S+", Shows(output)[1]);
		Assert.DoesNotContain("INVULNERABLE", output);
		Assert.Contains("nBrakeLightsId=\"5\"", Save(prefs));
	}
}
