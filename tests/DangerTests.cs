using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Check;

/// <summary>Issue 8 through the example's level: Blake walks east into the RedirectN wall (1 s), which turns him north, then backs off south (Vertical -1, 1 unit a second) into the thorns (1.5 s), out of them into the rockfall (3 s) and out of it (4.5 s); the runner starts 2 s after the rockfall's warning.</summary>
public class DangerTests : IClassFixture<Servers>
{
	readonly Servers servers;

	public DangerTests(Servers servers)
	{
		this.servers = servers;
	}

	/// <summary>From the spawn (facing east) into the RedirectN wall, which leaves Blake at x 2 facing north.</summary>
	public static readonly string[] ToTheWall = { "axis Vertical 1", "wait 1", "axis Vertical 0" };

	List<string> Walk(params string[] commands)
	{
		return LevelTests.InLevel(servers, ToTheWall.Concat(commands).ToArray());
	}

	[Fact]
	public void StandingInTheThornsHurtsUntilDeathThenTheLevelReloadsWithoutTheLivesInGodMode()
	{
		var lines = Walk("axis Vertical -1", "wait 2", "axis Vertical 0", "wait 12");
		Play.InOrder(lines, "[HurtArea] Thorns hurting blake.", "BlakeAudio: blake_hurt", "[HurtArea] Thorns hurting blake.", "[GameOver] GameOver", "cause=Thorns",
			"BlakeAudio: louise_go", "BlakeAudio: jingle_go", "loading scene Level 1", "OnLevelWasLoaded 4", "level start GAME_STARTED");
		Assert.Equal(-1, Play.Find(lines, "[HurtArea]", Play.Find(lines, "[GameOver] GameOver")));
		Assert.Equal(-1, Play.Find(lines, "M_VIES"));
	}

	[Fact]
	public void TheRockfallHitsBlakeStillInsideAndLetsGoOneWhoLeft()
	{
		var lines = Walk("axis Vertical -1", "wait 3.5", "axis Vertical 0", "wait 3");
		Play.InOrder(lines, "Rockfall: rockfall_warn", "ReceiveHit , Blake is not protected, current hp : 0", "cause=Rockfall", "BlakeAudio: jingle_go");
		Near(2f, T(lines[Play.Find(lines, "ReceiveHit")]) - T(lines[Play.Find(lines, "rockfall_warn")]));

		lines = Walk("axis Vertical -1", "wait 6", "axis Vertical 0", "wait 1");
		Play.InOrder(lines, "Rockfall: rockfall_warn", "RunSteps: run_steps (vol 1) loop");
		Assert.Equal(-1, Play.Find(lines, "ReceiveHit"));
	}

	[Fact]
	public void TheRunnerCarriesBlakePastADodgedAndAHitObstacle()
	{
		var lines = Walk("axis Vertical -1", "wait 6", "axis Vertical 0", "wait 1.5", "axis Horizontal 1", "wait 0.5", "axis Horizontal 0", "wait 8");
		Play.InOrder(lines, "state change to NULL", "RunSteps: run_steps (vol 1) loop", "RunCues: cue_", "Feet: swipe_1", "RunObstacle: obstacle_1",
			"RunCues: cue_jump", "RunCues: run_warning", "ReceiveHit , Blake is not protected, current hp : 140", "state change to Explore");
		Play.InOrder(lines, "RunSteps: run_steps (vol 1) loop", "RunEnv: run_env_1");

		lines = Walk("axis Vertical -1", "wait 6", "axis Vertical 0", "wait 1", "tap RetourMenu", "wait 3");
		Play.InOrder(lines, "RunSteps: run_steps (vol 1) loop", "loading scene Nav - Menu", "OnLevelWasLoaded 1");
		Assert.Equal(-1, Play.Find(lines, "RunObstacle"));
	}

	[Fact]
	public void LouiseRunsBesideBlake()
	{
		var lines = Walk("axis Vertical -1", "wait 6", "axis Vertical 0", "wait 1");
		Play.InOrder(lines, "state change to NULL", "RunLouise: louise_run (vol 1) loop");
	}

