using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The level's fight (issue 6): west of the spawn, a combat area with an alert and a delay; two guards (NORTH), then a brute (SOUTH) whose armour always protects it and whose blows no shield stops.</summary>
public class CombatTests : IClassFixture<Servers>
{
	readonly Servers servers;

	public CombatTests(Servers servers)
	{
		this.servers = servers;
	}

	/// <summary>Walks back into the area and waits for the fight, then swings count times to the front (1) or the rear (-1), every 0.3 s.</summary>
	static string[] Fight(params (string axis, int count)[] swings)
	{
		return new[] { "axis Vertical -1", "wait 4.5", "axis Vertical 0", "wait 5.5" }.Concat(Swings(swings)).ToArray();
	}

	static IEnumerable<string> Swings(params (string axis, int count)[] swings)
	{
		foreach (var (axis, count) in swings)
		{
			for (int i = 0; i < count; i++)
			{
				yield return "axis Vertical " + axis;
				yield return "axis Vertical 0";
				yield return "wait 0.3";
			}
		}
	}

	[Fact]
	public void TheAreaSoundsTheAlertThenTheFightStartsAfterItsDelay()
	{
		var lines = LevelTests.InLevel(servers, Fight().Append("wait 4").ToArray());
		int alert = Play.Find(lines, ": combat_alert");
		int combat = Play.Find(lines, "state change to Combat", alert);
		Assert.True(alert > 0 && combat > alert, string.Join("\n", lines));
		Assert.InRange(LevelTests.Time(lines, combat) - LevelTests.Time(lines, alert), 3.4f, 3.6f);
		Play.InOrder(lines.Skip(combat).ToList(), ": sword_draw", "Enemy guard 0", "sound NORTH: enemy_intro", "sound NORTH: enemy_watch", "sound NORTH: enemy_arm", "sound NORTH: enemy_attack", "Blake is not protected", ": blake_hurt");
	}

	[Fact]
	public void TheShieldCutsAHitAPushDuringAnAttackOpensTheEnemyAndAPushWhileItWatchesBringsItsRiposte()
	{
		var lines = LevelTests.InLevel(servers, Fight().Concat(new[] { "press Protection", "wait 4.5", "press Push", "release Push", "release Protection" }).Concat(Swings(("1", 2)))
			.Concat(new[] { "wait 2.6", "press Protection", "wait 0.4", "press Push", "release Push", "release Protection", "wait 2" }).ToArray());
		Play.InOrder(lines, ": blake_shield ", "Blake is protected, current hp : 141", ": blake_protected", "NORTH: enemy_pushback", ": blake_pushback_hit", "NORTH: blake_hit", "enemy hit, hp now 10",
			"enemy hit, hp now 0", "NORTH: enemy_death", "Enemy guard 1", "NORTH: enemy_watch", "NORTH: blake_pushback", "NORTH: enemy_riposte", "Blake is not protected, current hp : 131", ": blake_hurt");
	}

	[Fact]
	public void TheGuardsFallToSwingsTheBruteToAPushThenARearSwingAndTheFightEndsInExplore()
	{
		var lines = LevelTests.InLevel(servers, Fight(("1", 40)).Concat(new[] { "tap Action 2", "wait 1.3" }).Concat(Swings(("-1", 1)))
			.Concat(new[] { "wait 1", "press Protection", "wait 5.2", "press Push", "release Push", "release Protection" }).Concat(Swings(("-1", 1)))
			.Concat(new[] { "wait 2.5", "tap Action 2", "wait 1", "tap Action 2", "wait 1", "tap RetourMenu", "wait 3" }).ToArray());
		Play.InOrder(lines, "sound NORTH: blake_hit", "sound NORTH: enemy_hurt", "sound NORTH: enemy_riposte", "sound NORTH: enemy_death", "Enemy guard 1", "sound NORTH: enemy_death", "Enemy brute 2", "sound SOUTH: enemy_hit",
			"sound SOUTH: enemy_protected", "Blake is protected but cannot block", ": blake_hurt", "SOUTH: enemy_pushback", "SOUTH: blake_hit", "SOUTH: enemy_death", ": sword_back", "state change to Explore",
			"state change to Combat", ": sword_draw", ": sword_back", "state change to Explore", "loading scene Nav - Menu");
		int end = Play.Find(lines, ": sword_back");
		Assert.True(end > Play.Find(lines, "SOUTH: enemy_death") && lines[end + 1].Contains("state change to Explore"), string.Join("\n", lines));
		Assert.Equal(-1, Play.Find(lines, "Enemy", end));
	}
}

/// <summary>The rules the fight rests on, in the level built in this process (a fresh process's statics first): the area's start, the queue's reactions, CYCLE, the pushback's hit count, the armour roll.</summary>
[Collection("Engine")]
public class CombatRuleTests : IClassFixture<Servers>
{
	readonly Servers servers;
	List<string> lines;

