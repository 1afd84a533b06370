using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class DebugTests
{
	// Runs the player inside the test (what needs a look at the scene objects, or a build flag set by the test alone), with a fresh save.
	static void InProcess()
	{
		System.Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", PlayerRun.NewPrefs());
		Player.Content.Register();
		Runtime.Reset();
	}

	// The memory scene: without a snapshot every object is new; after one, nothing is (the singleton and the asset holder
	// are there from the start); each compare writes the next numbered file; then Loading leads to the menu.
	[Fact]
	public void MemoryTrackerComparesIntoFilesAndProceedsToLoading()
	{
		File.Delete("MemStats_01.txt");
		string output = PlayerRun.RunWith(PlayerRun.NewPrefs(), "MemoryTracker", "frames 2", "click MemoryTracker compare", "click MemoryTracker snapshot",
			"click Access GameSingleton", "click Access AssetHolder", "click MemoryTracker compare", "click ProceedToLoading", "wait 3", "show", "quit");
		Assert.Contains("GameSingleton\nAssetHolder\n", output.Replace("\r", ""));
		Assert.Contains("MemoryTrackerControl [", File.ReadAllText("MemStats_00.txt"));
		Assert.Matches("Added [1-9]\\d* objects", File.ReadAllText("MemStats_01.txt"));
		Assert.EndsWith("New objects in memory :", File.ReadAllText("MemStats_01.txt").TrimEnd());
		Assert.Contains("scene: menu", output);
	}

	// F5 in the shader lister scene writes every shader and the renderers using it.
	[Fact]
	public void ShaderListerWritesTheShaderListOnF5()
	{
		File.Delete("ShaderList.txt");
		PlayerRun.RunWith(PlayerRun.NewPrefs(), "ShaderLister", "frames 2", "key F5", "quit");
		Assert.Contains("Diffuse\n - Road --> RoadMat", File.ReadAllText("ShaderList.txt").Replace("\r", ""));
	}

	// The typed app id goes to the store page binding; Quit ends the player (the last show never prints).
	[Fact]
	public void AppStorePageTestOpensTheTypedIdThenQuits()
	{
		string output = PlayerRun.RunWith(PlayerRun.NewPrefs(), "TestOpenAppStorePage", "frames 2", "type 284882215", "show", "click Open", "click Quit", "show");
		Assert.Contains("gui TextField: 284882215", output);
		Assert.Contains("TallariaSDKBinding.OpenAppStorePage 284882215", output);
		Assert.Single(Regex.Matches(output, "scene: "));
	}

	// The explosion demo: one button per explosion prefab; a click spawns that prefab at (0, 2, 0).
	[Fact]
	public void DemoGuiSpawnsTheClickedExplosion()
	{
		InProcess();
		Runtime.Boot("demoGUI");
		Runtime.Frame();
		Player.Commands commands = new Player.Commands(new StringWriter());
		string sLabel = GUI.LastPassTexts.Last().Substring("Button: ".Length);
		commands.Execute("click " + sLabel);
		GameObject clone = Runtime.SceneObjects().Single(go => go.name == sLabel + "(Clone)");
		Assert.Equal(new Vector3(0, 2, 0), clone.transform.position);
		Runtime.Reset();
	}
}
