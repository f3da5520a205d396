/*
 * Unit checks on helper code under the jobs: hashing and file helpers, XML path lookups, tree menu
 * navigation, the coroutine sequencer, curves and triangulation, the embedded sound library, sound
 * descriptions, values read from extern data, and scene progression in GameData. Most tests build
 * objects directly. Tests that need the engine call Host.Setup or InProcess.Open first, and Set
 * writes private fields by reflection so a test can reach states the inspector would set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using datastructure;
using UnityEngine;
using Xunit;

/// <summary>The rules the jobs rest on.</summary>
[Collection("Engine")]
public class UtilsTests
{
	/// <summary>
	/// A field name that does not exist gives a null FieldInfo, and SetValue then throws.
	/// </summary>
	static void Set(object target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
	}

	[Fact]
	public void UtilsHashesConvertsNamesWritesFilesAndClonesDeep()
	{
		Host.Setup(Play.NewSave(), InProcess.NoServer);
		Assert.Equal("900150983CD24FB0D6963F7D28E17F72", Utils.CalculateMD5Hash("abc"));
		// The millisecond clock must be within a second of the UTC Unix time.
		Assert.InRange(Utils.TimeMSDouble() - DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), -1000, 1000);
		Assert.Equal(1700000000123.4567, Utils.StringToDouble(Utils.DoubleToString(1700000000123.4567)));
		// An empty string reads as 0.
		Assert.Equal(0, Utils.StringToDouble(""));
		try
		{
			Screen.dpi = 326;
			// At 326 dpi, half an inch is 163 pixels. A dpi of 0 falls back to 96, which gives 48.
			Assert.Equal(163f, Utils.InchToRealPixel(0.5f));
			Screen.dpi = 0;
			Assert.Equal(48f, Utils.InchToRealPixel(0.5f));
		}
		finally
		{
			// Screen.dpi is shared engine state, so it is set back to 96.
			Screen.dpi = 96;
		}
		Assert.Equal("file:///C:/My%20Games/a.txt", Utils.LocalPath("C:\\My Games\\a.txt"));
		Assert.Equal("win", Utils.GetCurrentPlatformSmallName());

		string file = Path.Combine(Play.NewSave(), "a.bin");
		Assert.True(Utils.ByteArrayToFile(file, new byte[] { 1, 2, 3 }));
		// A second write replaces the file rather than appending. Writing below a file path
		// returns false instead of throwing.
		Assert.True(Utils.ByteArrayToFile(file, new byte[] { 4 }));
		Assert.Equal(new byte[] { 4 }, File.ReadAllBytes(file));
		Assert.False(Utils.ByteArrayToFile(Path.Combine(file, "b.bin"), new byte[1]));

		var build = new BuildDescriptor { buildName = "desktop" };
		// The clone's scene list is its own: renaming the copy's first scene leaves the original's
		// name null.
		var copy = (BuildDescriptor)Utils.DeepCloneObject(build);
		copy.scenes[0].fullName = "changed";
		Assert.Equal("desktop", copy.buildName);
		Assert.Null(build.scenes[0].fullName);
	}

	[Fact]
	public void XmlPathsReadTheLanguageFile()
	{
		XMLNode root = new XMLParser().Parse("<?xml version=\"1.0\"?>\n<root>\n <!-- two -->\n <langs> fr,en </langs>\n <lang name=\"fr\"><langName>Francais</langName></lang>\n <lang name=\"en\"><langName><![CDATA[English]]></langName></lang>\n</root>");
		// Paths alternate tag and index, and _text is the text with the surrounding spaces
		// trimmed. @name reads an attribute, CDATA comes back as plain text, and a missing tag
		// gives null.
		Assert.Equal("fr,en", root.GetValue("root>0>langs>0>_text"));
		XMLNodeList langs = root.GetNodeList("root>0>lang");
		Assert.Equal(2, langs.Count);
		Assert.Equal("en", ((XMLNode)langs[1]).GetValue("@name"));
		Assert.Same(langs[0], root.GetNode("root>0>lang>0"));
		Assert.Equal("English", root.GetValue("root>0>lang>1>langName>0>_text"));
		Assert.Null(root.GetValue("root>0>voice>0>_text"));
	}

	[Fact]
	public void TreeNavigationWrapsEntersAtTheDefaultChildAndValidatesLeaves()
	{
		var heard = new List<string>();
		Func<string, TreeNode> node = name => new TreeNode { name = name, onSelect = n => heard.Add(n.name), onValidate = n => heard.Add("do " + n.name) };
		var tree = new TreeStructure { onAnySelect = n => heard.Add("any"), onAnyValidate = n => heard.Add("valid " + n.name) };
		TreeNode a = node("a"), b = node("b"), c = node("c");
		tree.root.AddChild(a);
		tree.root.AddChild(b);
		tree.root.AddChild(c);
		b.AddChild(node("b1"));
		b.AddChild(node("b2"));
		b.defaultChildIndex = 1;
		// Down enters a, Left wraps to c, and Left again reaches b. Down enters b at its default
		// child b2, Right wraps to b1, and Down on a leaf validates it. Up returns to b, and Right
		// goes to c.
		tree.Down();
		tree.Left();
		tree.Left();
		tree.Down();
		tree.Right();
		tree.Down();
		tree.Up();
		tree.Right();
		// Goto with true selects a without any callback; the next Right lands on b.
		tree.Goto(a, true);
		tree.Right();
		// Each selection calls onAnySelect before the node's own handler, while validation calls
		// the node's handler before onAnyValidate.
		Assert.Equal(new[] { "any", "a", "any", "c", "any", "b", "any", "b2", "any", "b1", "do b1", "valid b1", "any", "b", "any", "c", "any", "b" }, heard);
	}

	static IEnumerator Steps(string name, int count, List<string> heard)
	{
		for (int i = 0; i < count; i++)
		{
			heard.Add(name + i);
			// Each step adds one entry and then yields, so each frame adds at most one name from a
			// running sequence.
			yield return null;
		}
	}

	[Fact]
	public void SequencerPlaysOneAfterAnotherIgnoresAddsWhilePlayingAndStops()
	{
		Host.Setup(Play.NewSave(), InProcess.NoServer);
		var heard = new List<string>();
		var seq = CoroutineSequencer.CreateSequencer(new GameObject(), true);
		seq.AddPlay(Steps("a", 3, heard));
		seq.AddPlay(Steps("b", 2, heard));
		// Add while the sequence plays is ignored, so "late" never appears. After ten frames both
		// items are done.
		seq.Add(Steps("late", 1, heard));
		for (int i = 0; i < 10; i++)
		{
			Host.Frame();
		}
		Assert.Equal(new[] { "a0", "a1", "a2", "b0", "b1" }, heard);
		// With the second argument true, the sequencer's object is destroyed when it finishes, and
		// Unity's == reports a destroyed object as null.
		Assert.True(seq == null);

		heard.Clear();
		seq = CoroutineSequencer.CreateSequencer(new GameObject());
		seq.AddPlay(Steps("c", 5, heard));
		Host.Frame();
		// Only c0 and c1 happen before the stop. Afterwards the sequencer is idle, and a new
		// AddPlay runs d0.
		seq.StopSequence();
		Host.Frame();
		Assert.False(seq.isPlaying);
		seq.AddPlay(Steps("d", 1, heard));
		Host.Frame();
		Assert.Equal(new[] { "c0", "c1", "d0" }, heard);
	}

	static float Area(List<Vector3> p, int[] t, int i)
	{
		Vector3 a = p[t[i]], b = p[t[i + 1]], c = p[t[i + 2]];
		// Half the 2D cross product gives the signed area; (0,0),(2,0),(0,2) give (2*2 - 0*0)/2 =
		// 2, positive for counterclockwise order.
		return ((b.x - a.x) * (c.y - a.y) - (c.x - a.x) * (b.y - a.y)) / 2;
	}

	[Fact]
	public void BezierPassesThroughItsPointAndTriangulationCoversAConcaveShape()
	{
		// At t 0.5 the weights are 0.25, 0.5 and 0.25, so 0 and 0 with the middle value 10 give 5.
		Assert.Equal(5f, Bezier.Curve(0f, 10f, 0f, 0.5f));
		Vector3 from = Vector3.zero, to = new Vector3(4, 0, 0), through = new Vector3(2, 3, 0);
		// For the curve to pass through "through" at t 0.5, the control must be 2*through -
		// (from+to)/2, here (4,6,0) - (2,0,0) = (2,6,0).
		Vector3 control = Bezier.Control(from, to, through);
		Assert.Equal(0f, Vector3.Distance(through, Bezier.Curve(from, control, to, 0.5f)), 4);
		Assert.Equal(to, Bezier.Curve(from, control, to, 1f));

		// This L shape has area 2*1 + 1*1 = 3 and needs 4 triangles, which is 12 indices, all
		// wound the same way; the reversed order checks the other winding.
		var shape = new List<Vector3> { new Vector3(0, 0, 0), new Vector3(2, 0, 0), new Vector3(2, 1, 0), new Vector3(1, 1, 0), new Vector3(1, 2, 0), new Vector3(0, 2, 0) };
		for (int turn = 0; turn < 2; turn++)
		{
			int[] t = Triangulate.Points(shape);
			Assert.Equal(12, t.Length);
			float total = 0, sign = Math.Sign(Area(shape, t, 0));
			for (int i = 0; i < t.Length; i += 3)
			{
				Assert.Equal(sign, Math.Sign(Area(shape, t, i)));
				total += Math.Abs(Area(shape, t, i));
			}
			Assert.Equal(3f, total, 4);
			shape.Reverse();
		}
	}

	static EmbedAudioClip Embed(string name, string category, string clip)
	{
		return new EmbedAudioClip { name = name, category = category, audioClip = new AudioClip(clip, 1f) };
	}

	[Fact]
	public void EmbeddedLibraryFindsByNameAndCategory()
	{
		Host.Setup(Play.NewSave(), InProcess.NoServer);
		var go = new GameObject();
		// The object is inactive while the sounds are assigned, so the library's setup on
		// activation already sees them.
		go.SetActive(false);
		var lib = go.AddComponent<EmbedAudioLibrary>();
		lib.sounds = new[] { Embed("", "hit", "hit1"), Embed("hit2", "hit", "hit2a"), Embed("hit2", "", "hit2b") };
		go.SetActive(true);
		// An entry with an empty name is found by its clip name. For the duplicate name "hit2",
		// the first entry wins.
		Assert.Equal("hit1", lib.getSoundByName("hit1").audioClip.name);
		Assert.Equal("hit2a", lib.getSoundByName("hit2").audioClip.name);
		// The list returned with true is a copy, so clearing it leaves the category's two entries;
		// the third entry has no category.
		lib.getSoundCategoryList("hit", true).Clear();
		Assert.Equal(2, lib.getSoundCategoryList("hit").Count);
		Assert.Equal("hit", lib.getRandomSoundByCategory("hit").category);
		Assert.Null(lib.getSoundByName("miss"));
		Assert.Null(lib.getRandomSoundByCategory("miss"));
	}

	[Fact]
	public void SoundDescriptionCutsItsPathsAndComparesByNameAndPath()
	{
		var d = new SoundDescription("click", "Audio/", "Assets/Resources/Audio/ui/click.wav", ".wav");
		// The path keeps what follows the "Audio/" folder, and the asset path also drops the
		// extension. Equals ignores the fifth argument but not the path.
		Assert.Equal("ui/click.wav", d.path);
		Assert.Equal("ui/click", d.assetDBpath);
		Assert.True(d.Equals(new SoundDescription("click", "Audio/", "Assets/Resources/Audio/ui/click.wav", ".wav", 0.5f)));
		Assert.False(d.Equals(new SoundDescription("click", "Audio/", "Assets/Resources/Audio/fx/click.wav", ".wav")));
		Assert.Equal(("ui/click.wav", "ui/click"), (SoundDescription.Clone(d).path, SoundDescription.Clone(d).assetDBpath));
	}

	[Fact]
	public void ExternValuesAreReadFromTheirDataOnceLoaded()
	{
		Host.Setup(Play.NewSave(), InProcess.NoServer);
		var floats = (ExternFloatData)ScriptableObject.CreateInstance("ExternFloatData");
		floats.Set("vol", 0.5f);
		// The later Set wins. While m_extern is false, the fixed value 0.2 is used.
		floats.Set("vol", 0.7f);
		var volume = new ExternFloat { m_fixedValue = 0.2f };
		Assert.Equal(0.2f, (float)volume);
		Set(volume, "m_extern", true);
		Set(volume, "m_externDataKey", "vol");
		volume.setExternData(floats);
		floats.OnAfterDeserialize();
		Assert.Equal(0.7f, (float)volume);
		Set(volume, "m_externDataKey", "none");
		// Once the value is extern, an unknown key reads as 0.
		Assert.Equal(0f, (float)volume);

		var names = (ExternAudioClipData)ScriptableObject.CreateInstance("ExternAudioClipData");
		names.Set("intro", "Audio/fr/intro.wav");
		names.OnAfterDeserialize();
		var clip = new ExternAudioClip { m_defaultAudioClipPath = "Audio/intro.wav" };
		Set(clip, "m_externDataKey", "intro");
		// While the clip is not extern, the key shows the default path marked "(default)" and the
		// cast gives null. Once it is extern with data, the cast gives the mapped path, which the
		// key keeps after destroy.
		Assert.Equal("Audio/intro.wav(default) key:intro", clip.getKey());
		Assert.Null((string)clip);
		Set(clip, "m_extern", true);
		clip.setExternData(names);
		Assert.Equal("Audio/fr/intro.wav", (string)clip);
		clip.destroy();
		Assert.Equal("Audio/fr/intro.wav key:intro", clip.getKey());
	}

	static SceneDescriptor Scene(int index, int next, bool canSave, bool enabled = true)
	{
		// For example, Scene(2, 3, true) gives id 12, next id 13 and name "S2".
		return new SceneDescriptor { index = index, sceneID = 10 + index, nextSceneID = 10 + next, nextSceneIndex = next, fullName = "S" + index, canSave = canSave, enabled = enabled };
	}

	[Fact]
	public void GameDataChainsThePlayedScenesAndSavesOnlyForward()
	{
		InProcess.Open("Nav - Init");
		var config = new GameObject().AddComponent<BuildConfig>();
		SceneDescriptor s2 = Scene(2, 3, true), off = Scene(3, 4, true, false), s4 = Scene(4, 0, true);
		off.nextSceneID = 11;
		// The build lists scenes out of order, with a non-saving scene 0, a disabled scene 3 and a
		// scene 1 whose next is -1. gameScenes comes out as just s2 then s4.
		config.builds = new List<BuildDescriptor> { new BuildDescriptor { scenes = new List<SceneDescriptor> { s4, s2, Scene(0, 2, false), off, Scene(1, -1, true) } } };
		var data = new GameData(GameController.current, config);
		Assert.Equal(new[] { s2, s4 }, data.gameScenes);
		SceneDescriptor last = Scene(2, 0, true);
		config.builds.Add(new BuildDescriptor { scenes = new List<SceneDescriptor> { Scene(0, 1, false), Scene(1, 2, true), last } });
		// activeBuildIndex chooses which build's scenes are read.
		config.activeBuildIndex = 1;
		Assert.Contains(last, new GameData(GameController.current, config).gameScenes);
		config.activeBuildIndex = 0;
		data = new GameData(GameController.current, config);

		// Saving at S2, then S4, then S2 again, then S1 leaves s4 as the last saved scene: the
		// later S2 does not move it back, and S1 is not a game scene.
		foreach (string scene in new[] { "S2", "S4", "S2", "S1" })
		{
			data.currentScene = scene;
			data.SaveProgression();
		}
		Assert.True(data.saveExists);
		Assert.Same(s4, data.getLastSavedScene());
		Assert.False(data.IsAfterLastSaved(s2));
		// Reset clears the save, so s2 counts as ahead of it again.
		data.Reset();
		Assert.False(data.saveExists);
		Assert.True(data.IsAfterLastSaved(s2));

		// FullReset, run with isLoggedIn set, followed by a new GameData leaves godMode off.
		PlayerPrefs.SetInt("isLoggedIn", 1);
		new GameData(GameController.current, config).FullReset();
		new GameData(GameController.current, config);
		Assert.False(GameController.godMode);
	}
}
