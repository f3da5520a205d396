using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

/// <summary>Runs the start (example/) as a player would: typed commands in, printed lines out.</summary>
public static class Play
{
	static readonly string exe = Path.Combine(AppContext.BaseDirectory, "Example.dll");

	/// <summary>A fresh save folder, so that each run starts as a first start unless it shares one.</summary>
	public static string NewSave()
	{
		string dir = Path.Combine(Path.GetTempPath(), "program-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		return dir;
	}

	/// <summary>Typed input that goes from a start with the bundles on disk, through the intro and a new game, into the level.</summary>
	public static readonly string[] ToLevel = { "wait 22", "tap Action 2", "wait 3", "tap Action 2", "wait 5" };

	static string prepared;

	/// <summary>These commands after the given ones.</summary>
	public static string[] Concat(this string[] first, params string[] then)
	{
		var all = new List<string>(first);
		all.AddRange(then);
		return all.ToArray();
	}

	/// <summary>A save folder in which a first start has already downloaded the bundles and heard the menu's instructions.</summary>
	public static string PreparedSave(Servers servers)
	{
		lock (exe)
		{
			if (prepared == null)
			{
				prepared = NewSave();
				Run(prepared, new[] { "wait 9", "tap Action 2", "wait 5", "tap Action 2", "wait 7", "tap Action 2", "wait 70" }, "--server", servers.url + "ok/");
			}
			string save = NewSave();
			foreach (string f in Directory.GetFiles(prepared, "*", SearchOption.AllDirectories))
			{
				string target = Path.Combine(save, Path.GetRelativePath(prepared, f));
				Directory.CreateDirectory(Path.GetDirectoryName(target));
				File.Copy(f, target);
			}
			return save;
		}
	}

	public static List<string> Run(string save, string[] commands, params string[] args)
	{
		var info = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
		info.ArgumentList.Add(exe);
		info.ArgumentList.Add("--fast");
		info.ArgumentList.Add("--save");
		info.ArgumentList.Add(save);
		foreach (string a in args)
		{
			info.ArgumentList.Add(a);
		}
		var lines = new List<string>();
		using (Process p = Process.Start(info))
		{
			p.OutputDataReceived += (s, e) => { if (e.Data != null) lock (lines) lines.Add(e.Data); };
			p.BeginOutputReadLine();
			foreach (string c in commands)
			{
				p.StandardInput.WriteLine(c);
			}
			p.StandardInput.Close();
			if (!p.WaitForExit(120000))
			{
				p.Kill();
			}
			p.WaitForExit();
		}
		return lines;
	}

	/// <summary>Changes one saved value in the stand-in's PlayerPrefs file, as an earlier run would have saved it.</summary>
	public static void SetPref(string save, string key, string value)
	{
		string file = Path.Combine(save, "playerprefs.txt");
		string[] lines = File.ReadAllLines(file);
		for (int i = 0; i < lines.Length; i++)
		{
			if (lines[i].StartsWith(key + "\t"))
			{
				lines[i] = lines[i].Substring(0, lines[i].LastIndexOf('\t') + 1) + value;
			}
		}
		File.WriteAllLines(file, lines);
	}

	/// <summary>Asserts that the texts come in this order, each after the one before.</summary>
	public static void InOrder(List<string> lines, params string[] texts)
	{
		int at = 0;
		foreach (string t in texts)
		{
			at = Find(lines, t, at);
			Xunit.Assert.True(at >= 0, t + " missing or out of order:\n" + string.Join("\n", lines));
		}
	}

	/// <summary>The index of the first line after 'from' that contains text, or -1.</summary>
	public static int Find(List<string> lines, string text, int from = 0)
	{
		for (int i = from; i < lines.Count; i++)
		{
			if (lines[i].Contains(text))
			{
				return i;
			}
		}
		return -1;
	}
}
