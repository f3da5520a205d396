// The start: a console host that does the Unity player's part for the game's scripts (see README.md).
using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		// Fast mode waits for each line and runs frames without sleeping. Otherwise input is
		// polled, and frames keep running in real time at one per fixedStep.
		bool fast = Array.IndexOf(args, "--fast") >= 0;
		Host.Setup(Arg(args, "--save", "save"), Arg(args, "--server", "http://127.0.0.1:8765/"));
		Host.langCheck = Array.IndexOf(args, "--lang-check") >= 0;
		Engine.Output = line => Console.WriteLine(Time.time.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) + " " + line);
		Scenes.Open(Arg(args, "--scene", "Nav - Init"));

		var lines = new BlockingCollection<string>();
		// A background thread, so it never keeps the process alive. CompleteAdding at end of input
		// lets the loop below stop.
		new Thread(() => { string l; while ((l = Console.ReadLine()) != null) lines.Add(l); lines.CompleteAdding(); }) { IsBackground = true }.Start();
		while (!Engine.quitRequested)
		{
			if (!Host.Waiting)
			{
				string line;
				bool got = fast ? lines.TryTake(out line, Timeout.Infinite) : lines.TryTake(out line);
				if (got)
				{
					Host.Command(line);
				}
				else if (lines.IsCompleted)
				{
					break;
				}
			}
			Host.Frame();
			if (!fast)
			{
				Thread.Sleep((int)(Engine.fixedStep * 1000));
			}
		}
		return 0;
	}

	static string Arg(string[] args, string name, string fallback)
	{
		int i = Array.IndexOf(args, name);
		// A flag given as the last argument, with no value after it, gets the fallback.
		return i >= 0 && i + 1 < args.Length ? args[i + 1] : fallback;
	}
}
