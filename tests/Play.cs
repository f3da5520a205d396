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
