/*
 * Drives the sound on its GameObject through a TBE_AmbiArray when one is present, otherwise
 * through its AudioSource and TBE_Filter, behind one volume, mute and enable interface. Start
 * finds the components, sets play-on-awake, records baseVolume, loads localized clips, plays or
 * assigns them, adds the object to the shared static list and sets its initial distance state.
 * With disableByDistance, Update recomputes insideDistance each frame, and its setter fades the
 * sound in or out only when the value changes. Fades run through one tweenfade coroutine, so a new
 * fade replaces the old one. PlaySound plays a one-shot from the audio manager and reports when it
 * ends.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TBE_3DCore;

public class LowPassCoroutinesDescriptor 
{
	public System.Collections.IEnumerator coroutine; 
	public bool done;
}

public class LowPassFrequencies 
{ 
	public static float ON = 650f;
	public static float OFF = 22000f;
}
public class AudioGameObject : MonoBehaviour {
	protected TBE_Filter _tbeFilter;	
	protected AudioSource _audioSource;
	protected TBE_AmbiArray _ambiarray;

	protected float _volume;
	protected bool _mute;
	protected bool _enable;
	protected bool isPlayingSound;
	
	public string category = string.Empty;

	/// <summary>
	/// Created lazily by the first Start, so list is null until some instance has started.
	/// </summary>
	protected static	List<AudioGameObject>	_list;
	
	public bool environmental = true;

	public bool overridePlayOnStart;
	
	public bool playOnStart = true;

	[SerializeField]
	[HideInInspector]
	public ExternAudioClip	audioClip;
	[SerializeField]
	[HideInInspector]
	public ExternAudioClip	WXAudioClip;
	[SerializeField]
	[HideInInspector]
	public ExternAudioClip	YZAudioClip;
	
	public TBE_Filter tbeFilter
	{ get {return _tbeFilter; } }
	
	public bool disableByDistance;
	
	[Range(0f, 10000f)]
	public float sqrDisableDistance = 100f;
	
	public bool fade;
	public float fadeDuration = 1f;
	
	public AudioSource audioSource
	{ get {return _audioSource;} }
	
	public TBE_AmbiArray ambiarray
	{get {return _ambiarray;}}
	
	/// <summary>
	/// Each accessor goes to the ambi array first, then the audio source, and otherwise uses only
	/// the cached field; the setters update the cache in every branch.
	/// </summary>
	public float volume { get {
			if(_ambiarray) {
				return _ambiarray.volume;
			} else if(_audioSource) {				
				return _audioSource.volume;
			} else {
				return _volume;
			}
		} set {
			if(_ambiarray) {
				_ambiarray.volume = _volume = value;
			} else if(_audioSource) {
				_audioSource.volume = _volume = value;
			} else {
				_volume = value;
			}
	}}
	
	/// <summary>
	/// Unlike volume, the source branch needs both a filter and a source; with neither that nor an
	/// ambi array the getter reports muted.
	/// </summary>
	public bool mute { get {
			if(_ambiarray) {
				return _ambiarray.mute;
			} else if(_tbeFilter && _audioSource) {
				return _audioSource.mute;
			} else {
				return true;
			}
		} set {
			if(_ambiarray) {
				_ambiarray.mute = _mute = value;
			} else if(_tbeFilter && _audioSource) {
				_audioSource.mute = _mute = value;
			} else {
				_mute = value;
			}}}
	
	public bool enable { get {
			if(_ambiarray) {
				return _ambiarray.enabled;
			} else if(_tbeFilter) {
				return _tbeFilter.enabled;
			} else {
				return false;
			}
		} set {
			if(_ambiarray) {
				_ambiarray.enabled = _enable = value;
			} else if(_tbeFilter) {
				_tbeFilter.enabled = _enable = value;
			} else {
				_enable = value;
			}}}

	protected	float lastVolume = 1f;

	protected List<LowPassCoroutinesDescriptor> LowPassCoroutines = new List<LowPassCoroutinesDescriptor>();
	
	// used only for editors
	[HideInInspector]
	public	float	init_rollOffFactor = -1f;
	[HideInInspector]
	public	float	init_volume = -1f;
	[HideInInspector]
	public	float	init_cutOffFrequency = -1f;
	[HideInInspector]
	public	float	init_resonanceQ = -1f;
	
	[HideInInspector]	
	public	float	baseVolume = 1f;

	public	bool	startDisabled;
	
	protected bool	disabled;

	protected float lastSqrDist = -1f; 
	
	public static List<AudioGameObject> list
	{ get { return _list; } }
	 
	virtual protected void Start()
	{
		if(_list == null)
			_list = new List<AudioGameObject>();
		
		_audioSource = gameObject.GetComponent<AudioSource>();
		
		_tbeFilter= gameObject.GetComponent<TBE_Filter>();
		_ambiarray = gameObject.GetComponent<TBE_AmbiArray>();

		if(_ambiarray != null) {
			if(overridePlayOnStart) {
				_ambiarray.playOnAwake = playOnStart;
			} else {
				_ambiarray.playOnAwake = false;
			}
			// baseVolume is the volume set on the component before Start, and is the level that
			// fades and reactivation return to.
			baseVolume  = _ambiarray.volume;
		} else {
			if(overridePlayOnStart) {
				_audioSource.playOnAwake = playOnStart;
			} else {
				_audioSource.playOnAwake = false;
			}
			baseVolume = _audioSource.volume;
		}

		if(LangConfig.instance != null)
		{
			audioClip.setExternData(LangConfig.instance.currentAudioClipData);
			WXAudioClip.setExternData(LangConfig.instance.currentAudioClipData);
			YZAudioClip.setExternData(LangConfig.instance.currentAudioClipData);
		}

		if(playOnStart) {
			// A single clip wins over the WX and YZ pair; the pair is used only when both halves
			// are present.
			if(audioClip != null && audioClip.audioClip != null) {
				_audioSource.clip = audioClip.audioClip;
				_audioSource.Play();
			} else if(WXAudioClip != null && WXAudioClip.audioClip != null && YZAudioClip != null && YZAudioClip.audioClip != null) {
				_ambiarray.clipWX = WXAudioClip.audioClip;
				_ambiarray.clipYZ = YZAudioClip.audioClip;
				_ambiarray.Play();
			}
		} else {
			if(audioClip != null && audioClip.audioClip != null) {
				_audioSource.clip = audioClip.audioClip;
			} else if(WXAudioClip != null && WXAudioClip.audioClip != null && YZAudioClip != null && YZAudioClip.audioClip != null) {
				_ambiarray.clipWX = WXAudioClip.audioClip;
				_ambiarray.clipYZ = YZAudioClip.audioClip;
			}
		}
		
		// add the finished audiogameObject in the list
		_list.Add(this);

		if(disableByDistance)
		{
			float sqrDist = (transform.position - Hero.current.transform.position).sqrMagnitude;
			// This is the same test as Update, with sqrDisableDistance as a squared distance: at
			// the default 100, a hero 12 units away gives 144 and the object starts silenced.
			// Setting insideDistance to true here also changes it from its default false, so the
			// setter starts a fade out as well. At exactly the threshold neither branch runs.
			if(sqrDist > sqrDisableDistance) {
				mute   = true;
				enable = false;
				disabled = true;
				volume = 0;
				insideDistance = true;
			} else if(sqrDist < sqrDisableDistance) {
				mute = false;
				enable = true;
				disabled = false;
				volume = baseVolume;
				insideDistance = false;
			}
			lastSqrDist = sqrDist;
		} else if(startDisabled) {
			mute = true;
			enable = false;
			disabled = true;
			volume = 0;

			float sqrDist = (transform.position - Hero.current.transform.position).sqrMagnitude;
			insideDistance = sqrDist > sqrDisableDistance;
		}
	}
	
	protected	bool _insideDistance;
	
	/// <summary>
	/// The flag is true when the hero is farther than the threshold. A change from true to false
	/// fades in, a change from false to true fades out, and assigning the same value again does
	/// nothing.
	/// </summary>
	public bool insideDistance
	{ set {
			if(_insideDistance != value) {
				if(_insideDistance) {
					FadeInToActivate();
				} else {
					FadeOutToDeactivate();
				}
			}
			_insideDistance = value;
		}
		get { return _insideDistance; }}

	virtual protected void Update () {
		if(disableByDistance && Hero.current != null) {

			float sqrDist = (transform.position - Hero.current.transform.position).sqrMagnitude;
			insideDistance = sqrDist > sqrDisableDistance;
		}
	}
	
	protected System.Collections.IEnumerator fadeCoroutine;
	
	public void FadeInToActivate()
	{
		if(fade) {
			// Stopping the running fade first keeps two coroutines from writing volume at the same
			// time.
			if(fadeCoroutine != null)
				StopCoroutine(fadeCoroutine);
			StartCoroutine(fadeCoroutine = tweenfade(false));
		} else {
			mute   = false;
			enable = true;
			volume = baseVolume;
			disabled = false;
		}
	}
	
	public void FadeOutToDeactivate()
	{
		if(fade) {
			if(fadeCoroutine != null)
				StopCoroutine(fadeCoroutine);
			StartCoroutine(fadeCoroutine = tweenfade());
		} else {
			mute   = true;
			enable = false;
			volume = 0;
			disabled = true;
		}
	}
	
	private System.Collections.IEnumerator tweenfade(bool disable = true) {
		var currVolume = volume;
		var targetVolume = disable ? 0f : baseVolume;

		var startTime = Time.time;
		var currTime = 0f;
		var t = 0f; 
		
		// On fade in, the sound is unmuted and enabled before the ramp so the rising volume is
		// heard; on fade out, muting waits until the ramp ends.
		if(!disable) {
			mute = false;
			enable = true;
		}

		// Progress is elapsed time over fadeDuration: with fadeDuration 2 and baseVolume 0.8, a
		// fade in from 0 reaches 0.4 after 1 s. A fadeDuration of 0 or less skips the loop and
		// jumps straight to the target.
		while(currTime < fadeDuration) {
			t = currTime / fadeDuration;
			volume = Mathf.Lerp(currVolume, targetVolume, t);
			
			yield return null;
			
			currTime = Time.time - startTime;
		}
		
		volume = targetVolume;
		
		if(disable) {
			mute = true;
			enable = false;
		}
		
		disabled = disable;
		
		yield return null;
	}

	public Coroutine PlaySound(string soundName, System.Action onComplete = null, float v = 1f)
	{
		Sound sound = AudioManager.instance.getRandomSoundByCategory(soundName);

		if(sound != null) {	
			isPlayingSound = true;
			sound.playOneShot(_audioSource, -1f);
			return StartCoroutine(WaitForSoundEnd(sound, onComplete));
		} else {
			Debug.Log("Enemy.PlaySound couldn't find " + soundName + " sound.");
		}

		return null;
	}
	
	protected System.Collections.IEnumerator WaitForSoundEnd(Sound sound, System.Action onComplete) {
		isPlayingSound   = true;
		// Without a clip there is no wait, so onComplete runs at once, from within StartCoroutine.
		if (sound.audioClip != null) {
			yield return new WaitForSeconds(sound.audioClip.length);
		}
		isPlayingSound = false;

		if (onComplete != null) {
			onComplete();
		}
	}

	virtual protected void OnDestroy() {
		if (_list != null)
			_list.Remove (this);
	}

	protected	void StopCoroutines(List<LowPassCoroutinesDescriptor> of)
	{
		foreach(LowPassCoroutinesDescriptor descriptor in of)
			descriptor.done = true;
	}
}
