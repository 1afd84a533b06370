using Xunit;

public class BootTests
{
	[Fact]
	public void StartShowsTheFirstScene()
	{
		string output = PlayerRun.Run("wait 2", "show", "quit");
		Assert.Contains("scene: Logos", output);
	}
}
