// Stand-in for Unity's AudioSource (the engine is not available here): a clip that starts prints one line.
using System.Globalization;
using UnityEngine.Audio;

namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool mute { get; set; }
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;
		public bool bypassEffects { get; set; }
		public bool bypassListenerEffects { get; set; }
		public bool bypassReverbZones { get; set; }
		public float reverbZoneMix { get; set; } = 1f;
		public float spatialBlend { get; set; }
		public float spread { get; set; }
		public float minDistance { get; set; } = 1f;
		public float maxDistance { get; set; } = 500f;
		public float panStereo { get; set; }
		public float dopplerLevel { get; set; } = 1f;
		public AudioMixerGroup outputAudioMixerGroup { get; set; }

		AudioClip playing;
		float playStart;
		float oneShotEnd = -1f;

		// Playing until the clip's length has passed in simulated time (a looping clip until Stop);
		// a one-shot counts too.
		public bool isPlaying
		{
			get
			{
				float now = Time.time;
				if (playing != null && (loop || now <= playStart + playing.length))
					return true;
				return now <= oneShotEnd;
			}
		}

		public void Play()
		{
			playing = null;
			if (clip == null || !CanPlay())
				return;
			playing = clip;
			playStart = Time.time;
			Announce(gameObject, clip, volume, loop, mute);
		}

		public void Stop()
		{
			playing = null;
			oneShotEnd = -1f;
		}

		public void PlayOneShot(AudioClip clip)
		{
			PlayOneShot(clip, 1f);
		}

		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			if (clip == null || !CanPlay())
				return;
			float end = Time.time + clip.length;
			if (end > oneShotEnd)
				oneShotEnd = end;
			Announce(gameObject, clip, volume * volumeScale, false, mute);
		}

		// As Unity does, a source with playOnAwake plays its clip when it wakes or is enabled.
		void OnEnable()
		{
			if (playOnAwake && clip != null)
				Play();
		}

		// As Unity does, a disabled source stops.
		void OnDisable()
		{
			Stop();
		}

		bool CanPlay()
		{
			if (enabled && gameObject.activeInHierarchy)
				return true;
			Debug.LogWarning("Can not play a disabled audio source");
			return false;
		}

		// The audio line: `sound <object>: <clip> (vol <v>)`, then " loop" and " (muted)" when they apply.
		internal static void Announce(GameObject owner, AudioClip clip, float volume, bool loop, bool mute)
		{
			if (clip == null)
				return;
			string line = "sound " + owner.name + ": " + clip.name + " (vol " + volume.ToString("0.##", CultureInfo.InvariantCulture) + ")";
			if (loop)
				line += " loop";
			if (mute)
				line += " (muted)";
			Engine.Print(line);
		}
	}
}
