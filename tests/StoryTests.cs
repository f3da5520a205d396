using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;
using static Check;

/// <summary>Issue 7 through the example's level: Blake walks with Vertical 1 from the spawn east into the trigger (0.25 s), into the RedirectN wall (1 s), which turns him north, then into the cinematic (5.5 s).</summary>
public class StoryTests : IClassFixture<Servers>
{
	readonly Servers servers;

	public StoryTests(Servers servers)
	{
		this.servers = servers;
	}

	List<string> Walk(params string[] commands)
	{
		return LevelTests.InLevel(servers, commands);
	}

	[Fact]
	public void TheCinematicPlaysBetweenItsIntroAndOutroAndGivesBackTheWalk()
	{
		var lines = Walk("axis Vertical 1", "wait 6", "axis Vertical 0", "wait 6");
		Play.InOrder(lines, "state change to Cinematic", "BlakeAudio: cine_intro", "[EnvFade] from: 0 to: -80", "BlakeAudio: cine_forest", "BlakeAudio: cine_outro", "state change to Explore", "[EnvFade] from: -80 to: 0");
		// 0.5 s fade, 0.5 s startDelay; the 3 s clip less 0.5, then 0.5 s afterDelay and 0.5 s fade.
		Near(1f, T(lines[Play.Find(lines, "BlakeAudio: cine_forest")]) - T(lines[Play.Find(lines, "cine_intro")]));
		Near(3.6f, T(lines[Play.Find(lines, "cine_outro")]) - T(lines[Play.Find(lines, "BlakeAudio: cine_forest")]));

		// Ended by RetourMenu, then continued from the menu: the way back says loading, and Blake walks again, into the story's trigger.
		lines = Walk("axis Vertical 1", "wait 6", "axis Vertical 0", "wait 1", "tap RetourMenu", "wait 8", "tap Action 2", "wait 2", "tap Action 2", "wait 8", "axis Vertical 1", "wait 1");
		Play.InOrder(lines, "state change to Cinematic", "BlakeAudio: cine_intro", "loading scene Nav - Menu", "loading scene Level 1", ": loading (", "Gate (CheckPoint) is done.");
		Assert.Equal(-1, Play.Find(lines, "cine_outro"));
	}

	[Fact]
	public void TheDialogueLoopsOnItsTargetsUntilItsCheckpoint()
	{
		var lines = Walk("wait 6", "axis Vertical 1", "wait 3", "axis Vertical 0", "wait 6");
		int menu = Play.Find(lines, "BlakeAudio: dlg_menu");
		Play.InOrder(lines, "BlakeAudio: dlg_menu", "BlakeAudio: dlg_cine", "Dialogue: dlg_self", "BlakeAudio: dlg_blake", "BlakeAudio: dlg_menu", "Gate (CheckPoint) is done.");
		Near(3.5f, T(lines[Play.Find(lines, "dlg_blake")]) - T(lines[menu]));
		// one pass of 4.5 s, the frame after it and the 1 s postDelay
		Near(5.5f, T(lines[Play.Find(lines, "dlg_menu", menu + 1)]) - T(lines[menu]));
		Assert.Equal(-1, Play.Find(lines, ": dlg_", Play.Find(lines, "Gate (CheckPoint) is done.")));
	}

	[Fact]
	public void TheGateCheckpointStopsTheGravelAndUnlocksTheCinematicOnce()
	{
		var lines = Walk("axis Vertical 1", "wait 6", "axis Vertical 0", "wait 5");
		Play.InOrder(lines, "[GameEventCheckpoint] level start GAME_STARTED", "Gate (CheckPoint) is done.", "Done (CheckPoint) is done.", "state change to Cinematic");
		int gate = Play.Find(lines, "Gate (CheckPoint) is done.");
		Assert.Equal(-1, Play.Find(lines, "sound sound: gravel", gate));
		Assert.Equal(-1, Play.Find(lines, "Done (CheckPoint) is done.", Play.Find(lines, "Done (CheckPoint) is done.") + 1));
	}

	[Fact]
	public void TheEventTriggerRunsItsItemsOnceWithoutRetrigger()
	{
		var lines = Walk("axis Vertical 1", "wait 0.5", "axis Vertical -1", "wait 1.5", "axis Vertical 1", "wait 1", "axis Vertical 0", "wait 1");
		int roll = Play.Find(lines, "sound Cart: cart_roll (vol 1) loop");
		Play.InOrder(lines, "sound Cart: cart_roll (vol 1) loop", "Gate (CheckPoint) is done.");
		Near(0.5f, T(lines[Play.Find(lines, "Gate (CheckPoint) is done.")]) - T(lines[roll]));
		Assert.Equal(-1, Play.Find(lines, "cart_roll", roll + 1));
	}

	[Fact]
	public void AmbientSoundsPlayOnStartAndStepsAroundBlake()
	{
		var lines = Walk("axis Vertical 1", "wait 2");
		Play.InOrder(lines, "level start GAME_STARTED", "sound Stream: stream (vol 1) loop", "sound sound: gravel", "sound sound: gravel");
	}
}

