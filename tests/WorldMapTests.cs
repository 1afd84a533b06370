/*
 * Drives the player from its start to the world map and checks what the map prints and what the
 * run leaves in the save. Map puts the ToMap commands in front of each test's commands and quit
 * after them. SecondConflictOpen builds a save by running the player once, then editing its text
 * as winning the first conflict would. Tests that pass their own prefs file read it back after the
 * run. Several tests split the output at "scene: " so that shows[i] holds what the i-th show
 * printed.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class WorldMapTests
{
	// From the start to the world map: logos, loading, menu, Play, Solo.
	static readonly string[] ToMap = { "wait 8", "click 1_Play", "wait 1", "click Solo", "wait 1" };

	static string Map(string prefs, params string[] commands)
	{
		// The closing quit lets the player end by itself. A reused prefs file carries an earlier
		// save into this run.
		return PlayerRun.RunWith(prefs, null, ToMap.Concat(commands).Concat(new[] { "quit" }).ToArray());
	}

	// A save made by a first start, then moved on as winning the first conflict does (the second is next);
	// bPaid also stores what a paid purchase stores (the freemium gate off).
	static string SecondConflictOpen(bool bPaid)
	{
		string prefs = PlayerRun.NewPrefs();
		// A first run of 8 seconds creates the save that is then edited.
		PlayerRun.RunWith(prefs, null, "wait 8", "quit");
		string s = File.ReadAllText(prefs);
		// A count of 1 rewrites only the first NEXT that is followed by LOCKED. That conflict
		// becomes WIN and the next one becomes NEXT.
		s = new Regex("<ConflictState>NEXT</ConflictState><ConflictState>LOCKED").Replace(s, "<ConflictState>WIN</ConflictState><ConflictState>NEXT", 1);
		s = s.Replace("<CareerNumConflict>0<", "<CareerNumConflict>1<");
		// The tab-separated line is added to the end of the save only when bPaid is true.
		File.WriteAllText(prefs, s + (bPaid ? "i\tFF_FreemiumActivation\t0\n" : ""));
		return prefs;
	}

	[Fact]
	public void WorldMapShowsTheCareerAndValidatesTheFirstConflict()
	{
		// One frame after MapStart is enough for the Loading scene to be printed.
		string output = Map(PlayerRun.NewPrefs(), "show", "click MapStart", "frames 1", "show");
		Assert.Contains("sprite ConflictSprite01: Current", output);
		Assert.Contains("sprite ConflictSprite02: Lock", output);
		Assert.Contains("text ConflictName: Wasteland", output);
		Assert.Contains("text DifficultyStars: 00/10", output);
		Assert.Matches("text HighScore: \\w+ : [0-9,]+", output);
		Assert.Matches("text StarScore: [0-9,]+", output);
		Assert.Matches("text TopTen: 2\\. .*\\| 10\\. ", output);
		Assert.Contains("scene: Loading", output);
	}

	[Fact]
	public void TheTopTenLineSwingsWithinItsPanel()
	{
		// the line (about 100 wide) is wider than its 60-wide panel but narrower than the screen: it swings by up to ±21
		string output = Map(PlayerRun.NewPrefs(), "where TopTen", "wait 1", "where TopTen", "wait 1", "where TopTen");
		// The x of each TopTen position is parsed with the invariant culture, so the decimal point
		// reads the same under any locale.
		float[] xs = Regex.Matches(output, "TopTen: \\((-?[0-9.]+),").Select(m => float.Parse(m.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
		Assert.Equal(3, xs.Length);
		// Each x is at least 0.5 and at most 21.5 from zero, so the line is off centre but within
		// its swing. The check below shows that it moved between the first and third reading.
		Assert.All(xs, x => Assert.InRange(System.Math.Abs(x), 0.5f, 21.5f));
		Assert.NotEqual(xs[0], xs[2]);
	}

	[Fact]
	public void IntroCutSceneTellsItsStoryThenLeadsToTheRace()
	{
		string output = Map(PlayerRun.NewPrefs(), "click MapStart", "wait 8", "show", "click Next", "wait 4", "show");
		Assert.Contains("scene: CutScene_Intro", output);
		Assert.Contains("text StoryText: The warlords have split the land", output);
		Assert.Contains("bring their bosses down.", output);
		Assert.Contains("scene: Race", output);
	}

	[Fact]
	public void TheShareNeverHappensSoTheSecondConflictStaysClosed()
	{
		string prefs = SecondConflictOpen(false);
		// The conflict asks for a share, so the run reaches Connect but never Publish, and
		// MapStart loads nothing.
		string output = Map(prefs, "click Conflict02", "click Conflict02", "show", "click BuyButton", "wait 6", "click MapStart", "show");
		Assert.Contains("sprite ConflictSprite02: Current", output);
		Assert.Equal(2, Regex.Matches(output, "text Notice: Share on Facebook to unlock this conflict!").Count);
		Assert.Contains("ASE_Facebook.Connect", output);
		Assert.DoesNotContain("ASE_Facebook.Publish", output);
		Assert.DoesNotContain("scene: Loading", output);
		Assert.DoesNotContain("FF_FreemiumSharedOnFacebook\t1", File.ReadAllText(prefs));
	}

	[Fact]
	public void ThePurchaseAnswersUnpaidAndTheGatesStayClosed()
	{
		string prefs = PlayerRun.NewPrefs();
		// The purchase answers IAP_ERROR. Normal then shows the gate again, Escape leaves it open,
		// and FreemiumCancel closes it before MapStart.
		string output = Map(prefs, "click Conflict03", "show", "click FreemiumBuy", "frames 2", "show", "click Normal", "key Escape", "wait 1", "show", "click FreemiumCancel", "click MapStart", "frames 2", "show");
		string[] shows = output.Split("scene: ").Skip(1).ToArray();
		Assert.Contains("text Notice: Buy the full game", shows[0]);
		Assert.Contains("button MapStart (disabled)", shows[0]);
		Assert.Contains("Freemium purchase: IAP_ERROR", output);
		Assert.DoesNotContain("text Notice:", shows[1]);
		Assert.Contains("sprite ConflictSprite03: Lock", shows[1]);
		Assert.Contains("text Notice: Buy the full game", shows[2]); // another difficulty is behind the gate too
		Assert.Contains("button MapStart", shows[2]);	// Escape leaves the popup and the map alone
		Assert.DoesNotContain("text Notice:", shows[3]);
		Assert.DoesNotContain("scene: Loading", output);
		Assert.DoesNotContain("FF_FreemiumActivation", File.ReadAllText(prefs));
	}

	[Fact]
	public void APaidGameLocksByCareerAndOnlyTheFirstConflictHasTheIntro()
	{
		string prefs = SecondConflictOpen(true);
		// shows[0] is the map, shows[1] is after choosing the locked third conflict, and the
		// second conflict then starts straight into the Race.
		string output = Map(prefs, "show", "click Conflict03", "show", "click Conflict02", "click MapStart", "wait 4", "show");
		string[] shows = output.Split("scene: ").Skip(1).ToArray();
		Assert.Contains("button Normal (disabled)", shows[0]);
		Assert.DoesNotContain("button Easy (disabled)", shows[0]);
		Assert.Contains("sprite Path01: Path", shows[0]);
		Assert.DoesNotContain("sprite Path02", shows[0]);
		Assert.Contains("button MapStart (disabled)", shows[1]);
		Assert.DoesNotContain("text Notice:", shows[1]);
		Assert.Contains("scene: Race", output);
		Assert.DoesNotContain("CutScene_Intro", output);
		Assert.Contains("<CareerNumCurrentconflict>1<", File.ReadAllText(prefs));
	}
}
