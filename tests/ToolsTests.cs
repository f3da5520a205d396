/*
 * Tests for tool scenes, menus and screens, plus the helpers that drive the game inside the test
 * process. InProcess.Open prepares a save and a server, routes engine output into a list, loads
 * one scene and runs one frame. InProcess.Level goes through the whole start into the level and
 * stamps each printed line with the game time. InProcess.Frames advances frames for a span of game
 * time. Classes that touch shared engine state such as Screen, GameObject.Find or
 * GameController.current join the "Engine" collection, so xUnit runs them one after another; the
 * others go through Play.Run and only read the printed lines.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The start's scenes built in this process, to read the values kept on objects; its tests share the collection "Engine".</summary>
public static class InProcess
{
	/// <summary>
	/// Default server URL for Open: port 1 on the loopback address, for tests that set up a world
	/// without using the fixture's server.
	/// </summary>
	public const string NoServer = "http://127.0.0.1:1/";

	/// <summary>A fresh world, as the start makes it, with that scene open after one frame; the printed lines.</summary>
	public static List<string> Open(string scene, string save = null, string server = NoServer)
	{
		var lines = new List<string>();
		// A null save gets a fresh one from Play.NewSave, so each Open starts from an empty save
		// unless the caller passes one.
		Host.Setup(save ?? Play.NewSave(), server);
		// Output is hooked before the scene loads, so lines printed while loading and during the
		// first frame are kept.
		Engine.Output = lines.Add;
		Engine.LoadScene(scene);
		Host.Frame();
		return lines;
	}

	/// <summary>
	/// Returns lines such as "5.50 state change to Cinematic", which Check.T parses back to
	/// seconds, so tests can subtract two lines' times.
	/// </summary>
	public static List<string> Level(Servers servers)
	{
		var lines = new List<string>();
		// Time.time is formatted with two decimals and the invariant culture, so the decimal point
		// stays a dot whatever the machine's locale.
		Engine.Output = l => lines.Add(Time.time.ToString("0.00", CultureInfo.InvariantCulture) + " " + l);
		Host.Setup(Play.PreparedSave(servers), servers.url + "ok/");
		Engine.LoadScene("Nav - Init");
		Host.Run(Play.ToLevel);
		return lines;
	}

	/// <summary>
	/// The end time is fixed once, and the check comes before each frame, so the last frame may
	/// overshoot the span and zero or negative seconds run no frame. The callback runs after each
	/// frame and sees what that frame produced.
	/// </summary>
	public static void Frames(float seconds, Action each = null)
	{
		float end = Time.time + seconds;
		while (Time.time < end)
		{
			Host.Frame();
			if (each != null)
			{
				each();
			}
		}
	}
}

public class ToolsTests : IClassFixture<Servers>
{
	readonly Servers servers;

	public ToolsTests(Servers servers)
	{
		this.servers = servers;
	}

	[Fact]
	public void SampleRateChangeLogsTheRateThenOpensTheScreenDebugThatLogsTheEngine()
	{
		var lines = Play.Run(Play.NewSave(), new[] { "wait 1" }, "--scene", "TBE_SRChange");
		int at = Play.Find(lines, "Audio Sample Rate Set To: 44100");
		foreach (string t in new[] { "TBE: On Start", "Core: v1.1.2", "License: stand-in", "Num Sources: 0", "Sample Rate: 44100", "Buffer Size: 1024", "Model: Desktop PC", "OS: Windows", "TBE: End Start" })
		{
			// Find resumes at the previous match, so the texts must appear in this order; a miss
			// makes at negative and fails with the missing text and every line as the message.
			Assert.True(at >= 0 && (at = Play.Find(lines, t, at)) >= 0, t + "\n" + string.Join("\n", lines));
		}
	}

	[Fact]
	public void TheLinkButtonOpensItsUrl()
	{
		var lines = Play.Run(Play.NewSave(), new[] { "wait 0.1", "send Link OpenURL" }, "--scene", "GUI");
		Assert.True(Play.Find(lines, "OpenURL https://example.com/") >= 0, string.Join("\n", lines));
	}

	[Fact]
	public void BothAnalyticsPrintTheLanguageEventOfAStart()
	{
		var lines = Play.Run(Play.PreparedSave(servers), new[] { "wait 1" }, "--server", servers.url + "ok/");
		// The same language event must come out of both analytics paths.
		Assert.True(Play.Find(lines, "analytics: game.lang using=FR systemLang=English") >= 0, string.Join("\n", lines));
		Assert.True(Play.Find(lines, "google analytics: event lang using FR -1") >= 0, string.Join("\n", lines));
	}
}

[Collection("Engine")]
public class ToolSceneTests
{
	static double Angle(Vector3 a, Vector3 b)
	{
		// Degrees between two vectors from the dot product over both lengths; for example (1,0,0)
		// and (0,1,0) give acos 0, which is 90.
		return Math.Acos(Vector3.Dot(a, b) / a.magnitude / b.magnitude) * 180 / Math.PI;
	}

	[Fact]
	public void BenchMarkButtonsAddRemoveMuteAndUnmuteSourcesOnACircle()
	{
		var lines = InProcess.Open("BenchMarkOne");
		Host.Run("click Add Source", "click Add Source", "click Add Source");
		// Three clicks give three looping benchmark sources, placed on a circle of radius 4 and
		// 120 degrees apart.
		Assert.Equal(3, lines.FindAll(l => l.StartsWith("sound Source") && l.EndsWith(": benchmark (vol 1) loop")).Count);
		var s1 = GameObject.Find("Source1").transform;
		var s2 = GameObject.Find("Source2").transform;
		Assert.Equal(4f, s1.localPosition.magnitude, 3);
		Assert.Equal(120f, Angle(s1.localPosition, s2.localPosition), 1);
		// Removing a source deletes Source0, and the remaining two spread out to 180 degrees
		// apart. Deactivating mutes Source1 and disables its filter.
		Host.Run("click Remove Source", "click Deactivate Source");
		Assert.Null(GameObject.Find("Source0"));
		Assert.Equal(180f, Angle(s1.localPosition, s2.localPosition), 1);
		Assert.True(s1.GetComponent<AudioSource>().mute);
		Assert.False(s1.GetComponent<TBE_3DCore.TBE_Filter>().enabled);
		// The labels count two sources and one active source.
		Assert.Equal(new[] { "num sources :2", "num active sources :1", "cutoff frequency :0" }, GUI.labels);
		Host.Run("click Reactivate Source");
		Assert.False(s1.GetComponent<AudioSource>().mute);
		Assert.Equal("num active sources :2", GUI.labels[1]);
	}

	[Fact]
	public void TheTestSourceOrbitsTheCamera()
	{
		var lines = InProcess.Open("AudioTestBehaviour");
		Assert.Contains("sound Orbit: orbit (vol 1) loop", lines);
		var orbit = GameObject.Find("Orbit").transform;
		var before = orbit.position;
		Host.Run("wait 1");
		// After one second the source is still 4 from the origin and has turned 60 degrees around
		// it.
		Assert.Equal(4f, orbit.position.magnitude, 3);
		Assert.Equal(60f, Angle(before, orbit.position), 1);
	}

	[Fact]
	public void RandomSpawnPutsBlakeInTheRoomOffItsDiagonal()
	{
		InProcess.Open("RandomSpawn");
		for (int i = 0; i < 4; i++)
		{
			Vector3 p = GameObject.Find("Blake").transform.position;
			// Maps the position onto the unit square: x in 6..14 and z in 5..35 become 0..1.
			// NotEqual at three decimals keeps Blake off the diagonal where both fractions match.
			float x = (p.x - 6) / 8, z = (p.z - 5) / 30;
			Assert.InRange(x, 0f, 1f);
			Assert.InRange(z, 0f, 1f);
			Assert.NotEqual(x, z, 3);
			// Sending Awake runs the spawn again, so each pass checks a new position.
			GameObject.Find("Room").SendMessage("Awake");
		}
	}

	[Fact]
	public void TheCubeMovesEasedToRandomPointsWithARandomVolume()
	{
		InProcess.Open("RandomMoveCube");
		var cube = GameObject.Find("Cube");
		var volumes = new HashSet<float>();
		var steps = new List<float>();
		Vector3 last = cube.transform.position;
		for (int i = 0; i < 300; i++)
		{
			Host.Frame();
			// The argument reads last before the assignment replaces it, so each entry is the
			// distance covered in that frame.
			steps.Add(Vector3.Distance(last, last = cube.transform.position));
			volumes.Add(cube.GetComponent<AudioSource>().volume);
			Assert.True(Math.Abs(last.x) <= 5 && Math.Abs(last.z) <= 5, last.ToString());
		}
		// The volume only ever takes 0 or 1, and both values occur.
		Assert.Equal(new HashSet<float> { 0f, 1f }, volumes);
		float fastest = 0;
		steps.ForEach(s => fastest = Math.Max(fastest, s));
		// Several nonzero steps below a tenth of the largest step show that the cube slows down
		// instead of moving at one speed.
		Assert.True(fastest > 0 && steps.FindAll(s => s > 0 && s < fastest / 10).Count > 4, string.Join(" ", steps));
	}

	[Fact]
	public void TheScalerFollowsTheScreenAndTheLayoutFollowsTheText()
	{
		InProcess.Open("GUI");
		var scaler = GameObject.Find("GUI").GetComponent<CanvasScaler>();
		var text = GameObject.Find("Text");
		Host.Frame();
		Assert.Equal(1f, scaler.matchWidthOrHeight);
		Assert.Equal(40f, text.GetComponent<LayoutElement>().preferredHeight);
		// Screen is shared by every test in the collection, so finally puts back the 1920 by 1080
		// landscape size.
		try
		{
			Screen.width = 1080;
			Screen.height = 1920;
			text.GetComponent<Text>().text = "a\nb\nc";
			Host.Run("wait 0.2");
			// In portrait the scaler matches width (0), and three lines of text raise the layout's
			// minimum height to 60.
			Assert.Equal(0f, scaler.matchWidthOrHeight);
			Assert.Equal(60f, text.GetComponent<LayoutElement>().minHeight);
		}
		finally
		{
			Screen.width = 1920;
			Screen.height = 1080;
		}
	}

	[Fact]
	public void SendEventSendsItsPairsAsTextWithNullsAsNull()
	{
		var lines = InProcess.Open("GUI");
		var helper = new GameObject().AddComponent<AnalyticsHelper>();
		// The arguments after the name are key and value pairs. The null value is sent as "null"
		// and 3 as "3", the lone trailing key is dropped, and systemLang is added.
		helper.SendEvent("e", "a", null, "b", 3, null, "dropped");
		Assert.Contains("analytics: e a=null b=3 systemLang=English", lines);
		Assert.Equal("null", UnityEngine.Analytics.Analytics.sent[0].Value["a"]);
		Assert.Equal("3", UnityEngine.Analytics.Analytics.sent[0].Value["b"]);
	}
}

[Collection("Engine")]
public class ScreenTests : IClassFixture<Servers>
{
	readonly Servers servers;

	public ScreenTests(Servers servers)
	{
		this.servers = servers;
	}

	[Fact]
	public void CloudsFadeInDriftAndFlashRedAndWhite()
	{
		InProcess.Open("Nav - Init");
		CloudUI clouds = GameController.current.clouds;
		Host.Run("wait 1.5");
		// Halfway through the fade-in, the alpha is about 0.5 at one decimal; by 3.5 s the second
		// cloud is opaque and the texture offset has moved.
		Assert.Equal(0.5f, clouds.cloud1.color.a, 1);
		Vector2 offset = clouds.cloud1.material.GetTextureOffset("_MainTex");
		Host.Run("wait 2");
		Assert.Equal(1f, clouds.cloud2.color.a);
		Assert.NotEqual(offset, clouds.cloud1.material.GetTextureOffset("_MainTex"));

		clouds.FlashRed();
		// FlashRed sets the color at once, and it is back to white after 0.2 s.
		Assert.Equal(new Color(1, 0, 0, 1), clouds.cloud1.color);
		Host.Run("wait 0.2");
		Assert.Equal(Color.white, clouds.cloud1.color);
		clouds.FlashWhite();
		// FlashWhite starts the flat color at 0.5 alpha and clears it within two frames: 0.5, then
		// 0.33, then 0.
		var alphas = new List<float> { clouds.FlatColor.color.a };
		Host.Frame();
		alphas.Add(clouds.FlatColor.color.a);
		Host.Frame();
		alphas.Add(clouds.FlatColor.color.a);
		Assert.Equal(new[] { 0.5f, 0.33f, 0f }, alphas);
	}

	[Fact]
	public void TheBottomBarFillsWithTheDownloadAndEmptiesAtTheEnd()
	{
		var lines = InProcess.Open("Nav - Init", null, servers.url + "ok/");
		Host.Run("wait 9", "tap Action 2", "wait 5", "tap Action 2", "wait 7", "tap Action 2");
		var bar = GameObject.Find("ProgressBar").GetComponent<RectTransform>();
		var fills = new List<float>();
		// The 900 frames cap ends the loop even if the completion line never prints.
		while (!lines.Contains("[CheckInitConfigs] Completed...") && fills.Count < 900)
		{
			Host.Frame();
			fills.Add(bar.localScale.x);
		}
		// The bar ends at 0 and passes between half and full. Apart from that final drop, each
		// value stays between the one before it and 1.
		Assert.Equal(0f, fills[fills.Count - 1]);
		Assert.Contains(fills, f => f > 0.5f && f < 1f);
		for (int i = 1; i < fills.Count - 1; i++)
		{
			Assert.InRange(fills[i], fills[i - 1], 1f);
		}
	}

	[Fact]
	public void TheMenusScreenSettingShowsTheScreenHider()
	{
		var lines = InProcess.Open("Nav - Init", Play.PreparedSave(servers), servers.url + "ok/");
		Host.Run("wait 21");
		GameObject hider = GameController.current.screenHider;
		Assert.False(hider.activeSelf);
		// Two rightward moves in the menu, each followed by a validation, reach the setting that
		// turns the screen hider on.
		Host.Run("tap Action 2", "wait 3", "axis Horizontal 1", "wait 0.3", "axis Horizontal 0", "wait 3", "tap Action 2", "wait 3",
			"axis Horizontal 1", "wait 0.3", "axis Horizontal 0", "wait 3", "tap Action 2", "wait 1");
		Assert.True(hider.activeSelf, string.Join("\n", lines));
		Assert.Contains(lines, l => l.EndsWith(": screenOn (vol 1)"));
	}

	[Fact]
	public void TheMenuSteersWithASoundMissingFromItsList()
	{
		var lines = InProcess.Open("Nav - Init", Play.PreparedSave(servers), servers.url + "ok/");
		Host.Run("wait 21");
		var menu = GameObject.Find("Menu").GetComponent<MainMenu>();
		((List<Sound>)typeof(MainMenu).GetField("menuSounds", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(menu)).Insert(0, null);
		// The reflection line above puts a null sound at the head of the private menuSounds list.
		// from marks the current line count, so only lines printed after the change are searched.
		int from = lines.Count;
		Host.Run("tap Action 2", "wait 3", "axis Horizontal 1", "wait 0.3", "axis Horizontal 0", "wait 1");
		// Steering must still play its sound and print no error line.
		Assert.True(Play.Find(lines, ": gauche-droite", from) > 0 && Play.Find(lines, "error: ", from) < 0, string.Join("\n", lines));
	}
}
