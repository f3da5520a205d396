using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Singleton index of the sounds in every registered library, by name, category, type and group.
/// </summary>
[Serializable]
public class AudioManager : MonoBehaviour
{	
	protected static AudioManager _instance;
	
	public Dictionary<string, List<Sound>> soundByCategory = new Dictionary<string, List<Sound>>(); // Store sounds by category tag, if it's over a general performance case 
	public Dictionary<string, List<Sound>> soundByType = new Dictionary<string, List<Sound>>(); // Store sounds by type
	public Dictionary<SoundGroup, List<Sound>> soundByGroup = new Dictionary<SoundGroup, List<Sound>>(); // Store sounds by group
	public Dictionary<string, Sound> soundByName = new Dictionary<string, Sound>();// if difference of matching exists between sound name and asset clip name

	public Dictionary<string, List<Sound>> listCache = new Dictionary<string, List<Sound>>();	// Store all temporary 'custom' list like axbxcx etc...
	public List<AudioLibrary> audioLibraries = new List<AudioLibrary>();// the main and essential link to the several db
	
	public List<string> soundNames = new List<string>(); // Gather all 'unique name' to show them in an autocompletion list to urge users to reuse an effective name allows for finding the sound

	public static void Clean() {
		if( instance != null ) {
			instance.resetDicts();
		}
	}
			
	public static AudioManager instance {
		get {	// WARNING, if u want to store the instance, check not null first			
			return _instance;
		}
	}

	public static bool exists {
		get {	// WARNING, if u want to store the instance, check not null first
			if( _instance == null || _instance.gameObject == null ) {
				return false;
			}
			return true;
		}
	}
	
	/// <summary>
	/// Reuses an object named "AudioManager" if one exists; that object may lack the component,
	/// leaving the instance null.
	/// </summary>
	public static AudioManager Create() {
	    if( _instance == null )
		{
			GameObject go = GameObject.Find( "AudioManager" );
			if( go == null ) {
				go = new GameObject();
				go.name = "AudioManager";
				DontDestroyOnLoad( go );
				_instance = go.AddComponent<AudioManager>();
			} else {
				_instance = go.GetComponent<AudioManager>();
			}
		}
		return _instance;
	}
	
	// Call it to parse each audio library 'refs' to fill sound families and list dictionnaries
	// And split each sound into several dicts
	public void resetDicts() {
		soundByCategory.Clear();
		soundByGroup.Clear();
		soundByName.Clear();
		soundByType.Clear();
		listCache.Clear();
		soundNames.Clear();
		
		foreach( AudioLibrary library in audioLibraries ) {
			foreach( Sound s in library.sounds ) {
				AddSound( s );
			}
		}
	}
	
	public void AddSound( Sound s ) {
		// A sound category is optional
		if( s.description.category != string.Empty ) {
			// cat
			if( !soundByCategory.ContainsKey( s.description.category ) ) {
				soundByCategory.Add( s.description.category, new List<Sound>() );
			}
			soundByCategory[s.description.category].Add( s );
		}

		// group
		if( !soundByGroup.ContainsKey( s.description.group ) ) {
			soundByGroup.Add( s.description.group, new List<Sound>() );
		}
		soundByGroup[s.description.group].Add( s );

		// type
		if( s.description.type != string.Empty ) {
			if( !soundByType.ContainsKey( s.description.type ) ) {
				soundByType.Add( s.description.type, new List<Sound>() );
			}
			soundByType[s.description.type].Add( s );
		}
			
		// name, may differ from the clip's asset name
		if( s.description.name != string.Empty && !soundByName.ContainsKey( s.description.name ) ) {
			soundByName.Add( s.description.name, s );
			soundNames.Add( s.description.name );
		}
	}

	void Start () {
		resetDicts();
	}
		
