// Runs the program as a user does: the player process with typed commands, its output read back.
using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class PlayerRun
{
	// Starts the player (optionally on a scene), types the commands, returns all it printed.
	// The save lives in prefsFile, so a second run with the same file sees the first run's save.
	public static string RunWith(string prefsFile, string sceneArg, params string[] commands)
	{
		string dll = Path.Combine(AppContext.BaseDirectory, "Player.dll");
		ProcessStartInfo info = new ProcessStartInfo("dotnet", "exec \"" + dll + "\"" + (sceneArg == null ? "" : " " + sceneArg))
		{
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
			RedirectStandardError = true,
			UseShellExecute = false,
		};
		info.Environment["UNITY_PLAYERPREFS"] = prefsFile;
		info.Environment["UNITY_RANDOM_SEED"] = "1";
		using (Process p = Process.Start(info))
		{
			var err = p.StandardError.ReadToEndAsync();
			var output = p.StandardOutput.ReadToEndAsync();
			foreach (string c in commands)
				p.StandardInput.WriteLine(c);
			p.StandardInput.Close();
			if (!p.WaitForExit(120000))
			{
				p.Kill(true);
				throw new TimeoutException("player did not end");
			}
			Assert.True(p.ExitCode == 0, "exit " + p.ExitCode + ": " + err.Result);
			return output.Result;
		}
	}

	public static string Run(params string[] commands)
	{
		return RunWith(NewPrefs(), null, commands);
	}

	// Rewrites the save between two runs (what a long career would have left in it): count matches of from, or all.
	public static void EditSave(string prefs, string from, string to, int count = -1)
	{
		File.WriteAllText(prefs, new Regex(Regex.Escape(from)).Replace(File.ReadAllText(prefs), to, count));
	}

	public static string NewPrefs()
	{
		return Path.Combine(Path.GetTempPath(), "prefs_" + Guid.NewGuid().ToString("N") + ".txt");
	}
}
