// Stand-in for Two Big Ears' 3Dception plug-in (TBE_3DCore; no spatial audio here): its components keep their values and play through the stand-in's sound lines.
using UnityEngine;

namespace TBE_3DCore
{
	public class TBE_Filter : MonoBehaviour
	{
		public float rollOffFactor { get; set; } = 1f;
		public bool dopplerToggle { get; set; }
		public bool roomToggle { get; set; }
	}

	public class TBE_AmbiArray : MonoBehaviour
	{
		public float volume { get; set; } = 1f;
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;
		public AudioClip clipWX { get; set; }
		public AudioClip clipYZ { get; set; }

		// The two clips play together; the line names clipWX.
		public void Play()
		{
			if (clipWX == null || !enabled || !gameObject.activeInHierarchy)
				return;
			AudioSource.Announce(gameObject, clipWX, volume, false, mute);
		}

		void OnEnable()
		{
			if (playOnAwake)
				Play();
		}
	}

	public class TBE_Source : MonoBehaviour
	{
		public void PlayOneShot(AudioClip clip, float volume)
		{
			if (clip == null || !enabled || !gameObject.activeInHierarchy)
				return;
			AudioSource.Announce(gameObject, clip, volume, false, false);
		}
	}

	public class TBE_RoomProperties : MonoBehaviour
	{
	}

	public static class TBE_GlobalListener
	{
		public static string VERSION = "1.1.2";
	}

	public static class TBEngine
	{
		public static int getVersionMajor()
		{
			return 1;
		}

		public static int getVersionMinor()
		{
			return 1;
		}

		public static int getVersionPatch()
		{
			return 2;
		}

		public static string getLicenseStatus()
		{
			return "stand-in";
		}
	}

	public static class TBSource
	{
		// The live TBE_Filter components.
		public static int getNumberOfSources()
		{
			return Engine.LiveObjects<TBE_Filter>().Count;
		}
	}
}
