// The scenes the game loads, built in code with the objects and inspector values a scene file would hold.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using TBE_3DCore;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public static partial class Scenes
{
	public const int Init = 0, Menu = 1, Loader = 2, Credits = 3, Level = 4, End = 5, Language = 6;
	static readonly string[] names = { "Nav - Init", "Nav - Menu", "Nav - SceneLoader", "Nav - Credits", "Level 1", "The End", "Nav - Language" };

	public static void Register()
	{
		Engine.RegisterScene(names[Init], Init, BuildInit);
		Engine.RegisterScene(names[Menu], Menu, BuildMenu);
		Engine.RegisterScene(names[Loader], Loader, BuildLoader);
		Engine.RegisterScene(names[Credits], Credits, BuildCredits);
		Engine.RegisterScene(names[Level], Level, BuildLevel);
		Engine.RegisterScene(names[End], End, BuildEnd);
		Engine.RegisterScene(names[Language], Language, BuildLanguage);
		RegisterTools();
	}

	/// <summary>Opens the scene the start names. A game scene after "Nav - Init" is reached as in the game: the persistent
	/// objects wake and start first, in a scene 0 that holds only them, then the game loads that scene through its loader.</summary>
	public static void Open(string name)
	{
		int index = Array.IndexOf(names, name);
		if (index <= Init || index == Loader)
		{
			Engine.LoadScene(name);
			return;
		}
		Engine.RegisterScene(names[Init], Init, () => { Persistent(); Config(Init, index, GameStates.NULL); });
		Engine.LoadScene(Init);
		// The second frame starts what the first one's Starts added (the InputController).
		Host.Frame();
		Host.Frame();
		SceneConfig.current.TransportToNextScene();
	}

	/// <summary>The rows of data/clips/LIBRARY.txt: "name seconds [category]", or "name category [extern|type]" for an AudioLibrary.</summary>
	static List<string[]> Table(string library)
	{
		var rows = new List<string[]>();
		foreach (string line in File.ReadAllLines(Path.Combine(Host.dataPath, "clips", library + ".txt")))
		{
			if (!line.StartsWith("#"))
			{
				rows.Add(line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
			}
		}
		return rows;
	}

	static AudioClip Clip(string[] row)
	{
		return new AudioClip(row[0], float.Parse(row[1], CultureInfo.InvariantCulture));
	}

	static GameObject Obj(string name, GameObject parent = null)
	{
		var go = new GameObject();
		go.name = name;
		if (parent != null)
		{
			go.transform.parent = parent.transform;
		}
		return go;
	}

	/// <summary>Sets an inspector value, private [SerializeField] ones included.</summary>
	static void Set(object target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
	}

	static EmbedAudioLibrary Embedded(GameObject go, string library)
	{
		var lib = go.AddComponent<EmbedAudioLibrary>();
		var sounds = new List<EmbedAudioClip>();
		foreach (string[] row in Table(library))
		{
			sounds.Add(new EmbedAudioClip { name = row[0], category = row.Length > 2 ? row[2] : "", audioClip = Clip(row) });
		}
		lib.sounds = sounds.ToArray();
		return lib;
	}

	static SceneDescriptor Descriptor(int index, int next, bool canSave)
	{
		return new SceneDescriptor { sceneID = index, index = index, nextSceneID = next, nextSceneIndex = next, sceneName = names[index], fullName = names[index], canSave = canSave, sceneDataPath = "SceneData/" + index };
	}

	static SceneConfig Config(int index, int next, GameStates startState)
	{
		var config = Obj("SceneConfig").AddComponent<SceneConfig>();
		config.currentSceneIndex = index;
		config.nextSceneIndex = next;
		config.startState = startState;
		return config;
	}

	/// <summary>The objects that every scene's file holds, and that persist once the first has woken: Blake and the GameController with its canvas.</summary>
	static GameObject Persistent()
	{
		var mixer = new AudioMixer();
		mixer.Expose("EnvironmentVolume", 0f);
		mixer.Expose("GameVolume", 0f);
		mixer.Expose("MasterVolume", 0f);
		mixer.Expose("CombatCutoff", 22000f);
		mixer.Expose("EnvironmentCutoff", 22000f);

		var hero = Obj("Blake");
		Obj("Feet", hero).AddComponent<AudioSource>();
		var slots = Obj("Slots", hero);
		var heroScript = hero.AddComponent<Hero>();
		heroScript.slotContainer = slots;
		heroScript.NORTH = Slot("NORTH", slots, new Vector3(0, 0, 2));
		heroScript.EAST = Slot("EAST", slots, new Vector3(2, 0, 0));
		heroScript.SOUTH = Slot("SOUTH", slots, new Vector3(0, 0, -2));
		heroScript.WEST = Slot("WEST", slots, new Vector3(-2, 0, 0));
		heroScript.masterMix = mixer;
		heroScript.DialogueMixGroup = new AudioMixerGroup();
		heroScript.CinematicsMixGroup = new AudioMixerGroup();
		heroScript.SFXMixGroup = new AudioMixerGroup();
		heroScript.EnvironmentalMixGroup = new AudioMixerGroup();
		heroScript.CombatMixGroup = new AudioMixerGroup();
		heroScript.heroDefaultStats = new HeroStats();
		heroScript.stepsSoundCategories = new List<StepSoundCategory> {
			new StepSoundCategory { palier = 0, timeInterval = 0.8f, category = "sneak" },
			new StepSoundCategory { palier = 1, timeInterval = 0.5f, category = "walk" },
			new StepSoundCategory { palier = 2, timeInterval = 0.3f, category = "run" },
		};
		hero.AddComponent<Rigidbody>();
		hero.AddComponent<BoxCollider>();

		var gameObject = Obj("GameController");
		var game = gameObject.AddComponent<GameController>();
		game.joystickForwardSpeedConfig = new JoystickSteps { steps = new[] {
			new JoystickValue { palier = 0, minThreshold = 0.9f, speed = 4f, turnSpeed = 60f },
			new JoystickValue { palier = 1, minThreshold = 0.4f, speed = 2f, turnSpeed = 60f },
			new JoystickValue { palier = 2, minThreshold = 0.1f, speed = 1f, turnSpeed = 60f },
		} };
		game.joystickBackwardSpeedConfig = new JoystickSteps { steps = new[] {
			new JoystickValue { palier = 2, minThreshold = 0.1f, speed = 1f, turnSpeed = 60f },
		} };
		game.joystickTurnSpeed = 60f;
		game.joystickTurn = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
		game.turnSound = Clip(Table("turn")[0]);
		var joystick = Obj("Joystick", gameObject);
		game.easyTouch = joystick.AddComponent<EasyTouch>();
		game.joystick = joystick.AddComponent<ETCJoystick>();
		// The scene's own EasyTouch, that makes the gestures; GameController switches off the joystick's.
		Obj("EasyTouch", gameObject).AddComponent<EasyTouch>();
		var camera = Obj("Main Camera", gameObject);
		game.cam = camera.AddComponent<Camera>();
		game.cameraObject = camera;
		game.trail = Obj("Trail", gameObject).AddComponent<TrailRenderer>();
		var canvas = Obj("Canvas", gameObject);
		canvas.AddComponent<Canvas>();
		var clouds = Obj("Clouds", canvas);
		game.clouds = clouds.AddComponent<CloudUI>();
		game.clouds.cloud1 = Obj("Cloud1", clouds).AddComponent<RawImage>();
		game.clouds.cloud2 = Obj("Cloud2", clouds).AddComponent<RawImage>();
		game.clouds.FlatColor = Obj("FlatColor", clouds).AddComponent<RawImage>();
		game.screenHider = Obj("ScreenHider", canvas);
		game.defaultGameOver = Obj("GameOver", gameObject).AddComponent<GameOver>();
		game.inputActionAllowDelay = new[] { new InputActionAllowDelay { name = InputActionName.PROTECT, delay = 0.5f } };
		game.buildConfigComponent = gameObject.AddComponent<BuildConfig>();
		game.buildConfigComponent.setup = true;
		game.buildConfigComponent.builds = new List<BuildDescriptor> { new BuildDescriptor { buildName = "desktop", scenes = new List<SceneDescriptor> {
			Descriptor(Init, Menu, false), Descriptor(Menu, Level, false), Descriptor(Loader, Menu, false),
			Descriptor(Credits, Menu, false), Descriptor(Level, End, true), Descriptor(End, Menu, true),
			Descriptor(Language, Menu, false),
		} } };
		return canvas;
	}

	/// <summary>Build scene 0: the game's persistent objects, and the front end that checks the bundles.</summary>
	static void BuildInit()
	{
		GameObject canvas = Persistent();
		Config(Init, Menu, GameStates.NULL);
		Obj("LocalServers").AddComponent<LocalServers>();
		var front = Obj("FrontEnd");
		var check = front.AddComponent<CheckInitConfigs>();
		check.soundsFR = Embedded(Obj("SoundsFR", front), "fr");
		check.soundsEN = Embedded(Obj("SoundsEN", front), "en");
		check.generic = Embedded(Obj("Generic", front), "generic");
		check.assetBundleNames = File.ReadAllLines(Path.Combine(Host.dataPath, "bundles.txt"));
		check.headphonesWarningGO = Obj("HeadphonesWarning", canvas);
		var bar = Obj("ProgressBar", canvas);
		check.progressUI = bar.AddComponent<UIBottomProgressBar>();
		check.progressUI.barRectTransform = bar.AddComponent<RectTransform>();
		var intro = Obj("Intro", canvas);
		check.canvasIntro = intro.AddComponent<CanvasIntro>();
		check.canvasIntro.images = new[] { Logo("VelraniaLogo", intro), Logo("SelraRoLogo", intro), Logo("presentent", intro), Logo("ABL", intro) };
		check.canvasIntro.fadeInTime = 0.5f;
		check.canvasIntro.fadeOutTime = 0.5f;
		check.canvasIntro.outTime = 0.2f;
		check.canvasIntro.stayTime = 2f;
		var start = Obj("StartCheckpoint", front).AddComponent<GameEventCheckpoint>();
		start.checkPointName = "start";
		start.onGameEvent = GameEvent.SCENE_START;
		check.start = start;
	}

	/// <summary>The scene's LangConfig: the clip names of the sounds marked extern, per language, in Resources/Lang.</summary>
	static void Languages()
	{
		var config = Obj("LangConfig").AddComponent<LangConfig>();
		config.langData = new[] {
			new LangConfigLanguages { lang = "fr", audioClipDataPath = "Lang/fr/clips", floatDataPath = "Lang/fr/floats" },
			new LangConfigLanguages { lang = "en", audioClipDataPath = "Lang/en/clips", floatDataPath = "Lang/en/floats" },
		};
	}

	/// <summary>The scene's AudioLibrary: the sounds of data/clips/LIBRARY.txt, whose clips come from the loaded bundles.</summary>
	static AudioLibrary Library(string name)
	{
		var library = Obj("Sounds").AddComponent<AudioLibrary>();
		library.sounds = new List<Sound>();
		foreach (string[] row in Table(name))
		{
			var sound = new Sound { description = new SoundDescription(row[0], "Audio/", "Assets/Resources/Audio/" + row[0] + ".wav", ".wav"), m_clip = new ExternAudioClip { m_defaultAudioClipPath = "Audio/" + row[0] + ".wav" } };
			sound.description.category = row[1];
			sound.description.type = row.Length > 2 && row[2] != "extern" ? row[2] : "";
			sound.description.m_defaultVolume = new ExternFloat { m_fixedValue = 1f };
			if (row.Length > 2 && row[2] == "extern")
			{
				Set(sound.m_clip, "m_extern", true);
				Set(sound.m_clip, "m_externDataKey", row[0]);
			}
			library.sounds.Add(sound);
		}
		return library;
	}

	/// <summary>The main menu: ABLInit adds MainMenu once the scene has started.</summary>
	static void BuildMenu()
	{
		Config(Menu, Level, GameStates.Menu);
		Languages();
		Library("menu");
		var menu = Obj("Menu");
		var title = Obj("Title", menu);
		var loc = title.AddComponent<TextLoc>();
		loc.text = title.AddComponent<Text>();
		loc.textFR = "Menu principal";
		loc.textEN = "Main menu";
		var init = menu.AddComponent<ABLInit>();
		init.bypassLangCheck = !Host.langCheck;
		Set(init, "langdataurl", Host.server + "lang/");
		var start = Obj("StartCheckpoint", menu).AddComponent<GameEventCheckpoint>();
		start.checkPointName = "menu start";
		start.onGameEvent = GameEvent.SCENE_START;
		init.start = start;
	}

	/// <summary>The scene between two scenes, that loads the next scene's bundles.</summary>
	static void BuildLoader()
	{
		Obj("SceneLoader").AddComponent<SceneLoaderAsync>().loadingSound = Clip(Table("loader")[0]);
	}

	/// <summary>The last game scene: the end of the prototype.</summary>
	static void BuildEnd()
	{
		Config(End, Menu, GameStates.NULL);
		Obj("ProtoEnd").AddComponent<ProtoEnd>().endClip = Clip(Table("end")[0]);
	}

	/// <summary>A scene of its own for MenuLanguageSelector, which a UI event of the scene starts.</summary>
	static void BuildLanguage()
	{
		Config(Language, Menu, GameStates.Menu);
		var go = Obj("LanguageSelector");
		var selector = go.AddComponent<MenuLanguageSelector>();
		selector.audioLibrary = Embedded(go, "language");
		var clips = new Dictionary<string, AudioClip>();
		foreach (EmbedAudioClip c in selector.audioLibrary.sounds)
		{
			clips[c.name] = c.audioClip;
		}
		selector.selection = clips["selection"];
		selector.francais = clips["francais"];
		selector.english = clips["english"];
		selector.frConfirm = clips["frConfirm"];
		selector.enConfirm = clips["enConfirm"];
		selector.frChange = clips["frChange"];
		selector.enChange = clips["enChange"];
		go.AddComponent<LanguageSelectorEvent>();
	}

	static GameObject Slot(string name, GameObject parent, Vector3 position)
	{
		var slot = Obj(name, parent);
		slot.transform.localPosition = position;
		slot.AddComponent<AudioSource>();
		slot.AddComponent<TBE_Filter>();
		return slot;
	}

	static Image Logo(string name, GameObject parent)
	{
		var logo = Obj(name, parent);
		logo.SetActive(false);
		return logo.AddComponent<Image>();
	}
}

/// <summary>The UI event that starts the scene's MenuLanguageSelector, and says what it chose.</summary>
public class LanguageSelectorEvent : MonoBehaviour
{
	MenuLanguageSelector selector;

	void Start()
	{
		selector = GetComponent<MenuLanguageSelector>();
		selector.StartWithLanguage();
	}

	void Update()
	{
		if (selector.done && enabled)
		{
			Engine.Print("language selected: " + selector.selectedLanguage);
			enabled = false;
		}
	}
}

/// <summary>The scene's setting that points the game's servers at the stand-in servers on this machine.</summary>
public class LocalServers : MonoBehaviour
{
	void Start()
	{
		GameController.current.assetBundles.server = Host.server + "assets/";
	}
}
