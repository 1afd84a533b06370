// LAN game (J16): two player processes, one hosting from the world map and one joining from the Multi panel,
// over 127.0.0.1; then the receivers' index rules, run in this process on the game's own classes.
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

public class NetworkTests
{
	// One player process whose output is read while it runs.
	sealed class Peer : IDisposable
	{
		readonly Process m_p;
		readonly StringBuilder m_out = new StringBuilder();

		public Peer()
		{
			string dll = Path.Combine(AppContext.BaseDirectory, "Player.dll");
			ProcessStartInfo info = new ProcessStartInfo("dotnet", "exec \"" + dll + "\"")
			{
				RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false,
			};
			info.Environment["UNITY_PLAYERPREFS"] = PlayerRun.NewPrefs();
			m_p = Process.Start(info);
			m_p.OutputDataReceived += (s, e) => { lock (m_out) m_out.AppendLine(e.Data); };
			m_p.BeginOutputReadLine();
			m_p.BeginErrorReadLine();
		}

		public string Output { get { lock (m_out) return m_out.ToString(); } }

		public void Send(params string[] commands)
		{
			foreach (string c in commands)
				m_p.StandardInput.WriteLine(c);
			m_p.StandardInput.Flush();
		}

		// Waits until the output holds the text after position nFrom; returns the output from there.
		public string WaitFor(string sText, int nFrom = 0, int nMs = 20000)
		{
			Stopwatch w = Stopwatch.StartNew();
			while (Output.IndexOf(sText, nFrom, StringComparison.Ordinal) < 0)
			{
				Assert.True(w.ElapsedMilliseconds < nMs, "no \"" + sText + "\" in:\n" + Output.Substring(nFrom));
				Thread.Sleep(20);
			}
			return Output.Substring(nFrom);
		}

		public void Dispose()
		{
			try { m_p.StandardInput.Close(); } catch (IOException) { }
			if (!m_p.WaitForExit(5000))
				m_p.Kill(true);
			m_p.Dispose();
		}
	}

	// Runs the commands and waits until they are done; returns their output.
	static string Run(Peer p, params string[] commands)
	{
		int n = p.Output.Length;
		p.Send(commands);
		p.Send("end");
		return p.WaitFor("unknown command: end", n);
	}

	// One player's turn: it drives on while the other player, waiting, runs along. Then each side shows its screen and
	// where its car and its ghost of the other's car are: once both race, each ghost is by the other player's car (it plays
	// the other's states up to 0.1 s late: 6 m at top speed), until a car crashes: the crash cut scene's slow motion holds
	// back the game time that the ghost's player sends its states in, and the ghost runs ahead of it from then on.
	static int Turn(Peer p, Peer other, string sWait, ref string sP, ref string sOther, ref bool bCrashed)
	{
		int nP = p.Output.Length, nOther = other.Output.Length;
		Run(p, "touch 100 100", "wait " + sWait);
		sP = Run(p, "show", "where PlayableCar", "where MenuCar");
		sOther = Run(other, "show", "where PlayableCar", "where MenuCar");
		bCrashed |= (p.Output.Substring(nP) + other.Output.Substring(nOther)).Contains("crashes into");
		if (bCrashed)
			return 0;
		if (!sP.Contains("  PlayableCar") || !sP.Contains("  MenuCar") || !sOther.Contains("  PlayableCar") || !sOther.Contains("  MenuCar"))
			return 0;
		Assert.InRange(Vector3.Distance(Where(sP, "PlayableCar"), Where(sOther, "MenuCar")), 0f, 8f);
		Assert.InRange(Vector3.Distance(Where(sOther, "PlayableCar"), Where(sP, "MenuCar")), 0f, 8f);
		return 1;
	}

	static Vector3 Where(string s, string sName)
	{
		string[] xyz = Value(s, "  " + sName).Split('(')[^1].TrimEnd(')').Split(',');
		return new Vector3(Number(xyz[0]), Number(xyz[1]), Number(xyz[2]));
	}

	static float Number(string s)
	{
		return float.Parse(s, System.Globalization.CultureInfo.InvariantCulture);
	}

