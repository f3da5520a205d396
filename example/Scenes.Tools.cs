// The audio-tool scenes, each opened by name with --scene, and the GUI scene of the canvas helpers and the link button.
using TBE_3DCore;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	public const int ScreenDebug = 7, BenchMark = 8, AudioTest = 9, SRChange = 10, Spawn = 11, MoveCube = 12, Gui = 13;

	static void RegisterTools()
	{
		Engine.RegisterScene("TBE_ScreenDebug", ScreenDebug, () => Obj("TBE_ScreenDebug").AddComponent<TBE_ScreenDebug>());
		Engine.RegisterScene("BenchMarkOne", BenchMark, () => Obj("BenchMark").AddComponent<BenchMarkOne>().audioClips = new[] { new AudioClip("benchmark", 10f) });
		Engine.RegisterScene("AudioTestBehaviour", AudioTest, BuildAudioTest);
		Engine.RegisterScene("TBE_SRChange", SRChange, () => Obj("TBE_SRChange").AddComponent<TBE_SRChange>().LevelNumber = ScreenDebug);
		Engine.RegisterScene("RandomSpawn", Spawn, BuildRandomSpawn);
		Engine.RegisterScene("RandomMoveCube", MoveCube, BuildRandomMoveCube);
		Engine.RegisterScene("GUI", Gui, BuildGUI);
	}

	static AudioSource Looping(GameObject go, string clip)
	{
		var source = go.AddComponent<AudioSource>();
		source.clip = new AudioClip(clip, 10f);
		source.loop = true;
		return source;
	}

	static void BuildAudioTest()
	{
		Obj("Main Camera").AddComponent<Camera>();
		var orbit = Obj("Orbit");
		Looping(orbit, "orbit");
		orbit.AddComponent<AudioTestBehaviour>();
	}

	/// <summary>A room and Blake; his Hero is unticked, so it wakes but does not start: the rest of the game is not in this scene.</summary>
	static void BuildRandomSpawn()
	{
		var room = Obj("Room");
		room.transform.position = new Vector3(10, 0, 20);
		room.AddComponent<BoxCollider>().size = new Vector3(8, 3, 30);
		var blake = Obj("Blake");
		Obj("Feet", blake).AddComponent<AudioSource>();
		var spawn = room.AddComponent<RandomSpawn>();
		spawn.tbeRoom = room.AddComponent<TBE_RoomProperties>();
		spawn.hero = blake.AddComponent<Hero>();
		spawn.hero.enabled = false;
	}

	static void BuildRandomMoveCube()
	{
		var bounds = Obj("Bounds");
		bounds.AddComponent<BoxCollider>().size = new Vector3(10, 2, 10);
		var cube = Obj("Cube");
		Looping(cube, "cube");
		cube.AddComponent<RandomMoveCube>().movementBounds = bounds;
	}

	/// <summary>A canvas whose scaler follows the screen, a text whose layout follows it, and a link button.</summary>
	static void BuildGUI()
	{
		var gui = Obj("GUI");
		gui.AddComponent<Canvas>();
		var manager = gui.AddComponent<CanvasManager>();
		manager.scaler = gui.AddComponent<CanvasScaler>();
		var text = Obj("Text", gui);
		text.AddComponent<Text>().text = "Program\nan audio game";
		text.AddComponent<LayoutElement>();
		text.AddComponent<UIAutoTextHeight>();
		Obj("Link", gui).AddComponent<OpenUrl>().url = "https://example.com/";
	}
}
