/*
 * Resolves an audio clip from one of two sources: a name looked up by key in a shared
 * ExternAudioClipData table (extern mode), or a default path. It loads the clip from the
 * GameController's asset bundles by file name and caches it in m_fixedValue. The audioClip getter
 * does the lookup and the load. destroy clears the cache so the next read loads again, and
 * setExternData swaps the table that the key is read from. getKey and the string conversion
 * describe as text what would be resolved.
 */
using UnityEngine;
using System.IO;

[System.Serializable]
public class ExternAudioClip {
	[SerializeField] bool m_extern = false;
	[SerializeField] public bool m_fixedValueSet = false;
	[SerializeField] public AudioClip m_fixedValue = null;
	[SerializeField] public string m_defaultAudioClipPath;
	[SerializeField] ExternAudioClipData m_externData;
	[SerializeField] string m_externDataKey;

    public string getKey()
    {
        string tosend;
        if (this.m_extern)
        {
            m_externData.Get(m_externDataKey, out tosend);
        }
        else
            tosend = this.m_defaultAudioClipPath + "(default)";

        // For a default path "Sfx/door.wav" and key "door" this gives "Sfx/door.wav(default)
        // key:door"; in extern mode the looked-up name takes the place of the path.
        return tosend + " key:" + this.m_externDataKey;
    }

    public AudioClip audioClip {
		get {
			if(m_extern) {
				if(m_fixedValue != null)
					return m_fixedValue;

				string tmpName = string.Empty;
				m_externData.Get(m_externDataKey, out tmpName);
				if(string.IsNullOrEmpty(tmpName))
					return null;

				// In play mode inside the editor no bundle is loaded, so the getter returns only a
				// clip already cached or assigned.
				if(Application.isEditor && Application.isPlaying) {
					//do not use assetBundles
				} else {
					if(m_fixedValue == null && GameController.current.assetBundles.HasAnyAssets()) {
						AssetBundleLoader ab = GameController.current.assetBundles;
						// Bundle assets are looked up by bare file name, so "Audio/fr/intro.ogg"
						// becomes "intro".
						string nameFile = Path.GetFileNameWithoutExtension(tmpName);
						m_fixedValue = ab.GetAsset<AudioClip>(nameFile);
					}
				}
				return m_fixedValue;
			} else {
				if(string.IsNullOrEmpty(m_defaultAudioClipPath))
					return null;

				if(Application.isEditor && Application.isPlaying) {
					//do not use assetBundles
				} else {
					if(m_fixedValue == null) {
						AssetBundleLoader ab = GameController.current.assetBundles;
						string nameFile = Path.GetFileNameWithoutExtension(m_defaultAudioClipPath);
						m_fixedValue = ab.GetAsset<AudioClip>(nameFile);
					}

				}

				return m_fixedValue;
			}
		}
	}

    public void destroy()
    {
        this.m_fixedValue = null;
    }

	public void setExternData(ExternAudioClipData eacd) {
		m_externData = eacd;
	}

	/// <summary>
	/// Extern mode gives the looked-up name, or null when the data, the key or the entry is
	/// missing; otherwise the clip's name, or null before a clip is assigned or loaded.
	/// </summary>
	public static implicit operator string(ExternAudioClip a_source) {
		if(a_source.m_extern) {
			string tmpstr = null;
			if(a_source.m_externData != null && !string.IsNullOrEmpty(a_source.m_externDataKey) &&
				a_source.m_externData.Get(a_source.m_externDataKey, out tmpstr) ) {
				return tmpstr;
			}
			return null;
		}
		return a_source.m_fixedValue != null ? a_source.m_fixedValue.name : null;
	}
}