	// Host and join: the race loads on both (car infos and ready exchanged, else no car starts). The players take turns
	// with waits of other sizes, and each ghost stays by the other player's car. The server ends the race at the first
	// arrival and tells the joiner; each end box then compares the two scores. The host restarts from its end box and
	// both race again.
	[Fact]
	public void HostAndJoinRaceRestartAndRaceAgainWithTheGhostsFollowing()
	{
		string[] waits = { "1", "4", "0.2", "2.5" };
		using (Peer host = new Peer())
		using (Peer join = new Peer())
		{
			host.Send("wait 9", "click 1_Play", "wait 1", "click Multi", "wait 1", "click Host", "wait 1", "click MapStart", "wait 0.5");
			join.Send("wait 9", "click 1_Play", "wait 1", "click Multi", "wait 1");
			host.WaitFor("Server initialized and ready");
			Run(join, "click Join");
			for (int nRace = 0; nRace < 2; ++nRace)
			{
				string sHost = "", sJoin = "";
				int nChecks = 0;
				bool bCrashed = false;
				for (int i = 0; i < 40 && !(sHost.Contains("OtherTotal") && sJoin.Contains("OtherTotal")); ++i)
				{
					nChecks += i % 2 == 0 ? Turn(host, join, waits[i % 4], ref sHost, ref sJoin, ref bCrashed) : Turn(join, host, waits[i % 4], ref sJoin, ref sHost, ref bCrashed);
				}
				Assert.True(nChecks >= 5, nChecks + " turns in the race");
				Assert.Equal(Value(sJoin, "text Total: "), Value(sHost, "text OtherTotal: "));
				Assert.Equal(Value(sHost, "text Total: "), Value(sJoin, "text OtherTotal: "));
				if (nRace == 0)
				{
					Run(host, "click RestartEnd", "wait 3");
					Assert.DoesNotContain("OtherTotal", Run(join, "show"));
				}
			}
			Assert.Contains("Player 1 connected from 127.0.0.1", host.Output);
			Assert.Contains("Loading level Race with prefix 1", join.Output);
			Assert.DoesNotContain("inconsistent Network State", host.Output + join.Output);
			Run(host, "click QuitEnd", "wait 5");
			Assert.Contains("button 1_Play", Run(host, "show"));	// a multiplayer race returns to the title
		}
	}

	static string Value(string s, string sStart)
	{
		int i = s.IndexOf(sStart, StringComparison.Ordinal);
		Assert.True(i >= 0, "no \"" + sStart + "\" in:\n" + s);
		i += sStart.Length;
		return s.Substring(i, s.IndexOf('\n', i) - i).Trim();
	}

	static GameContext Context()
	{
		Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", PlayerRun.NewPrefs());
		Player.Content.Register();
		return GameSingleton.Instance.context;
	}

	static void Call(object target, string sMethod, params object[] args)
	{
		target.GetType().GetMethod(sMethod, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, args);
	}

	// Three players, seen by player 1: player 0 goes to others[0], player 2 (above the own id) to others[1];
	// an id past the others is dropped.
	[Fact]
	public void CarInfosAndReadyGoToTheOtherIdMinusOneAboveTheOwnId()
	{
		GameContext context = Context();
		context.nNetPlayerId = 1;
		context.nOtherCount = 2;
		context.others = new GameContext.ConcurrentData[2];
		context.ResetConcurrentData();
		NetRcpMsg msg = new GameObject("Net").AddComponent<NetRcpMsg>();
		Call(msg, "OnRcpMsgCarInfos", 2, 3, 0, 1, false, true, false, false, "Two");
		Assert.False(context.AreAllCarInfosReceived());
		Call(msg, "OnRcpMsgCarInfos", 0, 4, 0, 2, true, false, false, false, "Zero");
		Call(msg, "OnRcpMsgCarInfos", 3, 1, 0, 0, false, false, false, false, "Three");
		Assert.True(context.AreAllCarInfosReceived());
		Assert.Equal("Zero", context.others[0].sName);
		Assert.Equal(4, context.others[0].nCarId);
		Assert.Equal("Two", context.others[1].sName);
		Assert.Equal(2, context.others[1].nId);
		Call(msg, "OnRcpMsgReady", 2);
		Assert.False(context.AreAllOthersReady());
		Call(msg, "OnRcpMsgReady", 0);
		Assert.True(context.AreAllOthersReady());
	}

