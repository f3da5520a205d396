using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Place an instance of this class in a scene and refer it in AudioManager component inspector's editor.
/// The list of AudioLibrary helps you to gather or split your sounds in several basket.
/// Works at run-time only ( sound unicity is not checked )
/// </summary>
[Serializable]
public class AudioLibrary : MonoBehaviour
{
	/// <summary>
	/// Registers its sounds with the shared AudioManager while enabled, unless manualRegister is
	/// set; creates the manager when none exists.
	/// </summary>
	public List<Sound> sounds;
	public bool manualRegister = false;

	[HideInInspector]
	public bool extend;	// used in custom editor
	[HideInInspector]
	public string listShowFilter = string.Empty;

	void Awake() {
		if( AudioManager.instance == null ) {
			AudioManager.Create();
		}	
	}

	/// <summary>
	/// Points each sound's per-language data at the current language when one is set, then copies
	/// the resolved values into the plain fields.
	/// </summary>
	void Start() {
		foreach( Sound s in sounds ) {
			// In all cases we simply initiate the AudioClip as an external data holder
			if( LangConfig.instance != null ) {
				s.m_clip.setExternData( LangConfig.instance.currentAudioClipData );
				s.description.m_forcedDuration.setExternData( LangConfig.instance.currentFloatData );
				s.description.m_stepDelay.setExternData( LangConfig.instance.currentFloatData );
				s.description.m_defaultVolume.setExternData( LangConfig.instance.currentFloatData );
			}
			AudioClip clip = s.m_clip.audioClip;
			s.description.forcedDuration = (float)s.description.m_forcedDuration;
			s.description.stepDelay = (float)s.description.m_stepDelay;
			s.description.defaultVolume = (float)s.description.m_defaultVolume;
		}
	}

	void OnEnable() {
		if( manualRegister == false ) {
			RegisterAL();	
		}
	}
	
	void RegisterAL() {
		// Each change rebuilds every lookup in the manager, so register and unregister cost grows
		// with the total number of sounds.
		if( AudioManager.instance != null && !AudioManager.instance.audioLibraries.Contains( this ) ) {
			AudioManager.instance.audioLibraries.Add( this );
			AudioManager.instance.resetDicts();
		}
	}
	
	void UnRegisterAL() {
		if( AudioManager.instance != null && AudioManager.instance.audioLibraries.Contains( this ) ) {
			AudioManager.instance.audioLibraries.Remove( this );
			AudioManager.instance.resetDicts();
		}
	}
	
	void OnDisable() { 
		if( manualRegister == false ) {
			UnRegisterAL();
		}
	}
	
	/// <summary>
	/// Unregisters even when manualRegister is set.
	/// </summary>
	void OnDestroy() {
		UnRegisterAL();
		foreach( Sound s in sounds ) {
			s.destroy();
		}
	}
}
