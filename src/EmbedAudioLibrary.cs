/*
 * Indexes an inspector-filled array of EmbedAudioClip entries by category and by name in Awake,
 * then answers lookups and random picks from those dictionaries. Only entries seen at Awake, or
 * passed to Add later, can be found. OnDestroy empties the dictionaries.
 */
using UnityEngine;
using System.Collections.Generic;
public class EmbedAudioLibrary : MonoBehaviour {

		public string name;
		public EmbedAudioClip[] sounds;
		
		// Store sounds in various array
		public Dictionary<string, List<EmbedAudioClip>> soundByCategory = new Dictionary<string, List<EmbedAudioClip>>();
		public Dictionary<string, EmbedAudioClip> soundByName = new Dictionary<string, EmbedAudioClip>();
		public Dictionary<string, List<EmbedAudioClip>> listCache = new Dictionary<string, List<EmbedAudioClip>>();
		
		void Awake ()
		{
			foreach (EmbedAudioClip s in sounds) {
				
					Add (s);
			}
	}
		
		public void Add (EmbedAudioClip s)
		{
			// Entries that share a category go into one list in array order; an empty category
			// leaves the entry out of this index.
			if (s.category != string.Empty) {
				if (!soundByCategory.ContainsKey (s.category)) {
					soundByCategory.Add (s.category, new List<EmbedAudioClip>());
				}
				soundByCategory [s.category].Add (s);
			}
			
			// A missing name falls back to the clip's asset name, written back into the entry.
			if (string.IsNullOrEmpty (s.name) && s.audioClip != null) {
				s.name = s.audioClip.name;
			}
			if (s.name != string.Empty) {
				// With duplicate names, the first entry added wins; later ones can only be reached
				// through their category.
				if (!soundByName.ContainsKey (s.name)) {
					soundByName.Add (s.name, s);
				}
			}
		}
			
		public EmbedAudioClip getSoundByName (string soundName)
		{
			if (soundName == null || soundName == string.Empty) {
				return null;
			}
			if (soundByName.ContainsKey (soundName)) {
				return soundByName[soundName];
			}
			Debug.Log ("[EmbedAudioLibrary] could not find name : " + soundName);
			return null;
		}
	
		public List<EmbedAudioClip> getSoundCategoryList (string category, bool clone = false)
		{
			if (category == null || category == string.Empty) {
				return null;
			}
			// With clone, the caller gets a new list it may change; otherwise it gets the stored
			// list, and edits to it change the index.
			if (clone && soundByCategory.ContainsKey (category)) {
				return new List<EmbedAudioClip> (soundByCategory [category]);
			}
			else if (soundByCategory.ContainsKey (category)) {
				return soundByCategory [category];
			}
			Debug.Log ("[EmbedAudioLibrary] could not find category : " + category);
			return null;
		}

		public EmbedAudioClip getRandomSoundByCategory ( string category ) {
			if( category == null || category == string.Empty ) {
				return null;
			}
			List<EmbedAudioClip> list = getSoundCategoryList( category );
			if( list == null || list.Count == 0 ) {
				return null;
			}

			// The int overload of Random.Range excludes its upper bound, so every index from 0 to
			// Count-1 can be picked.
			return list[ UnityEngine.Random.Range( 0, list.Count ) ];
		}
		
		public EmbedAudioClip getRandomSoundFromList ( List<EmbedAudioClip> list ) {
			if( list == null || list.Count == 0 ) {
				return null;
			}
			return list[ UnityEngine.Random.Range( 0, list.Count ) ];
		}

	void OnDestroy ()
	{
		soundByCategory.Clear ();
		soundByName.Clear ();
		listCache.Clear ();
	}
}