	// The end-of-conflict scores cross between peers with other number formats: a French peer sends and reads
	// "12.5", the same text an English one does.
	[Fact]
	public void EndConflictScoresReadTheSameInAnyCulture()
	{
		GameContext context = Context();
		System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
		System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("fr-FR");
		try
		{
			Call(new GameObject("Net").AddComponent<NetRcpMsg>(), "OnRcpMsgEndConflict", "12.5#100#1#10#0.25#20#0#0#0#0#0#0#0#0#");
			Assert.Equal(12.5f, context.otherScoreData.m_data[0].fValue);
			Assert.Equal(0.25f, context.otherScoreData.m_data[2].fValue);
		}
		finally
		{
			System.Globalization.CultureInfo.CurrentCulture = culture;
		}
	}

	// A vehicle message for a player whose ghost is not there makes no vehicle, and leaves the loaded prefab's view id alone.
	[Fact]
	public void NetVehicleForAMissingGhostLeavesThePrefabAlone()
	{
		GameContext context = Context();
		context.nNetPlayerId = 0;
		GameObject prefab = (GameObject)Resources.Load("Network/NetVehicle", typeof(GameObject));
		NetworkViewID before = prefab.networkView.viewID;
		Call(new GameObject("Net").AddComponent<NetRcpMsg>(), "OnRcpMsgNetVehicle", 1, Network.AllocateViewID());
		Assert.Equal(before, prefab.networkView.viewID);
	}

	// A ghost whose last state is 0.2 s old is played on from it: turning at 1 rad/s, it has turned on by 0.2 rad (11.5 degrees).
	[Fact]
	public void GhostExtrapolatesItsTurnInDegrees()
	{
		Context();
		GameObject ghost = new GameObject("Ghost");
		GameObject body = new GameObject("TM_Body_Default");
		body.transform.parent = ghost.transform;
		foreach (string sWheel in new string[] { "FL", "FR", "RL", "RR" })
		{
			GameObject pivot = new GameObject("Pivot_" + sWheel);
			pivot.transform.parent = body.transform;
			new GameObject("Wheel_" + sWheel).transform.parent = pivot.transform;
		}
		GameObject vehicle = new GameObject("NetVehicle");
		vehicle.transform.parent = ghost.transform;
		NetworkCar car = vehicle.AddComponent<NetworkCar>();
		Call(car, "Start");
		car.m_Rigidbody = ghost.AddComponent<Rigidbody>();
		car.m_bUpdateRigidbody = true;
		FieldInfo buffer = typeof(NetworkCar).GetField("m_BufferedState", BindingFlags.Instance | BindingFlags.NonPublic);
		Array states = (Array)buffer.GetValue(car);
		for (int i = 0; i < 3; ++i)
		{
			object state = states.GetValue(i);
			foreach (var (sField, value) in new (string, object)[] { ("timestamp", (double)(Time.time - 0.2f - 0.1f * i)),
				("senderlocaltime", Time.time - 0.2f - 0.1f * i), ("rot", Quaternion.identity), ("angularVelocity", new Vector3(0f, 1f, 0f)) })
				state.GetType().GetField(sField, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(state, value);
			states.SetValue(state, i);
		}
		typeof(NetworkCar).GetField("m_TimestampCount", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(car, 3);
		Call(car, "FixedUpdate");
		Assert.InRange(car.m_Rigidbody.rotation.eulerAngles.y, 10f, 15f);
	}

	// The server's end of race ("id#time#...", in player ids) seen by player 1: its own car is car 0 here, so
	// the server's player 0 who arrived first ranks first and the own car second with its own time.
	[Fact]
	public void EndGameRanksByPlayerIdOnTheClient()
	{
		GameContext context = Context();
		context.raceMode = RaceMode.Multi;
		context.nNetPlayerId = 1;
		GameState state = new GameObject("GameState").AddComponent<GameState>();
		GameSingleton.Instance.gameState = state;
		Call(state, "InitConcurrentInfos", 1);
		Call(new GameObject("Net").AddComponent<NetRcpMsg>(), "OnRcpMsgEndGame", "0#" + 12.5f + "#1#" + 20f + "#");
		Assert.Equal(2, state.Ranking[0]);
		Assert.Equal(1, state.Ranking[1]);
		Assert.Equal(20f, state.ArrivalRaceTime[state.Ranking[0] - 1]);
		Assert.True(state.AreAllCarsArrived());
	}
}
