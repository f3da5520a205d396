using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xunit;

/// <summary>The level's jobs (issue 5): Blake spawns facing east, a RedirectN wall east of him, a stone floor north, Louise's route north.</summary>
public class LevelTests : IClassFixture<Servers>
{
	readonly Servers servers;

	public LevelTests(Servers servers)
	{
		this.servers = servers;
	}

	/// <summary>The printed lines of a new game played into the level, then the commands.</summary>
	public static List<string> InLevel(Servers servers, params string[] commands)
	{
		return Play.Run(Play.PreparedSave(servers), Play.ToLevel.Concat(commands).ToArray(), "--server", servers.url + "ok/");
	}

	public static float Time(List<string> lines, int i)
	{
		return float.Parse(lines[i].Split(' ')[0], CultureInfo.InvariantCulture);
	}

	[Fact]
	public void StepsFollowTheTierTheFloorAndTheirInterval()
	{
		var lines = InLevel(servers, "press Walk", "axis Vertical 1", "wait 1.7", "axis Vertical 0", "release Walk", "press Run", "axis Vertical 1", "wait 1", "axis Vertical 0", "release Run", "axis Vertical -1", "wait 1");
		Play.InOrder(lines, ": step_sneak_grass", ": step_sneak_grass", ": step_run_", ": step_run_stone", ": step_walk_stone");
		int sneak = Play.Find(lines, ": step_sneak_grass");
		Assert.True(Time(lines, Play.Find(lines, ": step_sneak_grass", sneak + 1)) - Time(lines, sneak) >= 0.8f, string.Join("\n", lines));
	}

	[Fact]
	public void AMoveIsRefusedDuringTheDelayAfterTheShield()
	{
		var lines = InLevel(servers, "press Protection", "wait 0.5", "press Push", "axis Vertical 1", "wait 1", "axis Vertical 0");
		int push = Play.Find(lines, ": blake_pushback");
		int step = Play.Find(lines, ": step_walk_grass", push);
		Assert.True(push > 0 && step > push && Time(lines, step) - Time(lines, push) >= 0.5f, string.Join("\n", lines));
	}

	[Fact]
	public void TheRedirectWallTurnsBlakeNorthOntoTheStone()
	{
		var lines = InLevel(servers, "axis Vertical 1", "wait 3", "axis Vertical 0");
		int grass = Play.Find(lines, ": step_walk_grass");
		Assert.True(grass > 0 && Play.Find(lines, ": step_walk_stone", grass) > grass, string.Join("\n", lines));
	}

	[Fact]
	public void TheBlockerStopsTurningUntilTheSwordIsDrawn()
	{
		var lines = InLevel(servers, "axis Horizontal 1", "wait 1.5", "axis Horizontal 0", "tap Action 2", "wait 0.5", "tap Action 2", "axis Horizontal 1", "wait 0.5", "axis Horizontal 0");
		int sheathe = Play.Find(lines, ": sword_back");
		Assert.True(sheathe > 0 && Play.Find(lines, ": turn") > sheathe, string.Join("\n", lines));
	}

	[Fact]
	public void TheShieldThePushTheSwordAndTheMenuInExplore()
	{
		var lines = InLevel(servers, "press Protection", "wait 0.5", "press Push", "release Push", "release Protection", "tap Action 2", "wait 0.5", "tap Action 2", "wait 0.5", "tap RetourMenu", "wait 3");
		int shield = Play.Find(lines, ": blake_shield ");
		int push = Play.Find(lines, ": blake_pushback", shield);
		int off = Play.Find(lines, ": blake_shieldOff", shield);
		int draw = Play.Find(lines, "state change to Combat", push);
		int sheathe = Play.Find(lines, "state change to Explore", draw);
		Assert.True(shield > 0 && push > shield && off > shield && draw > push && sheathe > draw, string.Join("\n", lines));
		Assert.True(Play.Find(lines, "loading scene Nav - Menu", sheathe) > sheathe, string.Join("\n", lines));
	}

	[Fact]
	public void TheSpawnPointTurnsBlakeEastSoLouiseIsOnHisLeft()
	{
		// Louise is silent until a step east into the story's trigger opens its gate, which stops the opening dialogue.
		var lines = InLevel(servers, "axis Vertical 1", "wait 0.5", "axis Vertical 0", "wait 6");
		int free = Play.Find(lines, "Gate (CheckPoint) is done.");
		int call = Play.Find(lines, "sound Mouth: ", free);
		Assert.True(free > 0 && call > free && lines[call].Contains(": louise_gauche_NM_fr "), string.Join("\n", lines));
		Assert.InRange(Time(lines, call) - Time(lines, free), 3f, 5.1f);
	}

	[Fact]
	public void LouiseLeadsWaitsAtTheObstacleAndGoesOnWhenTheSwordIsOut()
	{
		var lines = InLevel(servers, "axis Vertical 1", "wait 14", "axis Vertical 0", "wait 3", "tap Action 2", "wait 7");
		string all = string.Join("\n", lines);
		int go = Play.Find(lines, ": louise_letsgo_fr (vol");
		int walk = Play.Find(lines, "sound Louise: louise_step", go);
		int stealth = Play.Find(lines, ": louise_letsgo_SM", walk);
		int obstacle = Play.Find(lines, "Waiting for obstacle to unlock", stealth);
		int unlocked = Play.Find(lines, "obstacles was unlocked", obstacle);
		Assert.True(go > 0 && walk > go && stealth > walk && obstacle > stealth && unlocked > obstacle, all);
		Assert.True(Play.Find(lines, "[Louise] Arrived at waypoint.", unlocked) > unlocked, all);
	}

	[Fact]
	public void LouiseSaysWhereSheIsFromBlakesSideAndFromBehind()
	{
		var lines = InLevel(servers, "axis Vertical 1", "wait 0.5", "axis Vertical 0", "wait 0.5", "tap Action", "wait 2", "tap Action 2", "wait 0.5", "tap Action 2", "axis Horizontal 1", "wait 0.78", "axis Horizontal 0", "tap Action", "wait 2");
		int side = Play.Find(lines, ": louise_gauche_NM");
		Assert.True(side > 0 && Play.Find(lines, ": louise_derriere_NM", side) > side, string.Join("\n", lines));
	}
}
