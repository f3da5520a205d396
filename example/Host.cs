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
	static readonly Queue<Touch[]> touchFrames = new Queue<Touch[]>();
	static Touch[] held = new Touch[0];

	public static bool Waiting { get { return Time.time < waitUntil || touchFrames.Count > 0; } }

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
		touchFrames.Clear();
		held = new Touch[0];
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
			case "touch":
				Touches(arg.Split(' '));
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

	/// <summary>Fingers played over frames: tap, doubletap, swipe DIR [slow], swipe2 DIR [slow], pinch in|out [slow], lift.</summary>
	static void Touches(string[] w)
	{
		Vector2 center = new Vector2(Screen.width / 2, Screen.height / 2);
		float step = w.Length > 2 && w[2] == "slow" ? 5f : 60f;
		Vector2 dir = w.Length < 2 ? Vector2.zero : w[1] == "up" ? Vector2.up : w[1] == "down" ? Vector2.up * -1f : w[1] == "left" ? Vector2.right * -1f : Vector2.right;
		Vector2 apart = Vector2.right * (w.Length > 1 && w[1] == "in" ? -1f : 1f);
		switch (w[0])
		{
			case "tap":
				Play(new[] { center }, Vector2.zero, Vector2.zero, 0);
				break;
			case "doubletap":
				Play(new[] { center }, Vector2.zero, Vector2.zero, 0);
				touchFrames.Enqueue(new Touch[0]);
				Play(new[] { center }, Vector2.zero, Vector2.zero, 0);
				break;
			case "swipe":
				Play(new[] { center }, dir * step, Vector2.zero, 6);
				break;
			case "swipe2":
				Play(new[] { center, center + Vector2.up * 200f }, dir * step * 3f, dir * step * 3f, 6);
				break;
			case "pinch":
				Play(new[] { center - Vector2.right * 200f, center + Vector2.right * 200f }, apart * (step / -2f), apart * (step / 2f), 6, true);
				break;
			case "lift":
				var up = new Touch[held.Length];
				for (int i = 0; i < held.Length; i++)
				{
					up[i] = held[i];
					up[i].phase = TouchPhase.Ended;
				}
				held = new Touch[0];
				touchFrames.Enqueue(up);
				break;
		}
	}

	/// <summary>Fingers put down at 'from', each moved by its step for that many frames, then lifted (or held until lift).</summary>
	static void Play(Vector2[] from, Vector2 step0, Vector2 step1, int moves, bool hold = false)
	{
		var now = new Touch[from.Length];
		for (int f = 0; f < from.Length; f++)
		{
			now[f] = new Touch { fingerId = f, position = from[f], deltaTime = Engine.fixedStep, phase = TouchPhase.Began };
		}
		touchFrames.Enqueue((Touch[])now.Clone());
		for (int m = 0; m <= moves; m++)
		{
			for (int f = 0; f < now.Length; f++)
			{
				Vector2 step = m < moves ? (f == 0 ? step0 : step1) : Vector2.zero;
				now[f].position = now[f].position + step;
				now[f].deltaPosition = step;
				now[f].phase = m < moves ? TouchPhase.Moved : hold ? TouchPhase.Stationary : TouchPhase.Ended;
			}
			touchFrames.Enqueue((Touch[])now.Clone());
		}
		if (hold)
		{
			held = now;
		}
	}

	/// <summary>One frame; a tapped button is let go after the frame that saw it pressed, and the fingers are played.</summary>
	public static void Frame()
	{
		Engine.SetTouches(touchFrames.Count > 0 ? touchFrames.Dequeue() : held);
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
