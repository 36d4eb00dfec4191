using System;
using UnityEngine;

/// <summary>
/// The start: builds the scene, then runs the commands read from standard input until quit or end of input.
/// Options: --server URL, --prefs FILE, --resources DIR, --offline, --installed PACKAGE.
/// </summary>
public static class Program
{
	public static int Main(string[] args)
	{
		Scene.Build(Options.Parse(args));
		Commands commands = new Commands { Paced = true };
		commands.Frames(1);
		string line;
		while (!commands.Quit && (line = Console.ReadLine()) != null)
		{
			commands.Run(line);
		}
		Engine.Quit();
		return 0;
	}
}
