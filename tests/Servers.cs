/*
 * Serves three copies of stubs/server over HTTP with python3's http.server on loopback, for the
 * tests' --server argument. The constructor walks up from the test binaries to the folder holding
 * Program.slnx, copies the tree into ok, broken and nolang under a fresh temporary folder, and
 * deletes the files that each variant must lack. Dispose kills the server process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

/// <summary>The stand-in servers of stubs/server, served on 127.0.0.1 as the README starts them; "broken/" lacks one bundle and one spoken language name, "nolang/" the language index.</summary>
public sealed class Servers : IDisposable
{
	public readonly string url;
	readonly Process process;

	public Servers()
	{
		string repo = AppContext.BaseDirectory;
		while (!File.Exists(Path.Combine(repo, "Program.slnx")))
		{
			repo = Path.GetDirectoryName(repo);
		}
		string root = Play.NewSave();
		CopyTree(Path.Combine(repo, "stubs", "server"), Path.Combine(root, "ok"));
		CopyTree(Path.Combine(repo, "stubs", "server"), Path.Combine(root, "broken"));
		File.Delete(Path.Combine(root, "broken", "assets", "0.3", "win", "menu.fr"));
		File.Delete(Path.Combine(root, "broken", "lang", "EN", "english.mp3"));
		CopyTree(Path.Combine(repo, "stubs", "server"), Path.Combine(root, "nolang"));
		File.Delete(Path.Combine(root, "nolang", "lang", "lang.xml"));
		// Binding to port 0 lets the OS choose a free port, which is read and then released so
		// that the server can bind it.
		var listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		process = Process.Start(new ProcessStartInfo("python3", "-m http.server " + port + " --bind 127.0.0.1 --directory " + root) { RedirectStandardError = true, RedirectStandardOutput = true });
		// Both output streams are read asynchronously so that the server's logging cannot fill a
		// pipe and stall it.
		process.BeginErrorReadLine();
		process.BeginOutputReadLine();
		url = "http://127.0.0.1:" + port + "/";
		// Polls up to 100 times, 100 ms apart, about 10 s in all, until a connection succeeds; if
		// none does, the constructor returns anyway.
		for (int i = 0; i < 100; i++)
		{
			try
			{
				using (var c = new TcpClient("127.0.0.1", port)) return;
			}
			catch (SocketException)
			{
				Thread.Sleep(100);
			}
		}
	}

	/// <summary>
	/// Copies each file under its relative path, creating folders as needed; File.Copy throws if a
	/// target already exists, so each destination must be new.
	/// </summary>
	static void CopyTree(string from, string to)
	{
		foreach (string f in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
		{
			string target = Path.Combine(to, Path.GetRelativePath(from, f));
			Directory.CreateDirectory(Path.GetDirectoryName(target));
			File.Copy(f, target);
		}
	}

	public void Dispose()
	{
		process.Kill();
		process.WaitForExit();
	}
}
