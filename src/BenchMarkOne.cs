/*
 * Runs a manual audio load test in which on-screen buttons add, remove, mute or unmute looping
 * sources. Each source is an AudioSource plus a spatial filter on its own child object. List order
 * decides which source each button acts on, and after every add or remove all sources are spread
 * evenly on a circle of radius 4 around this object. Counts of all and of active sources are shown
 * on screen.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class BenchMarkSourceObject
{
	public AudioSource audioSource;
	public TBE_3DCore.TBE_Filter tbeFilter;
	public GameObject gameObject;
	/// <summary>
	/// False while muted with its filter disabled; activeSources counts the true ones.
	/// </summary>
	public bool activated;
}

public class BenchMarkOne : MonoBehaviour {

	public AudioClip[] audioClips;
	public AudioMixer mainMixer;
	public AudioMixerGroup audioMixerGroup;

	[HideInInspector]
	protected List<BenchMarkSourceObject> sources;
	[HideInInspector]
	protected int numSources;
	[HideInInspector]
	protected int activeSources;
	protected int numTouches;

	protected float cutoffFrequency;
	protected float cutoffPhase;
	protected List<Vector2> touchPos = new List<Vector2>();

	void Start () {
		sources = new List<BenchMarkSourceObject>();
	}
	
	void OnGUI () {
		if(GUI.Button(new Rect(10, 70, 200, 30), "Add Source"))
		{
			AddSource();
		}
		if(GUI.Button(new Rect(10, 100, 200, 30), "Remove Source"))
		{
			RemoveSource();
		}
		if(GUI.Button(new Rect(10, 130, 200, 30), "Deactivate Source"))
		{
			DeactivateSource();
		}
		if(GUI.Button(new Rect(10, 160, 200, 30), "Reactivate Source"))
		{
			ReactivateSource();
		}
		GUI.Label(new Rect(10, 190, 200,30), "num sources :" + numSources);
		GUI.Label(new Rect(10, 210, 200,30), "num active sources :" + activeSources);
		GUI.Label(new Rect(10, 230, 200,30), "cutoff frequency :" + cutoffFrequency);
	}
	/// <summary>
	/// A new source starts looping a random clip at full volume, routed to the configured mixer
	/// group.
	/// </summary>
	void AddSource()
	{
		BenchMarkSourceObject newSourceObject = new BenchMarkSourceObject();
		newSourceObject.activated = true;
		newSourceObject.gameObject = new GameObject();
		newSourceObject.gameObject.name = "Source" + numSources.ToString();
		newSourceObject.audioSource = newSourceObject.gameObject.AddComponent<AudioSource>();
		newSourceObject.tbeFilter = newSourceObject.gameObject.AddComponent<TBE_3DCore.TBE_Filter>();
		newSourceObject.gameObject.transform.parent = this.transform;
		
		newSourceObject.audioSource.outputAudioMixerGroup = audioMixerGroup;
		newSourceObject.audioSource.clip = GetRandomClip();
		newSourceObject.audioSource.volume = 1;
		newSourceObject.audioSource.loop = true;
		newSourceObject.audioSource.Play();
		
		sources.Add (newSourceObject);
		numSources++;
		activeSources++;
		ArrangeSourceObjects();
	}

	void RemoveSource()
	{
		if(sources.Count == 0) return;

		// Removal always takes the oldest source, at index 0.
		BenchMarkSourceObject _Source = sources[0];
		sources.Remove(_Source);
		Destroy(_Source.gameObject);

		numSources--;
		if(_Source.activated) activeSources--;

		ArrangeSourceObjects();
	}

	/// <summary>
	/// Mutes and disables the filter of the first active source in list order; nothing happens when
	/// none is active.
	/// </summary>
	void DeactivateSource()
	{
		if(sources.Count == 0) return;

		int index = -1;

		for(int i = 0; i<sources.Count; i++)
		{
			BenchMarkSourceObject _Source = sources[i];
			if(_Source.activated)
			{
				index = i;
				break;
			}
		}
		if(index == -1) return;

		BenchMarkSourceObject Source = sources[index];
		Source.activated = false;
		Source.audioSource.mute = true;
		Source.tbeFilter.enabled = false;
		activeSources--;
	}

	/// <summary>
	/// Undoes DeactivateSource on the first inactive source in list order.
	/// </summary>
	void ReactivateSource()
	{
		if(sources.Count == 0) return;

		int index = -1;
		
		for(int i = 0; i<sources.Count; i++)
		{
			BenchMarkSourceObject _Source = sources[i];
			if(!_Source.activated)
			{
				index = i;
				break;
			}
		}
		if(index == -1) return;
		
		BenchMarkSourceObject Source = sources[index];
		Source.activated = true;
		Source.audioSource.mute = false;
		Source.tbeFilter.enabled = true;
		activeSources++;
	}

	void ArrangeSourceObjects()
	{
		if(sources.Count == 0) return;

		// Source i sits at i times 360/numSources degrees around the up axis, 4 units out; with 3
		// sources that is 0, 120 and 240 degrees.
		float sectorAngle = 360f/numSources;

		for(int i = 0; i<sources.Count; i++)
		{
			BenchMarkSourceObject _Source = sources[i];
			_Source.gameObject.transform.localPosition = Quaternion.AngleAxis(sectorAngle*i, Vector3.up)*(Vector3.right*4);
		}
	}

	AudioClip GetRandomClip()
	{
		// The integer Range excludes its upper bound, so every clip can be picked; an empty array
		// throws on the index.
		return audioClips[Random.Range(0, audioClips.Length)];
	}

	void Update () {
		
	}
}
