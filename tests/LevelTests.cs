/*
 * Plays into the first level and checks its rules. LevelTests runs the game as a separate process:
 * InLevel copies a prepared save and appends the given commands to Play.ToLevel, and Time reads
 * the leading seconds of a printed line so that gaps between sounds can be measured.
 * LevelRuleTests loads the level inside the test process with InProcess.Level, places Blake,
 * Louise and new walls or blockers directly, steps frames through Host and InProcess.Frames, and
 * checks positions, rotations and the returned log list.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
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

	/// <summary>
	/// Takes the first space-separated token as seconds, parsed with the invariant culture so that
	/// a "." decimal point works in any locale; "12.5 sound Feet: ..." gives 12.5. A line that does
	/// not start with a number makes float.Parse throw.
	/// </summary>
	public static float Time(List<string> lines, int i)
	{
		return float.Parse(lines[i].Split(' ')[0], CultureInfo.InvariantCulture);
	}

	[Fact]
	public void StepsFollowTheTierTheFloorAndTheirInterval()
	{
		// Held Walk is expected to give sneak steps on grass and held Run to give run steps
		// reaching the stone; the backward step that ends the input must be a walk step on stone.
		var lines = InLevel(servers, "press Walk", "axis Vertical 1", "wait 1.7", "axis Vertical 0", "release Walk", "press Run", "axis Vertical 1", "wait 1", "axis Vertical 0", "release Run", "axis Vertical -1", "wait 1");
		Play.InOrder(lines, ": step_sneak_grass", ": step_sneak_grass", ": step_run_", ": step_run_stone", ": step_walk_stone");
		int sneak = Play.Find(lines, ": step_sneak_grass");
		// The gap between the first two sneak steps must be at least 0.8 s.
		Assert.True(Time(lines, Play.Find(lines, ": step_sneak_grass", sneak + 1)) - Time(lines, sneak) >= 0.8f, string.Join("\n", lines));
	}

	[Fact]
	public void AMoveIsRefusedDuringTheDelayAfterTheShield()
	{
		// Push comes 0.5 s into the shield, and the forward move follows at once; the first grass
		// step after the pushback must still come at least 0.5 s after it.
		var lines = InLevel(servers, "press Protection", "wait 0.5", "press Push", "axis Vertical 1", "wait 1", "axis Vertical 0");
		int push = Play.Find(lines, ": blake_pushback");
		int step = Play.Find(lines, ": step_walk_grass", push);
		Assert.True(push > 0 && step > push && Time(lines, step) - Time(lines, push) >= 0.5f, string.Join("\n", lines));
	}

	[Fact]
	public void ASecondGuardPushesOnlyOnceItHasLasted()
	{
		// On the second guard, Push comes only 0.05 s after the guard starts, so no pushback may
		// print anywhere in the run.
		var lines = InLevel(servers, "press Protection", "wait 0.6", "release Protection", "wait 1", "press Protection", "wait 0.05", "press Push", "wait 1");
		Assert.Equal(-1, Play.Find(lines, ": blake_pushback"));
	}

	[Fact]
	public void TheRedirectWallTurnsBlakeNorthOntoTheStone()
	{
		var lines = InLevel(servers, "axis Vertical 1", "wait 3", "axis Vertical 0");
		int grass = Play.Find(lines, ": step_walk_grass");
		Assert.True(grass > 0 && Play.Find(lines, ": step_walk_stone", grass) > grass, string.Join("\n", lines));
		// Steps come every 0.5 s, but none in the first 0.6 units along the wall.
		var steps = lines.FindAll(l => l.Contains("sound Feet: step_walk_"));
		// Time indexes the filtered list here. A gap above 0.7 s between neighbouring steps marks
		// the stretch along the wall. With a single step the range is empty and the assert fails.
		Assert.True(Enumerable.Range(1, steps.Count - 1).Any(i => Time(steps, i) - Time(steps, i - 1) > 0.7f), string.Join("\n", lines));
	}

	[Fact]
	public void TheBlockerStopsTurningUntilTheSwordIsDrawn()
	{
		// The first ": turn" line must come after the sheathe sound, so the turn right into the
		// blocker before the two Action 2 taps prints none.
		var lines = InLevel(servers, "axis Horizontal 1", "wait 1.5", "axis Horizontal 0", "tap Action 2", "wait 0.5", "tap Action 2", "axis Horizontal 1", "wait 0.5", "axis Horizontal 0");
		int sheathe = Play.Find(lines, ": sword_back");
		Assert.True(sheathe > 0 && Play.Find(lines, ": turn") > sheathe, string.Join("\n", lines));
	}

	[Fact]
	public void TheShieldThePushTheSwordAndTheMenuInExplore()
	{
		var lines = InLevel(servers, "press Protection", "wait 0.5", "press Push", "release Push", "release Protection", "tap Action 2", "wait 0.5", "tap Action 2", "wait 0.5", "tap RetourMenu", "wait 3");
		// The trailing space keeps this search from matching ": blake_shieldOff".
		int shield = Play.Find(lines, ": blake_shield ");
		int push = Play.Find(lines, ": blake_pushback", shield);
		int off = Play.Find(lines, ": blake_shieldOff", shield);
		// Each search starts at an earlier event, which enforces the order shield, pushback,
		// Combat, Explore; the shield-off only has to follow the shield.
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
		// The first Mouth sound after the gate must be Louise's French left-side line.
		Assert.True(free > 0 && call > free && lines[call].Contains(": louise_gauche_NM_fr "), string.Join("\n", lines));
		// Her first call must come between 3 and 5.1 s after the gate finishes, by the printed
		// times.
		Assert.InRange(Time(lines, call) - Time(lines, free), 3f, 5.1f);
	}

	[Fact]
	public void LouiseLeadsWaitsAtTheObstacleAndGoesOnWhenTheSwordIsOut()
	{
		// A 14-second walk north follows her; once Blake stops, Action 2 draws the sword, and the
		// waypoint may be reached only after the obstacle is reported unlocked.
		var lines = InLevel(servers, "axis Vertical 1", "wait 14", "axis Vertical 0", "wait 3", "tap Action 2", "wait 7");
		string all = string.Join("\n", lines);
		// The "(vol" suffix matches only the French letsgo line as printed with its volume, not
		// the _SM variant searched for next.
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
		// The first Action asks Louise where she is while she is at Blake's side. The two Action 2
		// taps draw and sheathe the sword, which frees turning, and 0.78 s of turning right puts
		// her behind him for the second ask.
		var lines = InLevel(servers, "axis Vertical 1", "wait 0.5", "axis Vertical 0", "wait 0.5", "tap Action", "wait 2", "tap Action 2", "wait 0.5", "tap Action 2", "axis Horizontal 1", "wait 0.78", "axis Horizontal 0", "tap Action", "wait 2");
		int side = Play.Find(lines, ": louise_gauche_NM");
		Assert.True(side > 0 && Play.Find(lines, ": louise_derriere_NM", side) > side, string.Join("\n", lines));
	}
}

/// <summary>The level run inside the test process, for the rules that the level's one wall, blocker and spot cannot all show.</summary>
[Collection("Engine")]
public class LevelRuleTests : IClassFixture<Servers>
{
	readonly Servers servers;

	public LevelRuleTests(Servers servers)
	{
		this.servers = servers;
	}

	[Fact]
	public void EachWallTurnsBlakeByItsNameAndTheSpeedWallSendsHimBack()
	{
		InProcess.Level(servers);
		Transform blake = Hero.current.transform, louise = Louise.current.transform;
		var start = new Vector3(-20, blake.position.y, 20);
		// Each case is a wall name, Blake's starting yaw and the expected yaw after the wall; NaN
		// means facing Louise. Blake is placed at the same spot, a 2x4x2 wall named for the case
		// is built two units ahead, and he walks into it.
		foreach (var (name, from, to) in new[] { ("RedirectS", 90f, 180f), ("RedirectE", 0f, 90f), ("RedirectW", 90f, 270f), ("RedirectNS", 80f, 0f), ("RedirectNS", 100f, 180f),
			("RedirectWE", 10f, 90f), ("RedirectWE", 190f, 270f), ("RedirectToLouise", 90f, float.NaN), ("TutoSpeedWall", 90f, 90f) })
		{
			blake.position = start;
			blake.rotation = Quaternion.Euler(0, from, 0);
			var wall = new GameObject();
			wall.transform.position = start + blake.forward * 2;
			wall.AddComponent<BoxCollider>().size = new Vector3(2, 4, 2);
			wall.AddComponent<WallScript>().wallName = name;
			Host.Command("axis Vertical 1");
			// The 60-frame cap ends the walk if no wall is ever registered, so the heading assert
			// reports the failure.
			for (int i = 0; i < 60 && Hero.current.wall == null; i++)
			{
				Host.Frame();
			}
			Host.Command("axis Vertical 0");
			float heading = blake.rotation.eulerAngles.y;
			// Atan2(dx, dz) gives a yaw measured from +z towards +x, as Unity's y rotation is;
			// Louise due east of Blake gives 90.
			double expected = float.IsNaN(to) ? System.Math.Atan2(louise.position.x - blake.position.x, louise.position.z - blake.position.z) * 180 / System.Math.PI : to;
			// Wraps the difference into -180..180 so that headings on either side of 0 compare
			// correctly: 359 against 1 gives ((358 % 360) + 540) % 360 - 180 = -2.
			Assert.True(System.Math.Abs(((heading - expected) % 360 + 540) % 360 - 180) < 1, name + " from " + from + ": " + heading);
			// Only the speed wall may leave Blake more than 4 units west of the start, and it must
			// do so; every other wall must not.
			Assert.True(name == "TutoSpeedWall" == blake.position.x < start.x - 4, name + " at " + blake.position);
			// Blake is moved back and given 0.1 s before the wall is destroyed, and
			// Hero.current.wall must then be null so that the next case starts without a wall.
			blake.position = start;
			InProcess.Frames(0.1f);
			Object.Destroy(wall);
			Assert.Null(Hero.current.wall);
		}
	}

	[Fact]
	public void ABlockerHoldsBlakeUntilItIsDisabled()
	{
		InProcess.Level(servers);
		Transform blake = Hero.current.transform;
		Vector3 start = blake.position;
		// The blocker is a bare new object with no collider or position; its being enabled alone
		// must keep Blake in place for 0.5 s of forward input.
		var blocker = new GameObject().AddComponent<HeroBlocker>();
		Host.Command("axis Vertical 1");
		InProcess.Frames(0.5f);
		Assert.Equal(start, blake.position);
		blocker.enabled = false;
		InProcess.Frames(0.5f);
		// Once the blocker is disabled, the same input must carry him more than 0.5 units along
		// +x.
		Assert.True(blake.position.x > start.x + 0.5f, blake.position.ToString());
	}

	/// <summary>What Louise says, or why not, when asked with Blake d units north of her, facing south-west: neither ahead nor to a side, so she calls by distance.</summary>
	static string Ask(List<string> lines, float d)
	{
		// from marks where this call's lines begin, so an earlier answer is never read again. The
		// result is the first Mouth or "not allowed" line after it, minus the leading time, or
		// null.
		int from = lines.Count;
		Hero.current.transform.position = Louise.current.transform.position + new Vector3(0, 0, d);
		// A yaw of 225 faces south-west, while Louise is due south.
		Hero.current.transform.rotation = Quaternion.Euler(0, 225, 0);
		InProcess.Frames(0.1f);
		Host.Command("tap Action");
		InProcess.Frames(0.3f);
		string said = lines.Skip(from).FirstOrDefault(l => l.Contains("sound Mouth: ") || l.Contains("[Louise] not allowed"));
		return said == null ? null : said.Substring(said.IndexOf(' ') + 1);
	}

	[Fact]
	public void LouiseCallsByDistanceBandWithTheSuffixOfDistanceOrStealth_ButNotWhenADialogueOrTheWaypointForbids()
	{
		var lines = InProcess.Level(servers);
		// The level starts with a dialogue running, so the first ask is refused; finishing the
		// Gate checkpoint by hand ends it.
		Assert.Equal("[Louise] not allowed to give directions. (dialogue)", Ask(lines, 6));
		GameObject.Find("Gate").GetComponent<CheckPoint>().OnCheckPointDone();
		InProcess.Frames(0.5f);
		// Distance bands: 6 units gives dt1 and 12 gives dt2, both with NM, and 25 gives dt3 with
		// FM. With stealthTalk set, SM replaces both prefixes.
		Assert.Equal("sound Mouth: louise_appel_NM_dt1_fr (vol 1)", Ask(lines, 6));
		Assert.Equal("sound Mouth: louise_appel_NM_dt2_fr (vol 1)", Ask(lines, 12));
		Assert.Equal("sound Mouth: louise_appel_FM_dt3_fr (vol 1)", Ask(lines, 25));
		Louise.current.stealthTalk = true;
		Assert.Equal("sound Mouth: louise_appel_SM_dt3_fr (vol 1)", Ask(lines, 25));
		Assert.Equal("sound Mouth: louise_appel_SM_dt1_fr (vol 1)", Ask(lines, 6));
		// Clearing canCallLouise on the current waypoint refuses the call even at a distance that
		// was answered before.
		Louise.current.currentWaypoint.wpi.data.canCallLouise = false;
		Assert.Equal("[Louise] not allowed to give directions. (waypoint)", Ask(lines, 6));
	}
}
