// Stand-in for Unity's AssetBundle, AssetBundleRequest and Caching (no real bundles here): a bundle is a text file, one clip a line, `name seconds`.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
	public class AssetBundle : Object
	{
		readonly List<AudioClip> clips = new List<AudioClip>();

		// Host side: reads a bundle's text; blank lines and lines starting with '#' are skipped, and a line
		// without a number of seconds is a clip of 1 s.
		public static AssetBundle Parse(string name, string text)
		{
			AssetBundle bundle = new AssetBundle();
			bundle.name = name;
			foreach (string raw in text.Split('\n'))
			{
				string line = raw.Trim();
				if (line.Length == 0 || line.StartsWith("#"))
					continue;
				string clipName = line;
				float seconds = 1f;
				int space = line.LastIndexOfAny(new[] { ' ', '\t' });
				if (space > 0 && float.TryParse(line.Substring(space + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
					clipName = line.Substring(0, space).Trim();
				else
					seconds = 1f;
				bundle.clips.Add(new AudioClip(clipName, seconds));
			}
			return bundle;
		}

		// Unity gives lowercase asset names; here they are the clips' names, lowercased.
		public string[] GetAllAssetNames()
		{
			return clips.ConvertAll(c => c.name.ToLowerInvariant()).ToArray();
		}

		public AssetBundleRequest LoadAllAssetsAsync<T>()
		{
			List<Object> found = new List<Object>();
			foreach (AudioClip clip in clips)
			{
				if (clip is T)
					found.Add(clip);
			}
			return new AssetBundleRequest(found.ToArray());
		}

		// Unload(true) destroys the clips loaded from the bundle too; Unload(false) leaves them alive.
		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects)
			{
				foreach (AudioClip clip in clips)
					DestroyImmediate(clip, true);
			}
			clips.Clear();
		}
	}

	public class AssetBundleRequest : AsyncOperation
	{
		internal AssetBundleRequest(Object[] assets)
		{
			allAssets = assets;
			isDone = true;
			progress = 1f;
		}

		public Object[] allAssets { get; private set; }
	}

	public static class Caching
	{
		// Nothing is cached here.
		public static bool CleanCache()
		{
			return true;
		}
	}
}
