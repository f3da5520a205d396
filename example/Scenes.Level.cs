// The example's level, reached from the menu's new game.
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	static void BuildLevel()
	{
		Config(Level, End, GameStates.Explore).nextIsTheEnd = true;
		Languages();
		Library("level");
		var spawn = Obj("SpawnPoint");
		// Turned 90 degrees about y, so Blake starts at the origin facing +x, east toward the
		// trigger and wall.
		spawn.transform.rotation = Quaternion.Euler(0, 90, 0);
		spawn.AddComponent<SpawnPoint>();
		// Trigger floor spanning x -3 to 3 and z 1.5 to 10.5.
		Box("Stone", new Vector3(0, 1.8f, 6), new Vector3(6, 4, 9), true).AddComponent<FloorScript>().floorType = FloorTypes.STONE;
		// Solid, not a trigger: x 2.5 to 3.5, z -1 to 3.
		Box("Wall", new Vector3(3, 1.8f, 1), new Vector3(1, 4, 4), false).AddComponent<WallScript>().wallName = "RedirectN";
		var swordOut = Obj("SwordOut").AddComponent<GameEventCheckpoint>();
		swordOut.checkPointName = "sword out";
		swordOut.onGameEvent = GameEvent.SWORD_OUT;
		var blocker = Obj("TurnBlocker");
		blocker.AddComponent<HeroBlocker>().blockMovement = false;
		// Added as the sword-out checkpoint activates. It does not block movement.
		blocker.AddComponent<EnableOnCheckpoint>().checkpoint = swordOut;

		var route = Obj("Waypoints").AddComponent<Waypoints>();
		route.isLouiseWaypoints = true;
		// The route runs along x 0 in call order. The z values must rise for it to lead north.
		Waypoint(route, 6, new WayPointNodeData { louiseState = Louise.States.Directions });
		Waypoint(route, 14, new WayPointNodeData { followInstructions = Louise.FollowInstructions.START_FOLLOWING, stealthMode = true, louiseState = Louise.States.Directions });
		// Louise does not wait for Blake here. This node ends on the sword-out checkpoint.
		Waypoint(route, 20, new WayPointNodeData { type = WayPointType.OBSTACLE, checkpoint = swordOut, waitForBlake = false });
		Waypoint(route, 26, new WayPointNodeData { followInstructions = Louise.FollowInstructions.STOP_FOLLOWING });
		var louise = Obj("Louise");
		var mouth = Obj("Mouth", louise);
		mouth.AddComponent<AudioSource>();
		mouth.AddComponent<AudioGameObject>();
		louise.AddComponent<AudioSource>();
		var guide = louise.AddComponent<Louise>();
		guide.runningSpeed = 1.5f;
		guide.stepsSoundCategories = new List<StepSoundCategory> { new StepSoundCategory { palier = 0, timeInterval = 0.5f, category = "louise_steps" } };

		Obj("CombatSystem").AddComponent<CombatSystem>();
		var fight = Obj("Fight");
		var moves = fight.AddComponent<EnemyCombatSequence>();
		moves.activeCombatSequenceList = new List<EnemyCombatSequenceItem> { Step(CombatSequenceStepType.INTRO), Step(CombatSequenceStepType.WATCHFUL), Step(CombatSequenceStepType.ARM), Step(CombatSequenceStepType.ATTACK) };
		moves.reactionList = new List<EnemyCombatSequenceItem> { Step(CombatSequenceStepType.HURT), Step(CombatSequenceStepType.DIE), Step(CombatSequenceStepType.PROTECTED), Step(CombatSequenceStepType.PUSHBACK), Step(CombatSequenceStepType.RIPOSTE) };
		// The brute is created first so that the unblockable flag is set on the same definition
		// the queue uses. Both entries share one sequence. The guard has 20 hp and no armor, the
		// brute 10 hp and 100 armor.
		var brute = Enemy(fight, "brute", 10, 100);
		brute.data.stats.bIsUnblockable = true;
		var queue = fight.AddComponent<EnemyCombatQueue>();
		queue.elements = new List<EnemyCombatQueueElement> {
			new EnemyCombatQueueElement { name = "guard", direction = CombatDirection.NORTH, definition = Enemy(fight, "guard", 20, 0), sequence = moves, repeat = 1 },
			new EnemyCombatQueueElement { name = "brute", direction = CombatDirection.SOUTH, definition = brute, sequence = moves },
		};
		// Spans x -7.5 to -4.5 and z -3 to 3, west of the route.
		var area = Box("CombatArea", new Vector3(-6, 1.8f, 0), new Vector3(3, 4, 6), true).AddComponent<EventArea>();
		area.combatQueue = queue;
		area.forceCombatTriggerDelay = 2f;
		area.forceCombatSound = "combat_alert";
		StoryObjects();
		DangerObjects();
	}

	static GameObject Box(string name, Vector3 position, Vector3 size, bool trigger)
	{
		var go = Obj(name);
		go.transform.position = position;
		var box = go.AddComponent<BoxCollider>();
		box.size = size;
		box.isTrigger = trigger;
		return go;
	}

	static void Waypoint(Waypoints route, float z, WayPointNodeData data)
	{
		// Named from the count before adding: WayPoint0, WayPoint1, and so on.
		var go = Obj("WayPoint" + route.waypoints.Count, route.gameObject);
		go.transform.position = new Vector3(0, 1.8f, z);
		route.waypoints.Add(new WayPointItem { waypointObject = go, wp = go.AddComponent<WayPoint>(), data = data });
	}

	/// <summary>A step whose length is that of its sound; ARM and WATCHFUL can be struck 0.3 s after they start.</summary>
	static EnemyCombatSequenceItem Step(CombatSequenceStepType step)
	{
		return new EnemyCombatSequenceItem { stepName = step.ToString(), step = step, durationFromSound = true, m_stepDelay = new ExternFloat { m_fixedValue = 0.3f } };
	}

	static EnemyDefinition Enemy(GameObject parent, string name, int hp, int armor)
	{
		var definition = Obj(name, parent).AddComponent<EnemyDefinition>();
		definition.data = new EnemyDefinitionData { enemyName = name, introSoundName = "enemy_intro", watchfulSoundName = "enemy_watch", armSoundName = "enemy_arm", attackSoundName = "enemy_attack",
			pushbackSoundName = "enemy_pushback", protectedSoundName = "enemy_protected", riposteSoundName = "enemy_riposte", hurtSoundName = "enemy_hurt", deathSoundName = "enemy_death", hitSoundName = "enemy_hit",
			stats = new EnemyStats { hp = hp, armor = armor, attack = 10 } };
		return definition;
	}
}
