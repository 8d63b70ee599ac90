using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityEngine;

/// <summary>
/// Starts the town and runs it in game time, printing the death toll as it changes, until Escape.
/// A number of game seconds as the argument ends the run by itself after that long.
/// </summary>
public static class Program
{
	public static void Main(string[] args)
	{
		float seconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : float.MaxValue;
		Run(Town.Build(), seconds);
	}

	/// <summary>
	/// Runs frames, each at its moment in real time, until Application.Quit is called or the game
	/// clock reaches seconds.
	/// </summary>
	public static void Run(WorldManager worldManager, float seconds)
	{
		Stopwatch clock = Stopwatch.StartNew();
		string shown = null;
		while (!Engine.quit && Time.time < seconds)
		{
			if (!Console.IsInputRedirected && Console.KeyAvailable && Console.ReadKey(true).Key == ConsoleKey.Escape)
				Engine.Press(KeyCode.Escape);
			Engine.Frame();
			if (worldManager.deathTollDisplay.text != shown)
			{
				shown = worldManager.deathTollDisplay.text;
				Console.WriteLine(shown);
			}
			int ahead = (int)(Time.time * 1000 - clock.ElapsedMilliseconds);
			if (ahead > 0)
				Thread.Sleep(ahead);
		}
	}
}
