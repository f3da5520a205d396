// Stand-in for Unity's AudioMixer and AudioMixerGroup (the engine is not available here): the mixer keeps its exposed float parameters.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		readonly Dictionary<string, float> defaults = new Dictionary<string, float>();
		readonly Dictionary<string, float> values = new Dictionary<string, float>();

		// Host side: exposes a parameter with the value it has when nothing overrides it.
		public void Expose(string name, float defaultValue)
		{
			defaults[name] = defaultValue;
		}

		public bool SetFloat(string name, float value)
		{
			if (!defaults.ContainsKey(name))
				return false;
			values[name] = value;
			return true;
		}

		public bool GetFloat(string name, out float value)
		{
			if (values.TryGetValue(name, out value))
				return true;
			return defaults.TryGetValue(name, out value);
		}

		public bool ClearFloat(string name)
		{
			if (!defaults.ContainsKey(name))
				return false;
			values.Remove(name);
			return true;
		}
	}

	public class AudioMixerGroup : Object
	{
	}
}
