// The start: does the Unity player's part. Registers the scene table and the assets, boots the first
// scene (or the one named on the command line) and runs frames while it reads typed commands.
using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

namespace Player
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			string sScene = args.Length > 0 ? args[0] : Content.FIRST_SCENE;

			Content.Register();
			Runtime.Boot(sScene);
			Runtime.Frame();

			// The typed lines come in on their own thread, so that while none comes the game can run the frames that the
			// other players of a network game run (Runtime.Follow).
			BlockingCollection<string> lines = new BlockingCollection<string>();
			Thread reader = new Thread(() =>
			{
				string s;
				while ((s = Console.ReadLine()) != null)
					lines.Add(s);
				lines.CompleteAdding();
			});
			reader.IsBackground = true;
			reader.Start();

			Commands commands = new Commands(Console.Out);
			string sLine;
			while (!Runtime.QuitRequested && !lines.IsCompleted)
			{
				if (Runtime.Follow())
					continue;
				if (lines.TryTake(out sLine, 1))
					commands.Execute(sLine);
			}
			return 0;
		}
	}
}