	/// <summary>After the run (to z -14), Blake walks north into the dock; the held stick is the boat's first front stroke, then a back stroke rows it to its end.</summary>
	[Fact]
	public void TheBoatRowsOnAFrontThenABackStroke()
	{
		var lines = Walk("axis Vertical -1", "wait 6", "axis Vertical 0", "wait 9", "axis Vertical 1", "wait 1", "axis Vertical 0", "wait 1.2", "axis Vertical -1", "wait 0.2", "axis Vertical 0", "wait 3");
		Play.InOrder(lines, "RunLouise", "state change to Explore", "state change to NULL", "Feet: swipe_1", "SOUTH: jump_1", "RunSteps: ", "state change to Explore");
		// one unit at speed 1, for the back stroke's stickTime
		Near(1f, T(lines.Last(l => l.Contains("state change to Explore"))) - T(lines[Play.Find(lines, "SOUTH: jump_1")]));
	}

	[Fact]
	public void TheLevelLeadsToTheEndOfThePrototypeThatPlaysItsClipThenQuits_AndContinueGoesBackThere()
	{
		string save = Play.PreparedSave(servers);
		var lines = Play.Run(save, Play.ToLevel.Concat("send SceneConfig TransportToNextScene", "wait 8"), "--server", servers.url + "ok/");
		int end = Play.Find(lines, "loading scene The End");
		Play.InOrder(lines, "loading scene The End", "OnLevelWasLoaded 5", "lastSavedScene : The End", "BlakeAudio: fin", "Application.Quit");
		Assert.Equal(-1, Play.Find(lines, ": loading (", end));
		Near(4f, T(lines[Play.Find(lines, "Application.Quit")]) - T(lines[Play.Find(lines, "BlakeAudio: fin")]));
		lines = Play.Run(save, new[] { "wait 21", "tap Action 2", "wait 4", "tap Action 2", "wait 14" }, "--server", servers.url + "ok/");
		Play.InOrder(lines, ": speech_continuer", "OnLevelWasLoaded 5", "BlakeAudio: fin", "Application.Quit");
	}
}

[Collection("Engine")]
public class DangerRuleTests : IClassFixture<Servers>
{
	readonly Servers servers;

	public DangerRuleTests(Servers servers)
	{
		this.servers = servers;
	}

	/// <summary>Stays in the rockfall, which hits once.</summary>
	static List<string> DieInTheRockfall(List<string> lines)
	{
		Host.Run(DangerTests.ToTheWall.Concat("axis Vertical -1", "wait 3.5", "axis Vertical 0", "wait 15"));
		return lines;
	}

	[Fact]
	public void DyingWithLivesLeftSaysThemInFrenchOrderAndWhenTheNextComes()
	{
		var lines = InProcess.Level(servers);
		GameController.godMode = false;
		DieInTheRockfall(lines);
		Play.InOrder(lines, "[GameOver] GameOver", "BlakeAudio: jingle_go", "BlakeAudio: M_VIES_RESTE_M_1", "BlakeAudio: M_VIES_COMPTE_M_09", "BlakeAudio: M_VIES_PROCHAINE_M_1", "BlakeAudio: M_VIES_20MIN_M_1", "loading scene Level 1");
		Assert.Equal(9, PlayerPrefs.GetInt("stats.lives"));
		DieInTheRockfall(lines);
		Play.InOrder(lines, "BlakeAudio: M_VIES_COMPTE_M_09", "[GameOver] GameOver", "BlakeAudio: M_VIES_COMPTE_M_08");
	}

	[Fact]
	public void DyingWithTheLastLifeGoesBackToTheMenu_ButNeverInGodMode()
	{
		var lines = InProcess.Level(servers);
		GameController.godMode = false;
		GameController.current.gameData.stats.lives = 1;
		GameController.current.gameData.lastLivesAddedTime = Utils.TimeMSDouble();
		DieInTheRockfall(lines);
		Play.InOrder(lines, "[GameOver] GameOver", "BlakeAudio: jingle_go", "loading scene Nav - Menu");
		Assert.Equal(-1, Play.Find(lines, "M_VIES"));

		lines = InProcess.Level(servers);
		GameController.current.gameData.stats.lives = 1;
		DieInTheRockfall(lines);
		Play.InOrder(lines, "[GameOver] GameOver", "loading scene Level 1");
		Assert.Equal(10, GameController.current.gameData.stats.lives);
	}

