// The start: does the Unity player's part. Registers the scene table and the assets, boots the first
// scene (or the one named on the command line) and runs frames while it reads typed commands.
using System;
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

			Commands commands = new Commands(Console.Out);
			string sLine;
			while (!Runtime.QuitRequested && (sLine = Console.ReadLine()) != null)
			{
				commands.Execute(sLine);
			}
			return 0;
		}
	}
}
