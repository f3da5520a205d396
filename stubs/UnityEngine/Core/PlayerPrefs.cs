// Stand-in for Unity's PlayerPrefs (the engine is not available here): a text file under persistentDataPath.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		const string FileName = "playerprefs.txt";
		static Dictionary<string, object> values;
		static string loadedFrom;

		public static int GetInt(string key)
		{
			return GetInt(key, 0);
		}

		public static int GetInt(string key, int defaultValue)
		{
			object v;
			return Values().TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
		}

		public static float GetFloat(string key)
		{
			object v;
			return Values().TryGetValue(key, out v) && v is float ? (float)v : 0f;
		}

		public static string GetString(string key)
		{
			object v;
			return Values().TryGetValue(key, out v) && v is string ? (string)v : "";
		}

		public static void SetInt(string key, int value)
		{
			Set(key, value);
		}

		public static void SetFloat(string key, float value)
		{
			Set(key, value);
		}

		public static void SetString(string key, string value)
		{
			Set(key, value ?? "");
		}

		static void Set(string key, object value)
		{
			Values()[key] = value;
			// Each set rewrites the whole file at once in this stub, whereas Unity keeps changes
			// in memory until PlayerPrefs.Save is called or the application quits.
			Save();
		}

		static string FilePath()
		{
			// This stub keeps prefs as a text file under persistentDataPath, while Unity keeps
			// them in a store of its own for each platform, such as the registry on Windows.
			return Path.Combine(Application.persistentDataPath, FileName);
		}

		static Dictionary<string, object> Values()
		{
			string path = FilePath();
			if (values != null && loadedFrom == path)
				return values;
			values = new Dictionary<string, object>();
			loadedFrom = path;
			if (!File.Exists(path))
				return values;
			foreach (string line in File.ReadAllLines(path))
			{
				string[] parts = line.Split('\t');
				if (parts.Length != 3)
					continue;
				string key = Unescape(parts[0]);
				string text = Unescape(parts[2]);
				if (parts[1] == "int")
					values[key] = int.Parse(text, CultureInfo.InvariantCulture);
				else if (parts[1] == "float")
					values[key] = float.Parse(text, CultureInfo.InvariantCulture);
				else
					values[key] = text;
			}
			return values;
		}

		static void Save()
		{
			var sb = new StringBuilder();
			foreach (var pair in values)
			{
				string kind = pair.Value is int ? "int" : pair.Value is float ? "float" : "string";
				string text = pair.Value is float ? ((float)pair.Value).ToString("R", CultureInfo.InvariantCulture) : System.Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
				sb.Append(Escape(pair.Key)).Append('\t').Append(kind).Append('\t').Append(Escape(text)).Append('\n');
			}
			Directory.CreateDirectory(Path.GetDirectoryName(loadedFrom));
			File.WriteAllText(loadedFrom, sb.ToString());
		}

		static string Escape(string s)
		{
			return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		}

		static string Unescape(string s)
		{
			var sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c == '\\' && i + 1 < s.Length)
				{
					char n = s[++i];
					sb.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
				}
				else
				{
					sb.Append(c);
				}
			}
			return sb.ToString();
		}

		// Forget the cache so that the file is read again (used by Engine.Reset).
		internal static void Forget()
		{
			values = null;
			loadedFrom = null;
		}
	}
}