	#region GET BY NAME
	public Sound getSoundByName( string soundName ) {
		if( soundName == null || soundName == string.Empty ) {
			return null;
		}
		if( soundByName.ContainsKey( soundName ) ) {
			return soundByName[soundName];
		}
		Debug.Log( "[AudioManager] could not find name : " + soundName );
		return null;
	}
	#endregion
	
	#region GET BY CATEGORY (optionnal)
	/// <summary>
	/// Without clone the stored list itself is returned, so changing it changes the index.
	/// </summary>
	public List<Sound> getSoundCategoryList( string category, bool clone = false ) {
		if( category == null || category == string.Empty ) {
			return null;
		}
		if( clone && soundByCategory.ContainsKey( category ) ) {
			return new List<Sound>( soundByCategory[category] );
		} else if( soundByCategory.ContainsKey( category ) ) {
			return soundByCategory[category];
		}
		Debug.Log( "[AudioManager] could not find category : " + category );
		return null;
	}
	#endregion
	#region GET BY TYPE (optionnal)
	public List<Sound> getSoundTypeList( string type, bool clone = false ) {
		if( type == null || type == string.Empty ) {
			return null;
		}
		if( clone && soundByType.ContainsKey( type ) ) {
			return new List<Sound>( soundByType[type] );
		} else if( soundByType.ContainsKey( type ) ) {
			return soundByType[type];
		}
		Debug.Log( "[AudioManager] could not find type : " + type );
		return null;
	}

	// for a category, I want to pick a list wherein sounds have a specific type,  then pick a random on of consequence
	public List<Sound> getSoundListCategoryType( string category, string type ) {
		if( category == null || category == string.Empty ) {
			return null;
		}
		if( type == null || type == string.Empty ) {
			return null;
		}
		if( listCache.ContainsKey( category + "_" + type ) ) {
			return listCache[category + "_" + type];
		}
		List<Sound> _l = getSoundCategoryList( category, true );
		if( _l != null ) {
			_l.RemoveAll( delegate( Sound item ) {
				return ( item.description.type != type );
			});
			listCache.Add( category + "_" + type, _l );
			return _l;
		}
		return null;
	}
	#endregion
	
	#region GET BY GROUP
	public List<Sound> getSoundGroupList( SoundGroup group, bool clone = false ) {
		if( clone && soundByGroup.ContainsKey( group ) ) {
			return new List<Sound>( soundByGroup[group] );	// sounds are stored as copy, if you use it you can change the content
		} else if( soundByGroup.ContainsKey( group ) ) {
			return soundByGroup[group];
		}
		Debug.Log( "[AudioManager] could not find group : " + group );
		return null;
	}
	#endregion
	
	// overload similar methods, to visualize regarding use cases

	public Sound getRandomSoundByGroup( SoundGroup group ) {
		List<Sound> list = getSoundGroupList( group );
		if( list == null || list.Count == 0 ) {
			return null;
		}
		// The integer Range excludes the upper bound, so every index from 0 to Count minus 1 can
		// be picked.
		return list[ UnityEngine.Random.Range( 0, list.Count ) ];
	}

	public Sound getRandomSoundByType( string type ) {
		if( type == null || type == string.Empty ) {
			return null;
		}
		List<Sound> list = getSoundTypeList( type );
		if( list == null || list.Count == 0 ) {
			return null;
		}
		return list[ UnityEngine.Random.Range( 0, list.Count ) ];
	}

	public Sound getRandomSoundByCategory( string category ) {
		if( category == null || category == string.Empty ) {
			return null;
		}
		List<Sound> list = getSoundCategoryList( category );
		if( list == null || list.Count == 0 ) {
			return null;
		}
		return list[ UnityEngine.Random.Range( 0, list.Count ) ];
	}

	public Sound getRandomSoundFromList( List<Sound> list ) {
		if( list == null || list.Count == 0 ) {
			return null;
		}
		return list[ UnityEngine.Random.Range( 0, list.Count ) ];
	}

}