	public CombatRuleTests(Servers servers)
	{
		this.servers = servers;
	}

	EnemyCombatQueue InLevel()
	{
		HeroCombatSlot.slots.Clear();
		EnemyCombatQueue.current = null;
		Combat.onCombatComplete = null;
		lines = InProcess.Open("Nav - Init", Play.PreparedSave(servers), servers.url + "ok/");
		Host.Run(Play.ToLevel);
		return GameObject.Find("Fight").GetComponent<EnemyCombatQueue>();
	}

	void Fight(EnemyCombatQueue queue)
	{
		Combat.combatQueue = queue;
		GameController.current.state = GameStates.Combat;
	}

	/// <summary>Runs frames until a line with that text comes.</summary>
	int Until(string text)
	{
		int from = lines.Count;
		for (int i = 0; i < 900; i++)
		{
			Host.Frame();
			int at = Play.Find(lines, text, from);
			if (at >= 0)
			{
				return at;
			}
		}
		Assert.Fail(text + " never came:\n" + string.Join("\n", lines));
		return -1;
	}

	[Fact]
	public void LeavingCancelsTheAlertWithoutDelayTheFightStartsAtOnceAndAManualAreaWaitsForTheSword()
	{
		InLevel();
		var area = GameObject.Find("CombatArea").GetComponent<EventArea>();
		Host.Run("axis Vertical -1", "wait 4.5", "axis Vertical 0", "axis Vertical 1", "wait 1.5", "axis Vertical 0", "wait 4");
		Assert.True(Play.Find(lines, ": combat_alert") > 0 && Play.Find(lines, "state change to Combat") < 0, string.Join("\n", lines));
		area.forceCombatTriggerDelay = 0;
		int walk = lines.Count;
		Host.Run("axis Vertical -1");
		int combat = Until("state change to Combat");
		Assert.Equal(-1, Play.Find(lines.GetRange(walk, combat - walk), ": combat_alert"));

		InLevel();
		area = GameObject.Find("CombatArea").GetComponent<EventArea>();
		area.waitForManualCombat = true;
		Host.Run("axis Vertical -1", "wait 4.5", "axis Vertical 0", "wait 4");
		Assert.Equal(-1, Play.Find(lines, "state change to Combat"));
		Host.Run("tap Action 2", "wait 1");
		Play.InOrder(lines, "state change to Combat", ": sword_draw", "Enemy guard 0", "NORTH: enemy_intro");
	}

	[Fact]
	public void TheShieldFiltersTheFightAPushedBackEnemyTakesItsHitCountThenRebuildsItsSequenceKeepingItsHpAndTheEndCallsTheWaitingCallbackOnce()
	{
		var queue = InLevel();
		queue.elements.RemoveAt(1);
		queue.elements[0].repeat = 0;
		queue.elements[0].definition.data.stats.hp = 40;
		int calls = 0;
		Combat.onCombatComplete = () => calls++;
		Fight(queue);
		Until("NORTH: enemy_arm");
		Host.Run("press Protection", "wait 0.1");
		Hero.current.masterMix.GetFloat("CombatCutoff", out float shielded);
		Until("NORTH: enemy_attack");
		Host.Run("press Push", "release Push", "release Protection", "wait 0.1");
		Hero.current.masterMix.GetFloat("CombatCutoff", out float open);
		Assert.Equal((LowPassFrequencies.ON, LowPassFrequencies.OFF), (shielded, open));
		foreach (string hp in new[] { "30", "20", "10" })
		{
			Host.Run("axis Vertical 1", "axis Vertical 0");
			Until("enemy hit, hp now " + hp);
		}
		int rebuilt = Until("Enemy guard 0");
		Until("NORTH: enemy_arm");
		Assert.Contains(": enemy_watch", lines[Play.Find(lines, "sound NORTH:", rebuilt)]);
		Host.Run("wait 0.4", "axis Vertical 1", "axis Vertical 0");
		Until("NORTH: enemy_death");
		Assert.Contains("state change to Explore", lines[Until(": sword_back") + 1]);
		Assert.Equal(1, calls);
		Assert.Null(Combat.onCombatComplete);
	}

