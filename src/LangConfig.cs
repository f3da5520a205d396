/*
 * Picks the language for a scene and loads that language's audio-clip and float tables from
 * Resources. Awake stores the component as the static instance and takes the GameController. Start
 * then calls GetReady, which derives langExt from the game's language and fills
 * currentAudioClipData and currentFloatData. Each getter returns its cached table when set;
 * otherwise it searches langData by language string and loads the matching path.
 */
using UnityEngine;

[System.Serializable]
public class LangConfig : MonoBehaviour {
	[HideInInspector] public ExternAudioClipData currentAudioClipData;

    [HideInInspector] public ExternFloatData currentFloatData;

	[HideInInspector][SerializeField] public string id;
	[HideInInspector][SerializeField] public string appliedLang;

	[System.NonSerialized] public string commonExt = "commun";
	[System.NonSerialized] public string langExt = string.Empty;

	public string[] commonAssetBundleNames;
	public string[] localizedAssetBundleNames;

	public bool SceneUsesAssetBundles = false;

	[SerializeField]
	public LangConfigLanguages[] langData;

    public string getLangString(Lang l)
    {
        return l.ToString();
    }

    /// <summary>
    /// A langData entry whose lang equals the argument must exist, since found is used without a
    /// null check; once cached, the table is returned whatever lang is passed.
    /// </summary>
    public ScriptableObject getCurrentFloatData(string lang)
    {
        if (this.currentFloatData != null)
        {
            return this.currentFloatData;
        }
        else
        {
            LangConfigLanguages found = null;
            foreach (LangConfigLanguages l in this.langData)
            {
                if (l.lang == lang)
                {
                    found = l;
                    break;
                }
            }

            return this.currentFloatData = Resources.Load<ScriptableObject>(found.floatDataPath) as ExternFloatData;
        }
    }

    public ScriptableObject getCurrentAudioClipData(string lang)
    {
        if (this.currentAudioClipData != null)
        {
            return this.currentAudioClipData;
        }
        else
        {
            LangConfigLanguages found = null;
            foreach (LangConfigLanguages l in this.langData)
            {
                if (l.lang == lang)
                {
                    found = l;
                    break;
                }
            }

            return this.currentAudioClipData = Resources.Load<ScriptableObject>(found.audioClipDataPath) as ExternAudioClipData;
        }
    }


    /// <summary>
    /// Each Awake overwrites it, so with several LangConfig objects the last one awoken is kept.
    /// </summary>
    public static LangConfig instance;
               GameController game;

	void Awake() {
		instance = this;
		game = GameController.current;
	}

	void Start() {
		GetReady();
	}

	void GetReady() {
		if(string.IsNullOrEmpty(commonExt)) {
			commonExt = "commun";
		}
		if(string.IsNullOrEmpty(langExt)) {
			// The enum name is lowercased, so Lang.FR gives "fr", and langData entries must use
			// that exact lowercase string to match.
			langExt = getLangString(game.lang).ToLower();
			Debug.LogWarning("[LangConfig] using lang " + langExt);
		}

        // An asset of another ScriptableObject type at the path is cached as null. The results are
        // unused; the calls only fill the caches.
        var audioData = (ExternAudioClipData)getCurrentAudioClipData(langExt);
        var floatData = (ExternFloatData)getCurrentFloatData(langExt);
	}
}

[System.Serializable]
public class LangConfigLanguages {
	[SerializeField] public string lang;
    [SerializeField] public string floatDataPath;
	[SerializeField] public string audioClipDataPath;
	[SerializeField] public ExternFloatData floatData;
	[SerializeField] public ExternAudioClipData audioClipData;
}