	[Fact]
	public void LivesComeBackOnePerIntervalUpToTheDefaultAndAreSaved()
	{
		InProcess.Level(servers);
		GameController.godMode = false;
		GameData data = GameController.current.gameData;
		data.stats.lives = 5;
		data.lastLivesAddedTime = Utils.TimeMSDouble() - 3.5 * GameController.lifeInterval;
		GameController.current.UpdateLifeCounter();
		Assert.Equal(8, PlayerPrefs.GetInt("stats.lives"));
		data.lastLivesAddedTime = Utils.TimeMSDouble() - 3.5 * GameController.lifeInterval;
		GameController.current.UpdateLifeCounter();
		Assert.Equal(10, data.stats.lives);
		data.stats.lives = 0;
		data.stats.boughtLives = 2;
		data.stats.RemoveLife();
		Assert.Equal(1, data.stats.totalLives);
	}

	[Theory]
	[InlineData(0, "M_VIES_20MIN_M_1")]
	[InlineData(6, "M_VIES_15MIN_M_1")]
	[InlineData(12, "M_VIES_10MIN_M_1")]
	[InlineData(17, "M_VIES_5MIN_M_1")]
	[InlineData(19.5, "M_VIES_1MIN_M_1")]
	[InlineData(45, "M_VIES_20MIN_M_1")]
	public void TheNextLifeIsAnnouncedInBuckets(double minutesAgo, string clip)
	{
		var lines = InProcess.Level(servers);
		GameController game = GameController.current;
		game.gameData.lastLivesAddedTime = Utils.TimeMSDouble() - minutesAgo * 60000;
		game.StartCoroutine(GameOver.NextLivesIn(game));
		InProcess.Frames(5);
		Assert.Equal(clip, lines.Last(l => l.Contains("BlakeAudio: M_VIES_")).Split(' ')[3]);
	}

	[Fact]
	public void TheRunnerCuesOnlyABlockedCenterAndHitsTheLaneBlakeIsIn()
	{
		var lines = InProcess.Level(servers);
		var runner = GameObject.Find("Runner").GetComponent<Runner>();
		runner.obstacles[1].obstacleCenter = false;
		runner.obstacles[1].obstacleRight = true;
		runner.obstacles[2].obstacleCenter = runner.obstacles[2].obstacleRight = false;
		Host.Run(DangerTests.ToTheWall.Concat("axis Vertical -1", "wait 6", "axis Vertical 0", "wait 4.3", "axis Horizontal -1", "wait 0.1", "axis Horizontal 0", "wait 4"));
		Assert.Equal(-1, Play.Find(lines, "RunCues: cue_"));
		Play.InOrder(lines, "RunSteps: run_steps", "RunObstacle: obstacle_1", "Feet: swipe_1", "ReceiveHit", "state change to Explore");
	}

	[Fact]
	public void TheRunnersAmbientSoundsStayOutsideTheMinimumRadius()
	{
		InProcess.Level(servers);
		Transform env = GameObject.Find("RunEnv").transform, container = GameObject.Find("RunContainer").transform;
		var distances = new List<float>();
		Vector3 last = env.position;
		Host.Run(DangerTests.ToTheWall.Concat("axis Vertical -1", "wait 6", "axis Vertical 0"));
		InProcess.Frames(8, () => {
			if (env.position != last)
			{
				last = env.position;
				Vector3 d = env.position - container.position;
				distances.Add((float)Math.Sqrt(d.x * d.x + d.z * d.z));
			}
		});
		Assert.True(distances.Count >= 4);
		Assert.All(distances, d => Assert.InRange(d, 1.9f, 6.1f));
	}
}
