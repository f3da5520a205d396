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

		// The simulated speed of the network: an http:// body arrives over this many bytes a second of game time.
		public static float bytesPerSecond = 256f;

		readonly string url;
		byte[] data;
		string failure;
		float start, duration;
		AssetBundle bundle;

		// Both kinds of URL are read at once, so that runs stay repeatable; an http:// body is then
		// handed over as the simulated network brings it in.
		public WWW(string url)
		{
			this.url = url;
			start = Time.time;
			Uri uri;
			if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
				failure = "Invalid URL: " + url;
			else if (uri.IsFile)
				ReadFile("/" + Uri.UnescapeDataString(url.Substring("file:".Length)).TrimStart('/'));
			else if (uri.Scheme == "http" || uri.Scheme == "https")
				Fetch(uri);
			else
				failure = "Unsupported protocol: " + uri.Scheme;
		}

		public bool isDone
		{
			get { return Time.time >= start + duration; }
		}

		public float progress
		{
			get { return duration > 0f ? Math.Min(1f, (Time.time - start) / duration) : 1f; }
		}

		// Null on success, else what went wrong (an HTTP status other than 2xx is an error).
		public string error
		{
			get { return isDone ? failure : null; }
		}

		public byte[] bytes
		{
			get { return isDone && data != null ? data : new byte[0]; }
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
				data = File.ReadAllBytes(path);
			}
			catch (Exception)
			{
				failure = "Couldn't open file " + path;
			}
		}

		void Fetch(Uri uri)
		{
			try
			{
				using (HttpResponseMessage response = http.GetAsync(uri).GetAwaiter().GetResult())
				{
					if (!response.IsSuccessStatusCode)
					{
						failure = (int)response.StatusCode + " " + response.ReasonPhrase;
						return;
					}
					data = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
					duration = data.Length / bytesPerSecond;
				}
			}
			catch (TaskCanceledException)
			{
				failure = "Request timeout";
			}
			catch (Exception e)
			{
				failure = e.Message;
			}
		}
	}
}
