using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class CombatTests
{
	// The values of one HUD line ("text NAME: value") in each "show", as numbers.
	static int[] Numbers(string output, string sLine)
	{
		return Regex.Matches(output, "  text " + sLine + ": ([^\\r\\n]*)")
			.Select(m => int.Parse(Regex.Match(m.Groups[1].Value.Replace(",", ""), "\\d+").Value)).ToArray();
	}

	[Fact]
	public void EnemiesSpawnTheGunDestroysThemForScoreAndExplosionsDamageOnlyWithinRange()
	{
		string output = PlayerRun.RunWith(PlayerRun.NewPrefs(), "Race", "wait 6", "press Gun", "wait 3", "show", "wait 4", "show", "quit");
		Assert.Contains("Traffic bubble 0: 2 enemies, 2 obstacles, 2 collectibles", output);
		Assert.Contains("Enemy Enemy_MOVING_0_0 destroyed", output);
		Assert.Contains("Enemy Enemy_MOVING_0_1 destroyed", output);
		// 250 for the POINT pickup of level 2, 100 for each MOVING enemy; the MISSILE pickup adds one to 30
		Assert.Equal(450, Numbers(output, "Score")[0]);
		Assert.Equal(31, Numbers(output, "Missiles")[0]);
		int[] damages = Numbers(output, "Damages");
		Assert.Equal(0, damages[0]);			// the enemies blew up far ahead of the car
		Assert.True(damages[1] > 0, output);		// the mine on the car's lane blew up on it
	}

	[Fact]
	public void BubblesFillAheadFromEachSegmentAndRecycleBehindThePlayer()
	{
		string output = PlayerRun.RunWith(PlayerRun.NewPrefs(), "Race", "wait 34", "quit");	// unarmed, the car crashes into the first enemy on its lane
		// the SHOOT pickup of level 2 comes from the one SHOOT pool (pool type is not type * 3 + level)
		Assert.Contains("Traffic bubble 1: 2 enemies, 1 obstacles, 2 collectibles", output);
		Assert.Contains("Traffic bubble 2: 2 enemies, 2 obstacles, 1 collectibles", output);
		// a bubble goes once the player is a whole bubble past it, before the next one ahead is filled
		int nFill3 = output.IndexOf("Traffic bubble 3:"), nRecycle0 = output.IndexOf("Traffic bubble 0 recycled");
		Assert.True(nFill3 >= 0 && nRecycle0 > nFill3, output);
		Assert.True(output.IndexOf("Traffic bubble 4:") > nRecycle0, output);
		Assert.DoesNotContain("Traffic bubble 1 recycled", output.Substring(0, output.IndexOf("Traffic bubble 4:")));
	}
}
