/*
 * Waits for its start checkpoint to validate, then either adds the main menu at once or runs a
 * spoken language chooser first. The chooser downloads a language index and one audio clip per
 * listed language. It builds a one-level menu tree of those clips and lets input actions move
 * through it, while cue sounds queue on a coroutine sequencer. Validating a node stores the
 * language in the shared game data and player preferences, after which the main menu is added and
 * this component removes itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.IO;
using datastructure;

public class ABLInit : MonoBehaviour {

	/// <summary>
	/// Checkpoint this object registers with in Start; only its validation starts the flow in
	/// OnCheckPointValidation.
	/// </summary>
	public CheckPoint start;
	private InputController input;
	private GameData gameData;
	private string pDataPath;
    
	/// <summary>
	/// When true, validating the start checkpoint goes straight to the main menu and nothing is
	/// downloaded.
	/// </summary>
	public bool bypassLangCheck = true;

	/// <summary>
	/// File and folder names are appended to this directly, so it must end with a slash.
	/// </summary>
	[SerializeField] private string langdataurl = "http://lang.example/ablang/";
	// Use this for initialization
	void Start () {
        // Without a start checkpoint the object is never registered with one.
        if (start != null)
            start.RegisterGameObject(gameObject);
	}

	void OnCheckPointValidation(CheckPoint c)
	{
		// Validations of any other checkpoint are ignored.
		if(c != start)
			return;

		if(bypassLangCheck)
			gameObject.AddComponent<MainMenu>();
		else
		{
			Init();
		}
	}

	void Init()
	{
		input = GameController.current.input;

		pDataPath = Application.persistentDataPath;
		gameData = GameData.instance;
		gameData.lang = Lang.NULL;
		PlayerPrefs.SetString("lang", string.Empty);
		if (gameData.lang == Lang.NULL)
		{
			StartCoroutine(StartLangSetup());
		}
		else
			gameObject.AddComponent<MainMenu>();
	}

	IEnumerator StartLangSetup()
	{
		// The request is polled once per frame until it completes.
		WWW www = new WWW(langdataurl + "lang.xml");
		while (!www.isDone)
		{
			yield return null;
		}

		// Without the language index there is no choice to offer: French, the default below, is
		// kept and the menu comes.
		if (!string.IsNullOrEmpty(www.error))
		{
			gameData.lang = Lang.FR;
			gameObject.AddComponent<MainMenu>();
			Destroy(this);
			yield break;
		}

		string localPath = pDataPath + "/lang.xml";
		string xmlString = www.text;
		www.Dispose();

		XMLParser parser = new XMLParser();
		XMLNode root = parser.Parse(xmlString);
		string[] availableLangs = root.GetValue("root>0>langs>0>_text").Split(',');
		// Each lang element gives a name attribute, used as folder, and a langName text, used as
		// clip file; name fr with langName francais is fetched from the base address plus
		// fr/francais.mp3.
		XMLNodeList langsnodes = root.GetNodeList("root>0>lang");
		Dictionary<string, AudioClip> langNames = new Dictionary<string, AudioClip>();
		foreach (XMLNode langnode in langsnodes)
		{
			string currlang = langnode.GetValue("@name");
			string langName = langnode.GetValue("langName>0>_text");

			www = new WWW(langdataurl + currlang + "/" + langName + ".mp3");
			while (!www.isDone)
			{
				yield return null;
			}
			CreateDirIfNotExist(pDataPath + "/" + currlang);

			// A failed download gives no clip, and that language is skipped.
			AudioClip clip = www.GetAudioClip(false, false);
			www.Dispose();
			if(clip != null) {
				print("Loaded " + currlang + " " + langName + " " + clip.length);
				// Dictionary.Add throws on a repeated key, so two lang elements with the same name
				// attribute end the coroutine with an exception.
				langNames.Add(currlang, clip);
			}
		}

		TreeStructure menuTree = new TreeStructure();

		// The sequencer plays queued sound coroutines one after another and is destroyed once a
		// language is chosen.
		CoroutineSequencer seq = gameObject.AddComponent<CoroutineSequencer>();
		AudioSource source = GameController.current.audioSourceSelf;
		List<Sound> menuSounds = new List<Sound>();
		AudioClip clipSelection = AudioManager.instance.getSoundByName("selection").audioClip;
		AudioClip clipGaucheDroite = AudioManager.instance.getSoundByName("gauche-droite").audioClip;
		AudioClip clipDroiteGauche = AudioManager.instance.getSoundByName("droite-gauche").audioClip;
		AudioClip clipRetour = AudioManager.instance.getSoundByName("retour").audioClip;
		// Both locals are captured by the node delegates below, and the waiting loop reads
		// choseLang to know when to leave.
		bool choseLang = false;
		string chosenLang = Lang.FR.ToString();
		// Every validation also plays the selection cue, besides the node's own handler.
		menuTree.onAnyValidate = delegate (TreeNode node) {
			seq.AddPlay(PlaySoundCoroutine(clipSelection, source));
		};
		menuTree.onAnySelect = delegate (TreeNode node) {
		};
		foreach(KeyValuePair<string, AudioClip> entry in langNames)
		{
			
			string name = entry.Key;
			TreeNode n = new TreeNode();
			n.name = name;
			// The clip is kept as node data so onSelect can replay it.
			n.data = new object[] { entry.Value };
			n.onSelect = delegate (TreeNode node)
			{
				seq.AddPlay(PlaySoundCoroutine((AudioClip)node.data[0], source));
			};
			n.onValidate = delegate (TreeNode node)
			{
				choseLang = true;
				// The node name is later upper-cased and parsed as a Lang value, so fr becomes FR
				// and must name an enum member.
				chosenLang = node.name;
			};
			menuTree.root.AddChild(n);
		}


		menuTree.init();
		// Starts with the same Down move that the DRAW action makes.
		menuTree.Down(false);

		// Input is read once per frame after the yield, and at most one of the four moves is
		// handled per frame.
		while(!choseLang)
		{
			yield return null;
			if (input.justDid(InputActionName.ATTACK_RIGHT) != null)
			{
				// Each move stops the playing sound and clears queued ones before queueing its
				// cue, so quick inputs do not pile up audio.
				source.Stop();
				seq.StopSequence();
				seq.AddPlay(PlaySoundCoroutine(clipDroiteGauche, source, stop: false));
				menuTree.Right(false);
			}
			else if (input.justDid(InputActionName.ATTACK_LEFT) != null)
			{
				source.Stop();
				seq.StopSequence();
				seq.AddPlay(PlaySoundCoroutine(clipGaucheDroite, source, stop: false));
				menuTree.Left(false);
			}
			else if (input.justDid(InputActionName.ATTACK_FRONT) != null)
			{
				source.Stop();
				seq.StopSequence();
				seq.AddPlay(PlaySoundCoroutine(clipRetour, source, stop: false));
				menuTree.Up(false);
			}
			else if (input.justDid(InputActionName.DRAW) != null)
			{
				source.Stop();
				seq.StopSequence();
				seq.AddPlay(PlaySoundCoroutine(clipSelection, source, stop: false));
				menuTree.Down(false);
				// continue skips the TAP check for this frame.
				continue;
			}
			// TAP replays the current node's clip, but only once the queue is empty, so it never
			// overlaps a cue.
			if (input.justDid(InputActionName.TAP) != null && !seq.isPlaying)
			{
				if(menuTree.currentNode.onSelect != null)
					menuTree.currentNode.onSelect(menuTree.currentNode);
			}
		}

		menuTree.Destroy();

		if(choseLang)
		{
			// Enum.Parse throws if the upper-cased name is not a Lang member; WritePlayerPrefs
			// then stores the choice.
			gameData.lang = (Lang)Enum.Parse(typeof(Lang), chosenLang.ToUpper());
			gameData.WritePlayerPrefs();
		}
			
		Destroy(seq);

        gameObject.AddComponent<MainMenu>();
        Destroy(this);
		yield return null;
	}

	protected IEnumerator DelayCallCoroutine(Action call, float duration = 0)
	{
		// Real time keeps counting while Time.timeScale is zero.
		float startTime = Time.realtimeSinceStartup;
		while (Time.realtimeSinceStartup - startTime < duration)
		{
			yield return null;
		}
		if (call != null)
			call();
	}

	/// <summary>
	/// Waits the clip length plus delay in real time; with the default -0.3 a 1.0 s clip frees the
	/// sequencer after 0.7 s, so the next sound overlaps its tail.
	/// </summary>
	protected IEnumerator PlaySoundCoroutine(AudioClip clip, AudioSource source, bool stop = false, float delay = -0.3f)
	{
		if (stop)
			source.Stop();
		source.PlayOneShot(clip);
		float startTime = Time.realtimeSinceStartup;
		while (Time.realtimeSinceStartup - startTime < clip.length + delay)
		{
			yield return null;
		}
	}

	public Coroutine PlaySound(Sound s, AudioSource source, Action onComplete = null, float v = 1f)
	{
		if (s != null)
		{
			s.playOneShot(source);
			// Clips under 0.1 s are waited on for a full second; a 0.05 s clip calls onComplete
			// after 1 s, a 2.5 s clip after 2.5 s, both in scaled time.
			return StartCoroutine(WaitForSoundEnd(s.audioClip.length < 0.1f ? 1 : s.audioClip.length, onComplete));
		}
		return null;
	}

	protected IEnumerator WaitForSoundEnd(float duration, Action onComplete)
	{
		yield return new WaitForSeconds(duration);
		if (onComplete != null)
			onComplete();
	}

	/// <summary>
	/// Linear search by description name: the first match wins and null means none.
	/// </summary>
	protected Sound getSoundByName(string name, List<Sound> list)
	{
		foreach (Sound s in list)
		{
			if (s.description.name == name)
				return s;
		}
		return null;
	}

	void CreateDirIfNotExist(string dir)
	{
		if (!Directory.Exists(dir))
		{
			Directory.CreateDirectory(dir);
		}
	}

	void OnDestroy()
	{

	}
}
