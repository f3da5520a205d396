using System.Collections.Generic;
using System.Linq;
using Xunit;

/// <summary>The level's fight (issue 6): west of the spawn, a combat area with an alert and a delay; two guards (NORTH), then a brute (SOUTH) whose armour always protects it.</summary>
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
		var commands = new List<string> { "axis Vertical -1", "wait 4.5", "axis Vertical 0", "wait 5.5" };
		foreach (var (axis, count) in swings)
		{
			for (int i = 0; i < count; i++)
			{
				commands.AddRange(new[] { "axis Vertical " + axis, "axis Vertical 0", "wait 0.3" });
			}
		}
		return commands.ToArray();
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
	public void FrontSwingsKillTheGuardsAndARearSwingReachesTheEnemyBehind()
	{
		var lines = LevelTests.InLevel(servers, Fight(("1", 40), ("-1", 10)));
		Play.InOrder(lines, "sound NORTH: blake_hit", "sound NORTH: enemy_hurt", "sound NORTH: enemy_riposte", "sound NORTH: enemy_death", "Enemy guard 1", "sound NORTH: enemy_death", "Enemy brute 2", "sound SOUTH: enemy_hit", "sound SOUTH: enemy_protected");
	}
}
