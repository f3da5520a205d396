// The level's story and danger objects, along Blake's way from the origin: east into the event trigger and the RedirectN wall,
// then north of it (story) or back south of it (danger); Louise's route is at x 0 and the combat area west.
using System.Collections.Generic;
using TBE_3DCore;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>The way Blake goes along z once the RedirectN wall has turned him north, at x 2 (2 units a second with Vertical 1).</summary>
	const float Ahead = 1f;

	/// <summary>Issue 7: a dialogue on scene start, a trigger east of the spawn that stops it through a checkpoint, then a cinematic north of the wall; ambient sounds around.</summary>
	static void StoryObjects()
	{
		// These two must exist before the Find calls below that target them.
		Obj("MenuVoice");
		Obj("CinemaFader");
		Obj("LevelStart").AddComponent<GameEventCheckpoint>().checkPointName = "level start";

		var gate = Obj("Gate").AddComponent<CheckPoint>();
		gate.checkPointName = "gate";

		var dialogue = Obj("Dialogue");
		dialogue.AddComponent<AudioSource>();
		var seq = dialogue.AddComponent<DialogueSequence>();
		seq.startOnAwake = true;
		seq.loopSequence = true;
		seq.postDelay = 1f;
		seq.stopUsingCheckpoint = true;
		seq.checkpointStop = gate;
		// The last line has no target source.
		seq.dseq = new List<DialogueSequenceItem> { Line("dlg_menu", GameObject.Find("MenuVoice"), 0f), Line("dlg_cine", GameObject.Find("CinemaFader"), 0f), Line("dlg_self", dialogue, 0f), Line("dlg_blake", null, 0.5f) };

		var done = Obj("Done").AddComponent<CheckPoint>();
		done.checkPointName = "done";
		// Done reads the sequence's isDone value rather than being activated.
		done.component = seq;
		done.propertyName = "isDone";
		done.checkForComponentValue = true;

		// Spans x -2 to 2 and z -1 to 5. It is switched on only by the gate.
		var gravel = Box(Obj("Gravel"), new Vector3(0, 0, 2 * Ahead), new Vector3(4, 4, 6));
		var area = gravel.AddComponent<RandomSoundArea>();
		area.colliderNames = new[] { "Blake" };
		area.soundCategory = "gravel";
		area.stepDistance = 1f;
		gravel.AddComponent<EnableOnCheckpoint>().checkpoint = gate;

		var stream = Obj("Stream");
		stream.transform.position = new Vector3(3, 0, 0);
		stream.AddComponent<AudioSource>().loop = true;
		stream.AddComponent<TBE_Filter>();
		var streamSound = stream.AddComponent<AudioGameObject>();
		streamSound.audioClip = Extern("stream");
		streamSound.environmental = false;
		streamSound.disableByDistance = true;
		streamSound.fade = true;
		// Squared distance: the sound switches off beyond 5 units.
		streamSound.sqrDisableDistance = 25f;
		// Registered on its own object: a second registration of the dialogue's would stop it twice.
		stream.AddComponent<DisableOnCheckpoint>().checkpoint = gate;

		var cart = Obj("Cart");
		cart.AddComponent<AudioSource>();
		var mover = cart.AddComponent<MovingObject>();
		// Goes once there and back between x -4 and 4 at z 4, in 1.25 s. It starts only from the
		// trigger below.
		mover.type = MovingObject.MovementType.YOYO;
		mover.duration = 1.25f;
		mover.repeat = 1;
		mover.startOnAwake = false;
		mover.waypoints = Obj("CartPath", cart).AddComponent<Waypoints>();
		mover.waypoints.waypoints = new List<WayPointItem> { Point(mover.waypoints, new Vector3(-4, 0, 4 * Ahead)), Point(mover.waypoints, new Vector3(4, 0, 4 * Ahead)) };

		var rock = Obj("Rock");
		rock.transform.position = new Vector3(-3, 0, 12 * Ahead);
		rock.AddComponent<Rigidbody>();
		rock.AddComponent<RollingRock>().rollTorque = 1f;

		// Spans x 1 to 2 and z -2 to 2, just west of the wall. It fires on every entry.
		var trigger = Box(Obj("Trigger"), new Vector3(1.5f, 0, 0), new Vector3(1, 4, 4)).AddComponent<ABLEventTrigger>();
		trigger.triggerOnce = false;
		trigger.triggers = new List<string> { "Blake" };
		// The cart sound and motion start at once. The gate follows 0.5 s later, stopping the
		// dialogue, enabling the gravel and silencing the stream.
		trigger.triggerItems = new List<ABLEventTriggerItem> { Item(cart, ABLEventTriggerItemType.PlayLoopStopAudioObject, 0f, "cart_roll"), Item(cart, ABLEventTriggerItemType.StartMoveObject, 0f, null), Item(gate.gameObject, ABLEventTriggerItemType.ActivateCheckpoint, 0.5f, null) };

		// Spans z 9.5 to 10.5. At 2 units a second it is reached about 4.75 s after Blake leaves z
		// 0.
		var cinematic = Box(Obj("Cinematic"), new Vector3(2, 0, 10 * Ahead), new Vector3(4, 4, 1));
		var cine = cinematic.AddComponent<CinematicTrigger>();
		cine.triggerGONames = new[] { "Blake" };
		cine.soundName = "cine_forest";
		cine.soundVolume = 1f;
		cine.startDelay = 0.5f;
		cine.afterDelay = 0.5f;
		cine.durationOffset = -0.5f;
		cine.envFadeOut = 0.5f;
		cine.envFadeIn = 0.5f;
		// Both the gate and done feed this end.
		cinematic.AddComponent<CheckPointEnd>().checkpoints = new CheckPoint[] { gate, done };
	}

	/// <summary>Issue 8, south of the wall (Blake, turned north by it, backs off at 1 unit a second): thorns, then a rockfall, then a runner from z -30 to -14; a step north from its end, the dock starts a boat at x 10.</summary>
	static void DangerObjects()
	{
		var fall = Obj("FallStart").AddComponent<CheckPoint>();
		// Created first because thorns, rockfall and runner all refer to them.
		var run = Obj("RunStart").AddComponent<CheckPoint>();

		// Spans z -2.5 to -2, reached after about 2 s of backing off. It takes 40 hp every 1.5 s,
		// and leaving it activates fall.
		var thorns = Box(Obj("Thorns"), new Vector3(2, 0, -2.25f * Ahead), new Vector3(4, 4, 0.5f)).AddComponent<HurtArea>();
		thorns.areaName = "Thorns";
		thorns.hpLostPerTick = 40;
		thorns.tickTime = 1.5f;
		thorns.endCheckpoint = fall;
		thorns.disableOnExit = true;

		// Spans z -4 to -3.5. It drops 2 s after fall, and run activates when the drop ends.
		var rockfall = Box(Obj("Rockfall"), new Vector3(2, 0, -3.75f * Ahead), new Vector3(4, 4, 0.5f));
		rockfall.AddComponent<AudioSource>();
		var falling = rockfall.AddComponent<FallingObstacleArea>();
		falling.areaName = "Rockfall";
		falling.obstacleStats = new EnemyStats { attack = 150 };
		falling.startSoundCategory = "rockfall";
		falling.audioGameObject = rockfall.AddComponent<AudioGameObject>();
		falling.startFallCheckpoint = fall;
		falling.endFallCheckpoint = run;
		falling.timeTillDrop = 2f;

		var runner = Obj("Runner").AddComponent<Runner>();
		runner.transform.position = new Vector3(0, 0, -30 * Ahead);
		runner.startCheckpoint = run;
		runner.runningSoundCategory = "running";
		runner.swipeSoundCategory = "swipe";
		runner.jumpSoundCategory = "jump";
		runner.landSoundCategory = "land";
		runner.warningSoundCategory = "run_warning";
		runner.obstacleSoundCategory = "obstacle";
		runner.instructionsCategoryLeft = "cue_left";
		runner.instructionsCategoryRight = "cue_right";
		runner.instructionsCategoryJump = "cue_jump";
		runner.randomEnvSounds = "run_env";
		// One object serves as both containers, and the boat shares it.
		runner.container = runner.railContainer = Obj("RunContainer");
		runner.sourceSteps = Source("RunSteps");
		runner.sourceInstructions = Source("RunCues");
		runner.sourceEnvSound = Source("RunEnv");
		runner.sourceObstacleSound = Source("RunObstacle");
		runner.runningLouiseSoundCategory = "louise_run";
		runner.sourceLouise = Source("RunLouise");
		runner.enableJump = true;
		runner.speed = 2f;
		// A plain first point, then a center obstacle 3 s on, then all three lanes with a jump
		// allowed, then 2 s more.
		runner.obstacles = new List<RunnerWaypoint> { new RunnerWaypoint(), new RunnerWaypoint { delay = 3f, obstacleCenter = true }, new RunnerWaypoint { delay = 3f, obstacleLeft = true, obstacleCenter = true, obstacleRight = true, canJump = true }, new RunnerWaypoint { delay = 2f } };

		// Spans z -12.5 to -11.5 and x -1 to 1. The trigger's item activates the CheckPoint on
		// this same object.
		var dock = Box(Obj("Dock"), new Vector3(0, 0, -12 * Ahead), new Vector3(2, 4, 1));
		var boatStart = dock.AddComponent<CheckPoint>();
		var toBoat = dock.AddComponent<ABLEventTrigger>();
		toBoat.triggers = new List<string> { "Blake" };
		toBoat.triggerItems = new List<ABLEventTriggerItem> { Item(dock, ABLEventTriggerItemType.ActivateCheckpoint, 0f, null) };
		var boat = Obj("Boat").AddComponent<Runner>();
		boat.transform.position = new Vector3(10, 0, -30 * Ahead);
		boat.runnerBoat = true;
		boat.startCheckpoint = boatStart;
		// The boat reuses the runner's categories and sources. It has no cue, obstacle or Louise
		// sources.
		boat.runningSoundCategory = runner.runningSoundCategory;
		boat.swipeSoundCategory = runner.swipeSoundCategory;
		boat.jumpSoundCategory = runner.jumpSoundCategory;
		boat.container = boat.railContainer = runner.container;
		boat.sourceSteps = runner.sourceSteps;
		boat.sourceEnvSound = runner.sourceEnvSound;
		boat.obstacles = new List<RunnerWaypoint> { new RunnerWaypoint(), new RunnerWaypoint() };
	}

	static AudioGameObject Source(string name)
	{
		var go = Obj(name);
		go.AddComponent<AudioSource>();
		return go.AddComponent<AudioGameObject>();
	}

	static GameObject Box(GameObject go, Vector3 position, Vector3 size)
	{
		go.transform.position = position;
		var box = go.AddComponent<BoxCollider>();
		box.size = size;
		// This overload always makes a trigger, unlike the one in Scenes.Level.cs.
		box.isTrigger = true;
		return go;
	}

	static ExternAudioClip Extern(string clip)
	{
		return new ExternAudioClip { m_defaultAudioClipPath = "Audio/" + clip + ".wav" };
	}

	static DialogueSequenceItem Line(string clip, GameObject target, float delay)
	{
		return new DialogueSequenceItem { name = clip, m_audioClip = Extern(clip), targetSource = target, m_delay = new ExternFloat { m_fixedValue = delay } };
	}

	static ABLEventTriggerItem Item(GameObject target, ABLEventTriggerItemType type, float delay, string clip)
	{
		// A null clip leaves no forced clip.
		return new ABLEventTriggerItem { gameobject = target, triggerType = type, m_delay = new ExternFloat { m_fixedValue = delay }, m_forceClip = clip == null ? null : Extern(clip) };
	}

	static WayPointItem Point(Waypoints path, Vector3 position)
	{
		var point = Obj("Point", path.gameObject);
		point.transform.position = position;
		var item = new WayPointItem { waypointObject = point, wp = point.AddComponent<WayPoint>(), data = new WayPointNodeData() };
		// The node points back to its own item.
		item.wp.wpi = item;
		return item;
	}
}
