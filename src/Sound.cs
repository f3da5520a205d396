/*
 * Wraps a sound description and an externally stored clip, resolving the clip on first use and
 * caching it, then plays it as a one-shot on a plain or spatial source at the description's
 * default volume when no volume is given.
 */
using UnityEngine;
using TBE_3DCore;
using System;

[Serializable]
public class Sound
{

	[SerializeField]
	public SoundDescription description;
	[SerializeField]
	public ExternAudioClip m_clip;
	AudioClip _clip;

	public static bool debug = false;

	public AudioClip audioClip
	{
		get
		{
			// While the clip stays null it is fetched again, and the error logged, on every
			// access.
			if (_clip == null)
			{
				_clip = m_clip.audioClip;
				if (_clip == null)
				{
					Debug.LogError("No AudioClip for " + m_clip.getKey());
				}
			}
			return _clip;
		}
	}

	public void playOneShot(TBE_Source source, float volume = -1)
	{
		Log("[Sound] playing sound " + description.category + " " + description.type + " " + description.name);
		source.PlayOneShot(audioClip, volume < 0 ? description.defaultVolume : volume);
	}

	public void playOneShot(AudioSource source, float volume = -1)
	{
		Log("[Sound] playing sound " + description.category + " " + description.type + " " + description.name);
		// A negative volume selects the default, and values above 1 are capped to 1, unlike the
		// TBE overload.
		source.PlayOneShot(audioClip, volume < 0 ? description.defaultVolume : (volume > 1 ? 1 : volume));
	}

	public void destroy()
	{
		m_clip.destroy();
		// With the cache cleared, the next access fetches the clip again.
		_clip = null;
	}

	void Log(string str)
	{
		if (debug)
			Debug.Log(str);
	}
}
