// The host's part of the Unity player: registers the scenes, reads typed commands and runs frames.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class Host
{
	public static string dataPath = Path.Combine(AppContext.BaseDirectory, "data");
	public static string server;
	public static bool langCheck;
	static float waitUntil;
	static readonly List<string> released = new List<string>();

	public static bool Waiting { get { return Time.time < waitUntil; } }

	/// <summary>A blank world with the game's scenes registered, saving under saveDir.</summary>
	public static void Setup(string saveDir, string serverUrl)
	{
		Engine.Reset();
		Engine.persistentDataPath = Path.GetFullPath(saveDir);
		Directory.CreateDirectory(Engine.persistentDataPath);
		Engine.resourcesPath = Path.Combine(dataPath, "Resources");
		server = serverUrl;
		waitUntil = 0;
		released.Clear();
		Scenes.Register();
	}

	/// <summary>One typed command: press|release|tap BUTTON, axis NAME VALUE, click LABEL, send OBJECT MESSAGE, wait SECONDS, quit.</summary>
	public static void Command(string line)
	{
		string[] w = line.Trim().Split(' ', 2);
		string arg = w.Length > 1 ? w[1].Trim() : "";
		switch (w[0])
		{
			case "":
			case "#":
				break;
			case "press":
				Engine.SetButton(arg, true);
				break;
			case "release":
				Engine.SetButton(arg, false);
				break;
			case "tap":
				Engine.SetButton(arg, true);
				released.Add(arg);
				break;
			case "axis":
				int cut = arg.LastIndexOf(' ');
				string axis = arg.Substring(0, cut);
				// The project's Input Manager inverts Vertical: up (1) walks forward and swings to the front.
				Engine.SetAxis(axis, (axis == "Vertical" ? -1 : 1) * float.Parse(arg.Substring(cut + 1), CultureInfo.InvariantCulture));
				break;
			case "click":
				Engine.ClickGUI(arg);
				break;
			case "send":
				int at = arg.LastIndexOf(' ');
				GameObject.Find(arg.Substring(0, at))?.SendMessage(arg.Substring(at + 1));
				break;
			case "wait":
				waitUntil = Time.time + float.Parse(arg, CultureInfo.InvariantCulture);
				break;
			case "quit":
				Application.Quit();
				break;
			default:
				Engine.Print("unknown command: " + line);
				break;
		}
	}

	/// <summary>One frame; a tapped button is let go after the frame that saw it pressed.</summary>
	public static void Frame()
	{
		Engine.Step();
		foreach (string b in released)
		{
			Engine.SetButton(b, false);
		}
		released.Clear();
	}

	/// <summary>Runs the commands in order, as the start does with --fast.</summary>
	public static void Run(params string[] commands)
	{
		foreach (string c in commands)
		{
			if (Engine.quitRequested)
			{
				return;
			}
			Command(c);
			do
			{
				Frame();
			}
			while (Waiting && !Engine.quitRequested);
		}
	}
}