	[Fact]
	public void AnEnemyWithoutASlotTakesASwingAndAPushAndFightsOn()
	{
		var queue = InLevel();
		queue.elements[0].direction = CombatDirection.MENUVOICE;
		Fight(queue);
		Until("BlakeAudio: enemy_arm");
		Host.Run("wait 0.4", "axis Vertical 1", "axis Vertical 0");
		Until("BlakeAudio: enemy_hurt");
		Until("BlakeAudio: enemy_arm");
		Host.Run("press Protection", "wait 0.1");
		Until("BlakeAudio: enemy_attack");
		Host.Run("press Push", "release Push", "release Protection");
		Until("BlakeAudio: enemy_pushback");
		Until("BlakeAudio: enemy_arm");
		Assert.Equal(-1, Play.Find(lines, "error: "));

		queue = InLevel();
		queue.elements[0].direction = CombatDirection.HIT_DIRECTION;
		GameController.current.gameData.stats.hp = 1000;
		Fight(queue);
		Host.Run("press Protection", "wait 0.5", "press Push", "release Push", "release Protection");
		Assert.True(Play.Find(lines, ": blake_pushback") > 0 && Play.Find(lines, "error: ") < 0, string.Join("\n", lines));
	}

	[Fact]
	public void ASwingWhileAnEnemyWithoutARiposteWatchesAndASequenceEndingInItsIntroLetTheFightGoOn()
	{
		var queue = InLevel();
		queue.elements[0].sequence.reactionList.RemoveAll(r => r.step == CombatSequenceStepType.RIPOSTE);
		Fight(queue);
		Until("NORTH: enemy_watch");
		Host.Run("axis Vertical 1", "axis Vertical 0");
		Until("NORTH: enemy_arm");
		Assert.Equal(-1, Play.Find(lines, "error: "));

		queue = InLevel();
		var moves = queue.elements[0].sequence;
		var introLast = queue.gameObject.AddComponent<EnemyCombatSequence>();
		introLast.activeCombatSequenceList = new List<EnemyCombatSequenceItem> { moves.activeCombatSequenceList[1], moves.activeCombatSequenceList[0] };
		introLast.reactionList = moves.reactionList;
		queue.elements[0].sequence = introLast;
		Fight(queue);
		Until("NORTH: enemy_intro");
		Until("NORTH: enemy_watch");
		Until("NORTH: enemy_watch");
		Assert.Equal(-1, Play.Find(lines, "error: "));
	}

	[Fact]
	public void ACycleSendsTheEnemyWithItsFollowerBehindTheRestOfTheQueue()
	{
		var queue = InLevel();
		var moves = queue.elements[0].sequence;
		var cycle = queue.gameObject.AddComponent<EnemyCombatSequence>();
		cycle.activeCombatSequenceList = new List<EnemyCombatSequenceItem> { moves.activeCombatSequenceList[1], new EnemyCombatSequenceItem { step = CombatSequenceStepType.CYCLE, durationFromSound = true } };
		cycle.reactionList = moves.reactionList;
		var brute = queue.elements[1].definition.data.stats;
		brute.armor = 0;
		queue.elements = new List<EnemyCombatQueueElement> {
			new EnemyCombatQueueElement { name = "a", direction = CombatDirection.NORTH, definition = queue.elements[0].definition, sequence = cycle },
			new EnemyCombatQueueElement { name = "b", direction = CombatDirection.NORTH, definition = queue.elements[0].definition, sequence = moves, cycleWithPreviousEnemy = true },
			queue.elements[1],
		};
		Fight(queue);
		Until("SOUTH: enemy_arm");
		Host.Run("wait 0.4", "axis Vertical -1", "axis Vertical 0");
		Until("Enemy guard 5");
		Play.InOrder(lines, "Enemy guard 0", "NORTH: enemy_watch", "NORTH: enemy_death", "Enemy brute 2", "SOUTH: enemy_death", "Enemy guard 3", "NORTH: enemy_watch", "NORTH: enemy_death", "Enemy guard 5");
		Assert.Equal(-1, Play.Find(lines, "Enemy guard 1"));
		Assert.Equal(-1, Play.Find(lines, "Enemy guard 4"));
	}

	[Fact]
	public void TheArmourRollProtectsOnlyBelowTheArmourFrom0To100()
	{
		var queue = InLevel();
		Fight(queue);
		var setup = typeof(EnemyCombatQueue).GetMethod("setupCurrentQueueElement", BindingFlags.NonPublic | BindingFlags.Instance);
		var stats = (EnemyStats)typeof(EnemyCombatQueue).GetField("currentEnemyStats", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(queue);
		var protectedCounts = new List<int>();
		foreach (int armor in new[] { 0, 1, 99, 100 })
		{
			stats.armor = armor;
			int count = 0;
			for (int i = 0; i < 2000; i++)
			{
				setup.Invoke(queue, new object[] { false });
				queue.currentCombatStepType = CombatSequenceStepType.ARM;
				count += queue.isEnemyProtected() ? 1 : 0;
			}
			protectedCounts.Add(count);
		}
		Assert.Equal(0, protectedCounts[0]);
		Assert.InRange(protectedCounts[1], 1, 60);
		Assert.InRange(protectedCounts[2], 1940, 1999);
		Assert.Equal(2000, protectedCounts[3]);
	}
}
