// Stand-in for Unity's WWW (the engine is not available here): fetches file:// and http:// URLs; bundles and clips come from the stand-in's text formats.
using System;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : YieldInstruction, IDisposable
	{
		static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

		readonly string url;
		readonly object gate = new object();
		byte[] data;
		string failure;
		float loaded;
		bool done;
		AssetBundle bundle;

		// A file:// URL is read at once, so that runs stay repeatable; an http:// URL is fetched on a
		// background task.
		public WWW(string url)
		{
			this.url = url;
			Uri uri;
			if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
				Finish(null, "Invalid URL: " + url);
			else if (uri.IsFile)
				ReadFile(uri.LocalPath);
			else if (uri.Scheme == "http" || uri.Scheme == "https")
				Task.Run(() => Fetch(uri));
			else
				Finish(null, "Unsupported protocol: " + uri.Scheme);
		}

		public bool isDone
		{
			get { lock (gate) return done; }
		}

		public float progress
		{
			get { lock (gate) return done ? 1f : loaded; }
		}

		// Null on success, else what went wrong (an HTTP status other than 2xx is an error).
		public string error
		{
			get { lock (gate) return failure; }
		}

		public byte[] bytes
		{
			get { lock (gate) return data ?? new byte[0]; }
		}

		public string text
		{
			get
			{
				byte[] body = bytes;
				return new UTF8Encoding(false).GetString(body).TrimStart('\uFEFF');
			}
		}

		// The body read as a stand-in bundle, named after the URL's last path segment.
		public AssetBundle assetBundle
		{
			get
			{
				if (!isDone || error != null)
					return null;
				if (bundle == null)
					bundle = AssetBundle.Parse(LastSegment(), text);
				return bundle;
			}
		}

		internal override bool keepWaiting => !isDone;

		// A blank clip named after the URL's file; its length is the body read as seconds, else 1 s.
		public AudioClip GetAudioClip(bool threeD, bool stream)
		{
			if (!isDone || error != null)
				return null;
			float seconds;
			if (!float.TryParse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
				seconds = 1f;
			return new AudioClip(Path.GetFileNameWithoutExtension(LastSegment()), seconds);
		}

		public void Dispose()
		{
		}

		string LastSegment()
		{
			string path = url;
			Uri uri;
			if (Uri.TryCreate(url, UriKind.Absolute, out uri))
				path = Uri.UnescapeDataString(uri.AbsolutePath);
			return path.Substring(path.LastIndexOf('/') + 1);
		}

		void ReadFile(string path)
		{
			try
			{
				Finish(File.ReadAllBytes(path), null);
			}
			catch (Exception)
			{
				Finish(null, "Couldn't open file " + path);
			}
		}

		async Task Fetch(Uri uri)
		{
			try
			{
				using (HttpResponseMessage response = await http.GetAsync(uri, HttpCompletionOption.ResponseHeadersRead))
				{
					if (!response.IsSuccessStatusCode)
					{
						Finish(null, (int)response.StatusCode + " " + response.ReasonPhrase);
						return;
					}
					long total = response.Content.Headers.ContentLength ?? -1;
					MemoryStream body = new MemoryStream();
					using (Stream stream = await response.Content.ReadAsStreamAsync())
					{
						byte[] buffer = new byte[16384];
						int n;
						while ((n = await stream.ReadAsync(buffer, 0, buffer.Length)) > 0)
						{
							body.Write(buffer, 0, n);
							if (total > 0)
							{
								lock (gate)
									loaded = Math.Min(0.99f, (float)body.Length / total);
							}
						}
					}
					Finish(body.ToArray(), null);
				}
			}
			catch (TaskCanceledException)
			{
				Finish(null, "Request timeout");
			}
			catch (Exception e)
			{
				Finish(null, e.Message);
			}
		}

		void Finish(byte[] body, string message)
		{
			lock (gate)
			{
				data = body;
				failure = message;
				done = true;
			}
		}
	}
}
