using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class RaceTests
{
	// The values of one HUD line ("text NAME: value" or "slider NAME: value") in each "show", in order.
	static string[] Values(string output, string sLine)
	{
		return Regex.Matches(output, "  (?:text|slider) " + sLine + ": ([^\\r\\n]*)").Select(m => m.Groups[1].Value).ToArray();
	}

	static int Number(string s)
	{
		return int.Parse(Regex.Match(s.Replace(",", ""), "\\d+").Value);
	}

	static string[] Shows(string output)
	{
		return output.Split("scene: ").Skip(1).ToArray();
	}

	[Fact]
	public void RaceStartsAndTheCarDrivesTheRoad()
	{
		string output = PlayerRun.RunWith(PlayerRun.NewPrefs(), "Race", "wait 5", "show", "tilt 0.8", "wait 5", "show", "quit");
		string[] distance = Values(output, "DistanceToBoss");
		Assert.Equal(2, distance.Length);
		// the car went on along the generated road: the boss is nearer
		Assert.True(Number(distance[1]) < Number(distance[0]) - 100, string.Join(" / ", distance));
		Assert.Contains("button Gun", output);
		Assert.Equal("10s", Values(output, "FlightTime")[1]);
	}

	// Driving into an enemy car crashes the car: the crash cut scene holds it, the crash damages show, and after the
	// respawn the race goes on.
	[Fact]
	public void DrivingIntoAnEnemyCarCrashesAndTheRaceGoesOn()
	{
		string output = PlayerRun.RunWith(PlayerRun.NewPrefs(), "Race", "wait 21", "show", "wait 1", "show", "wait 8", "show", "quit");
		Assert.Contains("FF_CarGameplay: the car crashes into Enemy_MOVING", output);
		int[] distance = Values(output, "DistanceToBoss").Select(Number).ToArray();
		Assert.Equal(distance[0], distance[1]);
		Assert.True(distance[2] < distance[1] - 50, string.Join(" / ", distance));
		Assert.True(Number(Values(output, "Damages")[0]) >= 19);	// 0.2 on easy
	}

	// At the best quality (sparks and smoke on), the effects of a car with no sparks object, and of the last car, whose
	// prefab has no boost parts, run without a fault through the race and the crash cut scene.
	[Fact]
	public void CarEffectsRunWithoutSparksOrBoostPartsThroughTheCrash()
	{
		string prefs = PlayerRun.NewPrefs();
		PlayerRun.RunWith(prefs, null, "wait 12", "click 4_Options", "wait 1", "slide slider_quality 1", "wait 3", "quit");
		// every car unlocked and the last one chosen, as a long career would leave the save
		PlayerRun.EditSave(prefs, "isCarUnlocked=\"false\"", "isCarUnlocked=\"true\"");
		PlayerRun.EditSave(prefs, "CurrentCar=\"0\"", "CurrentCar=\"4\"");
		string output = PlayerRun.RunWith(prefs, "Race", "wait 21", "quit");
		Assert.Contains("FF_CarGameplay: the car crashes into Enemy_MOVING", output);
		Assert.DoesNotContain("lwCar_FX.Update", output);
	}

	[Fact]
	public void PauseStopsTimeThenResumeRestartAndMenu()
	{
		string output = PlayerRun.RunWith(PlayerRun.NewPrefs(), "Race", "wait 5", "key Escape", "show", "wait 2", "show",
			"click Resume", "wait 2", "show", "key Escape", "click Restart", "wait 3", "show", "key Escape", "click Menu", "wait 3", "show", "quit");
		string[] shows = Shows(output);
		Assert.Contains("button Resume", shows[0]);
		int[] distance = Values(output, "DistanceToBoss").Select(Number).ToArray();
		Assert.Equal(distance[0], distance[1]);				// paused: the car stays
		Assert.True(distance[2] < distance[1]);				// resumed
		Assert.True(distance[3] > distance[2]);				// restarted from the start line
		Assert.DoesNotContain("button Resume", shows[2]);
		Assert.StartsWith("menu", shows[4]);
		Assert.Contains("button MapStart", shows[4]);		// a solo race returns to the world map
	}

	[Fact]
	public void FlightLastsWhileFlightTimeIsLeftAndBrakingStopsTheCar()
	{
		string output = PlayerRun.RunWith(PlayerRun.NewPrefs(), "Race", "wait 4", "press FlyUp", "wait 3", "show",
			"wait 8", "show", "unpress FlyUp", "wait 5", "show", "hold DownArrow", "wait 4", "show", "wait 2", "show", "quit");
		int[] flight = Values(output, "FlightTime").Select(Number).ToArray();
		Assert.InRange(flight[0], 6, 8);					// flying uses the flight time
		Assert.Equal(0, flight[1]);						// used up: the car lands though the button is held
		Assert.True(flight[2] >= 1);						// it comes back on the ground
		Assert.Contains("button FlyDown", Shows(output)[2]);	// let go, the up button gives way to the down button
		Assert.DoesNotContain("button FlyUp", Shows(output)[2]);
		int[] distance = Values(output, "DistanceToBoss").Select(Number).ToArray();
		Assert.Equal(distance[3], distance[4]);			// braked to a stop
	}

	[Fact]
	public void HeldGunOverheatsAndCoolsDown()
	{
		string output = PlayerRun.RunWith(PlayerRun.NewPrefs(), "Race", "wait 4", "press Gun", "wait 2", "show", "wait 6", "show",
			"unpress Gun", "wait 2", "show", "quit");
		float[] heat = Values(output, "OverheatGauge").Select(s => float.Parse(s, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
		Assert.InRange(heat[0], 0.4f, 0.9f);
		// overheated after 4 s: the guns stop and cool down although the button is still held
		Assert.InRange(heat[1], 0.3f, 0.85f);
		Assert.True(heat[2] < heat[1]);
	}
}