/// <summary>Reading the printed lines: a line's time, a time difference.</summary>
public static class Check
{
	public static float T(string line)
	{
		return float.Parse(line.Split(' ')[0], CultureInfo.InvariantCulture);
	}

	public static void Near(float expected, float actual)
	{
		Assert.InRange(actual, expected - 0.15f, expected + 0.15f);
	}

}

/// <summary>The level run inside the test process, for what the printed lines cannot show (positions, locks).</summary>
[Collection("Engine")]
public class StoryRuleTests : IClassFixture<Servers>
{
	readonly Servers servers;

	public StoryRuleTests(Servers servers)
	{
		this.servers = servers;
	}

	[Fact]
	public void TheCartReachesBothEndsOfItsPath()
	{
		InProcess.Level(servers);
		Transform cart = GameObject.Find("Cart").transform;
		float min = 0, max = 0;
		Host.Command("axis Vertical 1");
		InProcess.Frames(8, () => { min = Math.Min(min, cart.position.x); max = Math.Max(max, cart.position.x); });
		Assert.Equal(4f, max);
		Assert.Equal(-4f, min);
	}

	/// <summary>The stream (radius 5) fades out once Blake, turned north by the wall, is past z 4.6, and back in as he backs off.</summary>
	[Fact]
	public void TheStreamFadesOutAndBackInByDistanceToBlake()
	{
		InProcess.Level(servers);
		AudioSource stream = GameObject.Find("Stream").GetComponent<AudioSource>();
		var volumes = new List<float>();
		Host.Command("axis Vertical 1");
		InProcess.Frames(4.5f, () => volumes.Add(stream.volume));
		Assert.True(stream.mute && stream.volume == 0f);
		Assert.Contains(volumes, v => v > 0.3f && v < 0.7f);
		Host.Command("axis Vertical -1");
		InProcess.Frames(4);
		Assert.False(stream.mute);
		Assert.Equal(1f, stream.volume);
	}

	/// <summary>Blake dies in the rockfall, where the stream is in range: the game over mutes it but not the gravel's environmental sound.</summary>
	[Fact]
	public void TheGameOverMutesAllButTheEnvironmentalSounds()
	{
		var lines = InProcess.Level(servers);
		AudioSource stream = GameObject.Find("Stream").GetComponent<AudioSource>(), gravel = GameObject.Find("Gravel").GetComponent<RandomSoundArea>().audioSource;
		Host.Run(DangerTests.ToTheWall.Concat("axis Vertical -1", "wait 3.5", "axis Vertical 0", "wait 2"));
		Play.InOrder(lines, "[GameOver] GameOver");
		Assert.True(stream.mute);
		Assert.False(gravel.mute);
	}

	[Fact]
	public void ADestroyedSilencingDialogueGivesLouiseBack_AndARestartedOrEndedOneHoldsHerOnce()
	{
		InProcess.Level(servers);
		Assert.Equal(1, Louise.current.stateLock);
		GameObject.Find("Dialogue").GetComponent<DialogueSequence>().StartDialogue();
		Assert.Equal(1, Louise.current.stateLock);
		UnityEngine.Object.Destroy(GameObject.Find("Dialogue"));
		InProcess.Frames(0.1f);
		Assert.Equal(0, Louise.current.stateLock);

		InProcess.Level(servers);
		GameObject.Find("Dialogue").GetComponent<DialogueSequence>().loopSequence = false;
		InProcess.Frames(6);
		GameObject.Find("Gate").GetComponent<CheckPoint>().OnCheckPointDone();
		InProcess.Frames(0.1f);
		Assert.Equal(0, Louise.current.stateLock);
	}

	[Fact]
	public void CheckpointsValidateOnceUntilResetAndTheEndCountsEveryValidation()
	{
		var lines = InProcess.Level(servers);
		var done = GameObject.Find("Done").GetComponent<CheckPoint>();
		var cinematic = GameObject.Find("Cinematic").GetComponent<CinematicTrigger>();
		GameObject.Find("Gate").GetComponent<CheckPoint>().OnCheckPointDone();
		InProcess.Frames(1);
		Assert.True(cinematic.canTrigger);
		Assert.Single(lines, l => l.Contains("Done (CheckPoint) is done."));
		cinematic.canTrigger = false;
		done.Reset();
		InProcess.Frames(1);
		Assert.Equal(2, lines.Count(l => l.Contains("Done (CheckPoint) is done.")));
		Assert.False(cinematic.canTrigger);
	}

	[Fact]
	public void ATriggerItemRunsOnceMoreForEachRetrigger()
	{
		var lines = InProcess.Level(servers);
		var trigger = GameObject.Find("Trigger").GetComponent<ABLEventTrigger>();
		trigger.triggerItems[0].retriggerCount = 1;
		Transform blake = Hero.current.transform;
		for (int i = 0; i < 3; i++)
		{
			blake.position = new Vector3(1.5f, 1.8f, 0);
			InProcess.Frames(0.2f);
			blake.position = new Vector3(0, 1.8f, 0);
			InProcess.Frames(0.2f);
		}
		Assert.Equal(2, lines.Count(l => l.Contains("sound Cart: cart_roll")));
	}
}
