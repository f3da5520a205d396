/*
 * Drives an on-rails runner sequence: once its start checkpoint validates, the hero is parented to
 * a container that a coroutine moves through a list of waypoints, while lane or jump inputs shift
 * the container sideways or up. ResetTimes must lay out the waypoints first, and Start calls it,
 * placing each one ahead of the previous by its delay times speed. For each waypoint the coroutine
 * times spoken instructions and warnings to the arrival, then tests the hero's lane against
 * obstacles, dealing damage or firing dodge checkpoints. Boat mode swaps lane changes for paddle
 * strokes that push the container forward, and Stop hands control back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

[Serializable]
public class Runner : MonoBehaviour
{
  /// <summary>
  /// When true, the run uses paddle strokes and inertia instead of lane changes and jumps.
  /// </summary>
  public bool runnerBoat;
	public CheckPoint startCheckpoint;
  [HideInInspector]
	public int currentSelected;

  public string runningSoundCategory;
  public string runningLouiseSoundCategory;
  public string swipeSoundCategory;
  public string jumpSoundCategory;
  public string landSoundCategory;
  public string landLouiseSoundCategory;
  public string warningSoundCategory;
  public string obstacleSoundCategory;
  public string instructionsCategoryLeft;
  public string instructionsCategoryRight;
  public string instructionsCategoryJump;
  public string randomEnvSounds;

  public GameObject railContainer;
  public GameObject container;
  public AudioGameObject sourceSteps;
  public AudioGameObject sourceLouise;
  /// <summary>
  /// Set in Start when sourceLouise is assigned; every use of sourceLouise checks it first.
  /// </summary>
  bool louiseHasSource;
  public AudioGameObject sourceInstructions;
  public bool enableJump;
  public bool enableProtection;
  /// <summary>
  /// True from StartRunner until Stop; Update ignores input while false, and BoatInertia reads it.
  /// </summary>
  bool running;
  protected bool _protectionActive;
  public AudioGameObject sourceEnvSound;
  public AudioGameObject sourceObstacleSound;
  /// <summary>
  /// When positive, FadeRunner mutes the environment over this many seconds near the end of the
  /// run.
  /// </summary>
  public float fadeoutDuration = 0f;

  [SerializeField]
  [HideInInspector]
	public List<RunnerWaypoint> obstacles = new List<RunnerWaypoint>();
	[HideInInspector]
	public float duration = 10f;
  public float instructionsPostDelay = 1f;
	[Range(0.1f, 12f)]
	public float speed = 1f;
	/// <summary>
	/// Seconds a lane change, jump or paddle stroke holds before input reopens.
	/// </summary>
	public float stickTime = 1f;
	public float turnTime = 0.2f, jumpTime = 0.2f;
	public Vector3 obstacleSize = new Vector3(4f, 2f, 0.5f);
  /// <summary>
  /// Point on the rail the container follows, before the lane and jump offset is added.
  /// </summary>
  Vector3 baseContainerPosition = Vector3.zero;
  /// <summary>
  /// x is the lane, -1 left to 1 right, scaled by obstacleSize.x when applied; y is added to height
  /// unscaled.
  /// </summary>
  Vector3 containerOffset = Vector3.zero;

  public float minEnvSoundRadius = 2f, maxEnvSoundRadius = 6f;
  public float minRandInterval = 1f, maxRandInterval = 2f;
  private float currentRandInterval = 2f;

  Hero h;
  GameController game;
  Transform previousHparent;

  float turnVelocity;
  float jumpVelocity;
  bool inertia;

  /// <summary>
  /// Kept so Stop can end the run coroutine.
  /// </summary>
  IEnumerator currentRunnerCoroutine;
  IEnumerator playRandomSoundsCoroutine;
  float lastRandPlay;

  /// <summary>
  /// Set by a completed paddle stroke so a running BoatInertia restarts its one-second timer.
  /// </summary>
  bool resetInertiaCoroutine;
  bool boatInertiaRunning;

  /// <summary>
  /// Keeps the boat-mode lock-out warning from being restarted while secureSinglePlay runs.
  /// </summary>
  bool alreadyPlaying;

  public static Runner current;

  /// <summary>
  /// Registers with the start checkpoint and lays out waypoint positions once at load.
  /// </summary>
  void Start ()
  {
		game = GameController.current;
    current = this;
    h = Hero.current;
		if (startCheckpoint != null)
		{
      startCheckpoint.RegisterGameObject(gameObject);
		}
    ResetTimes ();
    if (sourceLouise != null) {
      louiseHasSource = true;
    }
  }

	/// <summary>
	/// Validation of the start checkpoint is the only thing that begins the run.
	/// </summary>
	void OnCheckPointValidation(CheckPoint c)
	{
		if (c == startCheckpoint)
		{
			StartRunner();
		}
	}

	/// <summary>
	/// Plays shield and pushback feedback while running and keeps protectionActive equal to whether
	/// PROTECT is held.
	/// </summary>
	void Update ()
	{
		if (!running) { return; }
    if (game.input.justDid(InputActionName.PUSHAWAY) != null) {
      Sound s = AudioManager.instance.getRandomSoundByCategory("blake_pushback");
      if (s != null) {
        s.playOneShot(game.audioSourceSelf);
      }
    }
    if (GameController.current.input.hasDone(InputActionName.PROTECT) != null) {
      Sound s = AudioManager.instance.getRandomSoundByCategory("blake_shieldOff");
      if (s != null) {
        s.playOneShot(game.audioSourceSelf);
      }
    }
    if (game.input.justDid(InputActionName.PROTECT) != null) {
      Sound s = AudioManager.instance.getRandomSoundByCategory("blake_shield");
      if (s != null) {
        s.playOneShot(game.audioSourceSelf);
      }
    }
    protectionActive = (game.input.isDoing(InputActionName.PROTECT) != null);
	}

  /// <summary>
  /// Setting only on change keeps the mixer's EnvironmentCutoff from being rewritten every frame.
  /// </summary>
  public bool protectionActive{
    get{
      return _protectionActive;
    }set{
      if(value == _protectionActive){ return;}
      _protectionActive = value;
      if(_protectionActive){
        Hero.current.masterMix.SetFloat("EnvironmentCutoff", LowPassFrequencies.ON);
      }else{
        Hero.current.masterMix.SetFloat("EnvironmentCutoff", LowPassFrequencies.OFF);
      }
    }
  }

  /// <summary>
  /// Encodes lanes as bits 4 (left), 3 (center) and 2 (right), collects matching instruction sounds
  /// and returns one picked at random from them.
  /// </summary>
  Sound GetInstructions(RunnerWaypoint nextRwp){

    uint obstacleMask = 0;
    uint freeLaneMask = 0;
    if(nextRwp.obstacleLeft){ obstacleMask ^= 16u; }
    if(nextRwp.obstacleCenter){ obstacleMask ^= 8u; }
    if(nextRwp.obstacleRight){ obstacleMask ^= 4u; }

    // Inverting the three lane bits gives the free lanes; left and center blocked gives 24 ^ 28 =
    // 4, so only right is free.
    freeLaneMask = obstacleMask ^ 28u;

    // With jumping enabled and the center free, bit 1 is also set; the checks below only read bits
    // 2 to 4.
    if(enableJump && isSet(freeLaneMask, 3)){
      freeLaneMask ^= 2u;
    }

    List<Sound> possibleInstructions = new List<Sound>();

    Sound s = null;
    // Side hints are offered only when the center is blocked, one for each free side.
    if(isSet(obstacleMask, 3))
    {
      if(isSet(freeLaneMask, 4)){
        s = AudioManager.instance.getRandomSoundByCategory(instructionsCategoryLeft);
        if(s != null){ possibleInstructions.Add(s);}
      }
      if(isSet(freeLaneMask, 2)){
        s = AudioManager.instance.getRandomSoundByCategory(instructionsCategoryRight);
        if(s != null){ possibleInstructions.Add(s);}
      }
    }
    //All obstacles
    if(nextRwp.obstacleLeft && nextRwp.obstacleRight && nextRwp.obstacleCenter && enableJump){
      // A fully blocked row can only be jumped, so any side hints are dropped.
      possibleInstructions.Clear();
      s = AudioManager.instance.getRandomSoundByCategory(instructionsCategoryJump);
      if(s != null){ possibleInstructions.Add(s);}
    }
    return AudioManager.instance.getRandomSoundFromList(possibleInstructions);
  }

  /// <summary>
  /// Tests a single bit; isSet(28, 3) is true because 28 is 11100 in binary.
  /// </summary>
  bool isSet(uint b, int pos){
    uint mask = (uint)(1 << pos);
    return ((b & mask) != 0);
  }

	void StartRunner ()
	{
    // Records this object's name as the game-over cause in case the hero dies here.
    GameOver.gameOverCause = name;
    h = Hero.current;
		game.state = GameStates.NULL;
    game.ResetControls ();
    running = true;
    game.EnableJoystick(true);
    game.allowMoveStraight = false;
    game.allowMoveTurn = false;
    // The old parent is restored by Stop.
    previousHparent = h.transform.parent;
    h.transform.parent = container.transform;
    h.transform.position = Vector3.zero;
    h.transform.localPosition = Vector3.zero;
    h.transform.rotation = Quaternion.identity;
    h.transform.localRotation = Quaternion.identity;
    Transform rc = railContainer.transform;
    // Waypoint positions are relative to this runner, so the first one is offset by its world
    // position.
    Vector3 basePos = obstacles [0].position + transform.position;
    container.transform.position = basePos;
    rc.position = basePos;
    baseContainerPosition = basePos;
    StartCoroutine (currentRunnerCoroutine = RunnerCoroutine ());
	}

  void PlaySound(string soundCategory, AudioSource audioSource){
    Sound s = AudioManager.instance.getRandomSoundByCategory(soundCategory);
    if (s != null)
    {
      s.playOneShot(audioSource);
    }
  }

  /// <summary>
  /// Each outer pass moves to the next waypoint and then resolves it; the loop ends when the hero
  /// dies or the last waypoint becomes current.
  /// </summary>
  IEnumerator RunnerCoroutine ()
  {
    StartCoroutine (playRandomSoundsCoroutine = playRandomSounds ());
    game.StopControl (false);
    bool oldInputAttack = game.input.attackMode;
    // Attack mode is needed for the swipe inputs and is restored to its old value on both exits.
    game.input.attackMode = true;
    RunnerWaypoint currentWaypoint = obstacles [0];
    RunnerWaypoint nextWaypoint = obstacles [1];
    RunnerWaypoint lastWaypoint = obstacles [obstacles.Count - 1];
    Vector2 leftPoint = new Vector2 (-1f, 0f);
    Vector2 centerPoint = new Vector2 (0f, 0f);
    Vector2 rightPoint = new Vector2 (1f, 0f);
    bool hitCheck = false;

    Sound runningSound = AudioManager.instance.getRandomSoundByCategory (runningSoundCategory);
    Sound runningLouiseSound = AudioManager.instance.getRandomSoundByCategory (runningLouiseSoundCategory);
    // This local shadows the running field and only means a running sound was found.
    bool running = (runningSound != null);
    if (running) {
      sourceSteps.audioSource.clip = runningSound.audioClip;
      sourceSteps.audioSource.loop = true;
      // In boat mode the step loop is started later, by a completed paddle stroke.
      if (!runnerBoat) {
        sourceSteps.audioSource.Play ();
      }
      if (runningLouiseSound != null && !runnerBoat && louiseHasSource) {
        sourceLouise.audioSource.clip = runningLouiseSound.audioClip;
        sourceLouise.audioSource.loop = true;
        sourceLouise.audioSource.Play ();
      }
    }

    turnVelocity = 0;
    jumpVelocity = 0;

    bool hIsAlive = true;

    bool paddleArm = true;
    float startTurnTime = 0f;
    bool turned = false;
    while (
      hIsAlive
      && nextWaypoint != null
      && currentWaypoint != lastWaypoint) {

      Vector3 nextWaypointPos = nextWaypoint.position + transform.position;
      Vector3 relVec = nextWaypointPos - baseContainerPosition;
      float nextWPDist = relVec.sqrMagnitude;
      bool playedInstructions = false;
      if (!runnerBoat) {
        turned = false;
      }
      float offset = 0;
      if (!runnerBoat) {
        startTurnTime = 0;
      }
      bool jumped = false;
      float jumpHeight = 0;
      float startJumpTime = 0f;

      // A waypoint's own instruction category wins; if it has none or yields no sound,
      // GetInstructions builds one from the obstacle layout.
      bool hasInstructions = (nextWaypoint.instructions != string.Empty);

      Sound s = null;
      if(hasInstructions){
        s = AudioManager.instance.getRandomSoundByCategory(nextWaypoint.instructions);
      }
      if(s == null){
        s = GetInstructions(nextWaypoint);
        if(s != null){
          hasInstructions = true;
        }else{
          hasInstructions = false;
        }
      }
      Sound warningSound = AudioManager.instance.getRandomSoundByCategory(warningSoundCategory);
      // The warning clip's length is also the lead time before arrival at which the warning is
      // judged.
      float warningTime = (warningSound != null) ? warningSound.audioClip.length : 0f;

      // acceptInput opens new moves; active marks a move in progress, and either lets the warning
      // check run.
      bool acceptInput = true;
      bool active = false;
      // Runs once per frame until within 0.1 units (squared distance 0.01); in boat mode the
      // distance turns negative once the waypoint is passed, which also ends the loop.
      while (hIsAlive && nextWPDist >= 0.01f) {
        // hitCheck clears only once the container is far enough from the waypoint, so a waypoint
        // resolved by a short segment is not checked twice.
        if (nextWPDist > speed * speed * 0.5) {
          hitCheck = false;
        }
        // META_1 aborts the run, restores input and audio, and returns to the main menu.
        if (game.input.justDid (InputActionName.META_1) != null) {
          StopCoroutine (playRandomSoundsCoroutine);
          sourceSteps.audioSource.Stop ();
          if (louiseHasSource) {
            sourceLouise.audioSource.Stop ();
          }
          game.input.attackMode = oldInputAttack;
          Stop (hIsAlive);
          game.ReturnToMainMenu ();
          yield break;
        }

        if (!runnerBoat) {
          if (acceptInput) {
            if (game.input.justDid (InputActionName.ATTACK_LEFT) != null) {
              PlaySound(swipeSoundCategory, h.audioSource);
              offset = -1f;
              turned = true;
              acceptInput = false;
              active = true;
              startTurnTime = Time.time;
            }
            if (game.input.justDid (InputActionName.ATTACK_RIGHT) != null) {
              PlaySound(swipeSoundCategory, h.audioSource);
              offset = 1f;
              turned = true;
              acceptInput = false;
              active = true;
              startTurnTime = Time.time;
            }
            // Jumping mutes the step sounds until landing.
            if (game.input.justDid (InputActionName.ATTACK_FRONT) != null && enableJump) {
              if (!jumped) {
                PlaySound(jumpSoundCategory, h.audioSource);
              }
              sourceSteps.mute = true;
              if (louiseHasSource) {
                sourceLouise.mute = true;
              }
              jumpHeight = 0f;
              jumped = true;
              acceptInput = false;
              active = true;
              startJumpTime = Time.time;
            }
          }
        } else {
          if (acceptInput) {
            if (game.input.justDid (InputActionName.ATTACK_FRONT) != null) {
              acceptInput = false;
              active = true;
              startTurnTime = Time.time;
              // ATTACK_FRONT arms the paddle and ATTACK_BEHIND completes the stroke, so strokes
              // must alternate.
              if (paddleArm) {
                paddleArm = false;
                PlaySound(swipeSoundCategory, h.audioSource);
              }
            }
            if (game.input.justDid (InputActionName.ATTACK_BEHIND) != null) {
              acceptInput = false;
              active = true;
              startTurnTime = Time.time;
              if (!paddleArm) {
                resetInertiaCoroutine = true;
                turned = true;
                inertia = true;
                paddleArm = true;
                // A completed stroke gives forward motion and restarts the inertia timer.
                PlaySound(jumpSoundCategory, h.slot3.audioSource1);
                if (running && !sourceSteps.audioSource.isPlaying) {
                  sourceSteps.audioSource.Play ();
                }
              }

            }
          } else {
            // Stroking during the lock-out plays the warning and landing sounds and resets the
            // stroke.
            if (game.input.justDid (InputActionName.ATTACK_FRONT) != null
                || game.input.justDid (InputActionName.ATTACK_BEHIND) != null) {
              if (!alreadyPlaying) {
                Sound sound = AudioManager.instance.getRandomSoundByCategory (warningSoundCategory);
                Sound landSound = AudioManager.instance.getRandomSoundByCategory (landSoundCategory);
                if (sound != null) {

                  sound.playOneShot(sourceInstructions.audioSource);
                  if (landSound != null) {
                    landSound.playOneShot(sourceSteps.audioSource);
                  }
                  // Blocks repeats for twice the warning clip's length.
                  StartCoroutine (secureSinglePlay (sound.audioClip.length * 2));
                }
              }
              startTurnTime = Time.time;
              paddleArm = true;
              turned = false;
              if (!boatInertiaRunning) {
                StartCoroutine (BoatInertia ());
              }
            }
          }
        }
        if (!runnerBoat) {
          // After stickTime the lane change ends and the hero eases back to center.
          if (turned && (Time.time - startTurnTime) > stickTime) {
            turned = false;
            acceptInput = true;
            active = false;
          } else if (turned && (Time.time - startTurnTime) <= stickTime) {
            // SmoothDamp eases toward the target lane over about half of turnTime.
            containerOffset.x = Mathf.SmoothDamp (containerOffset.x, offset, ref turnVelocity, turnTime / 2f);
          } else {
            containerOffset.x = Mathf.SmoothDamp (containerOffset.x, 0, ref turnVelocity, turnTime / 2f);
          }
        } else {
          // When a stroke's hold ends, inertia keeps the boat moving for a further second.
          if (turned && (Time.time - startTurnTime) > stickTime) {
            turned = false;
            acceptInput = true;
            active = false;
            if (!boatInertiaRunning) {
              StartCoroutine (BoatInertia ());
            }
          } else if (!turned && (Time.time - startTurnTime) > stickTime) {
            acceptInput = true;
            active = false;
          }
        }
        // After stickTime the jump lands, with the step sound back at once and Louise's landing
        // delayed.
        if (jumped && (Time.time - startJumpTime) > stickTime) {
          sourceSteps.mute = false;
          if (louiseHasSource) {
            StartCoroutine (DelayLouiseJump (0.4f));
          }
          jumped = false;
          acceptInput = true;
          active = false;
          PlaySound(landSoundCategory, h.audioSource);
        } else if (jumped && (Time.time - startJumpTime) <= stickTime) {
          containerOffset.y = Mathf.SmoothDamp (containerOffset.y, jumpHeight, ref jumpVelocity, jumpTime / 2f);
        } else {
          containerOffset.y = Mathf.SmoothDamp (containerOffset.y, 0, ref jumpVelocity, jumpTime / 2f);
        }

        // Time at the current speed to reach the next waypoint.
        float timeToNext = relVec.magnitude / speed;
        // Instructions start early enough to finish before the warning and post delay; after
        // ResetTimes Rdelay equals delay, so with a 2 s clip, 1 s post delay and 0.5 s warning
        // they start 3.5 s out, 7 units at speed 2.
        if (!playedInstructions && hasInstructions
          && (timeToNext - (nextWaypoint.Rdelay - nextWaypoint.delay + s.audioClip.length + instructionsPostDelay + warningTime)) < 0
          && sourceInstructions != null) {
          // Lane hints are panned toward their side until the waypoint is reached.
          if (s.description.category == instructionsCategoryLeft) {
            sourceInstructions.audioSource.panStereo = -0.5f;
            StartCoroutine (ResetInstructionsPan (timeToNext));
          } else if (s.description.category == instructionsCategoryRight) {
            sourceInstructions.audioSource.panStereo = 0.5f;
            StartCoroutine (ResetInstructionsPan (timeToNext));
          }

          sourceInstructions.audioSource.PlayOneShot (s.audioClip);
          playedInstructions = true;
        }

        // A following obstacle less than 2 s later suppresses the warning.
        bool nextTooClose = (GetNextObstacle (nextWaypoint) != null) ? (GetNextObstacle (nextWaypoint).delay < 2f) : false;

        if (acceptInput || active) {
          if (warningTime > 0f && !nextTooClose) {
            float remainingTimeToObstacle = (timeToNext - warningTime);
            if (remainingTimeToObstacle < 0 && sourceInstructions != null) {
              if (!(jumped && nextWaypoint.canJump)) {
                // Lanes are read from containerOffset.x with a 0.2 band around center; the warning
                // plays only if the hero is still in a blocked lane and not in a jump the waypoint
                // allows.
                if ((nextWaypoint.obstacleLeft && containerOffset.x < -0.2f) || (nextWaypoint.obstacleRight && containerOffset.x > 0.2f) || (nextWaypoint.obstacleCenter && containerOffset.x > -0.2f && containerOffset.x < 0.2f)) {
                  sourceInstructions.audioSource.PlayOneShot (warningSound.audioClip);
                  // Closing input also stops the warning from repeating each frame.
                  acceptInput = false;
                  active = false;
                }
              }
            }
          }
        }

        if (!runnerBoat) {
          // Lane mode always advances toward the waypoint; boat mode moves straight forward only
          // under a stroke or inertia.
          baseContainerPosition = Vector3.MoveTowards (baseContainerPosition, nextWaypointPos, speed * Time.deltaTime);
        } else {
          if (turned || inertia) {
            baseContainerPosition = Vector3.MoveTowards (baseContainerPosition, baseContainerPosition + Vector3.forward, speed * Time.deltaTime);
          }
        }
        railContainer.transform.position = baseContainerPosition;
        // With obstacleSize.x of 4, a lane offset of -1 puts the hero 4 units left of the rail.
        container.transform.position = baseContainerPosition + Vector3.left * containerOffset.x * obstacleSize.x * -1 + Vector3.up * containerOffset.y;
        yield return null;
        relVec = nextWaypointPos - baseContainerPosition;

        if (!runnerBoat) {
          nextWPDist = relVec.sqrMagnitude;
        } else {
          int sign = 1;
          if (relVec.z < 0) {
            sign = -1;
          }
          // Signing the distance by z lets a boat that overshoots still end the segment.
          nextWPDist = relVec.sqrMagnitude * sign;
        }
      }

      if (nextWaypoint.triggerCheckpoint != null) {
        nextWaypoint.triggerCheckpoint.OnCheckPointDone ();
      }

      // Advances the pair of waypoints, so the hit test below reads the new nextWaypoint.
      RunnerWaypoint tmp = nextWaypoint;
      nextWaypoint = GetNextObstacle (currentWaypoint);
      currentWaypoint = tmp;
      yield return null;
      // A waypoint already resolved in this approach is skipped, including its landing and fade
      // handling.
      if (hitCheck) {
        continue;
      }
      if (currentWaypoint != null
          && currentWaypoint != lastWaypoint)
      {

        // The hero counts as hit when within 0.5 of a blocked lane's point at -1, 0 or 1.
        Vector2 p = new Vector2 (containerOffset.x, containerOffset.y);

        bool hitObstacle = false;
        float dist = 0f;
        if (nextWaypoint.obstacleLeft) {
          dist = Vector2.Distance (leftPoint, p);
          if (dist < 0.5f) {
            hitObstacle = true;
          }
        }
        if (!hitObstacle && nextWaypoint.obstacleCenter) {
          dist = Vector2.Distance (centerPoint, p);
          if (dist < 0.5f) {
            hitObstacle = true;
          }
        }
        if (!hitObstacle && nextWaypoint.obstacleRight) {
          dist = Vector2.Distance (rightPoint, p);
          if (dist < 0.5f) {
            hitObstacle = true;
          }
        }
        if (jumped && nextWaypoint.canJump) {
          hitObstacle = false;
        }
        if (hitObstacle) {
          if (nextWaypoint.triggerCheckpointHit != null) {
            nextWaypoint.triggerCheckpointHit.OnCheckPointDone ();
          }
          EnemyStats wpStats = new EnemyStats ();
          wpStats.attack = nextWaypoint.damage;
          wpStats.bIsUnblockable = nextWaypoint.isUnblockable;
          // ReceiveHit's result is read as the hero having died, which ends the outer loop.
          hIsAlive = !h.ReceiveHit (wpStats, enableProtection, true);

          if (!hIsAlive) {
            sourceInstructions.audioSource.mute = true;
          }

        } else {
          // A dodge plays the obstacle sound at the rail position and fires the dodge checkpoint.
          StartCoroutine (playSoundAtPosition (AudioManager.instance.getRandomSoundByCategory (obstacleSoundCategory), baseContainerPosition, Vector3.zero, sourceObstacleSound));
          if (nextWaypoint.triggerCheckpointDodge != null) {
            nextWaypoint.triggerCheckpointDodge.OnCheckPointDone ();
          }
        }
        hitCheck = true;
      }
      // A jump still in progress at the waypoint lands here.
      if (jumped) {
        sourceSteps.mute = false;
        if (louiseHasSource) {
          StartCoroutine (DelayLouiseJump (0.4f));
        }
        jumped = false;
        PlaySound(landSoundCategory, h.audioSource);
      }
      // Starting the fade at lastWaypoint.delay minus fadeoutDuration, with delay 5 and duration
      // 2, begins muting 3 s later.
      if (GetNextObstacle(nextWaypoint) == lastWaypoint && fadeoutDuration > 0f) {
        float fadeDelay = lastWaypoint.delay - fadeoutDuration;
        StartCoroutine (FadeRunner(fadeDelay, fadeoutDuration));
      }
    }
    // Normal end of the run; Stop restores exploration only if the hero survived.
    StopCoroutine (playRandomSoundsCoroutine);
    sourceSteps.audioSource.Stop ();
    if (louiseHasSource) {
      sourceLouise.audioSource.Stop ();
    }
    game.input.attackMode = oldInputAttack;
    Stop (hIsAlive);
  }

	/// <summary>
	/// Plays an ambient sound around the container at random intervals; with min 1, max 2 and a
	/// random value of 0.25 the next one is 1.25 s later.
	/// </summary>
	IEnumerator playRandomSounds ()
	{
    lastRandPlay = Time.time;
    currentRandInterval = (maxRandInterval - minRandInterval) * UnityEngine.Random.value + minRandInterval;

    while (true) {
      if (Time.time > lastRandPlay + currentRandInterval) {
        // Random direction on the horizontal plane, at a radius between minEnvSoundRadius and
        // maxEnvSoundRadius.
        StartCoroutine (playSoundAtPosition (AudioManager.instance.getRandomSoundByCategory(randomEnvSounds), container.transform.position, Quaternion.AngleAxis (UnityEngine.Random.value * 360, Vector3.up) * Vector3.right * ((maxEnvSoundRadius - minEnvSoundRadius) * UnityEngine.Random.value + minEnvSoundRadius), sourceEnvSound));
        lastRandPlay = Time.time;
        currentRandInterval = (maxRandInterval - minRandInterval) * UnityEngine.Random.value + minRandInterval;
      }
      yield return null;
    }
	}

	/// <summary>
	/// Does nothing if the source is still playing or the sound is null; otherwise moves the
	/// source, plays the clip and stops it after the clip's length.
	/// </summary>
	IEnumerator playSoundAtPosition (Sound s, Vector3 position, Vector3 rotatedOffset, AudioGameObject audioGameObject) {
    if (!audioGameObject.audioSource.isPlaying && s != null) {

      float soundDuration = s.audioClip.length;
      float startTime = Time.time;
      audioGameObject.transform.position = position + rotatedOffset;
      audioGameObject.audioSource.clip = s.audioClip;
      audioGameObject.audioSource.Play();
      while(Time.time - startTime < soundDuration ){
        yield return null;
      }
      audioGameObject.audioSource.Stop();
    }
	}

  /// <summary>
  /// Re-centres the instruction pan after the given seconds.
  /// </summary>
  IEnumerator ResetInstructionsPan(float duration){
    float startTime = Time.time;
    while(Time.time - startTime < duration){
      yield return null;
    }
    sourceInstructions.audioSource.panStereo = 0;
  }

  /// <summary>
  /// Keeps inertia on until a full second passes with no reset, then stops the step loop;
  /// boatInertiaRunning keeps a single instance running.
  /// </summary>
  IEnumerator BoatInertia ()
  {
    boatInertiaRunning = true;
    resetInertiaCoroutine = false;
    float duration = 1f;
    float startTime = Time.time;
    while (Time.time - startTime <= duration) {
      if (!resetInertiaCoroutine) {
        yield return null;
      } else {
        startTime = Time.time;
        resetInertiaCoroutine = false;
      }
    }
    inertia = false;
    if (running && sourceSteps.audioSource.isPlaying) {
      sourceSteps.audioSource.Stop ();
    }
    boatInertiaRunning = false;
  }

  /// <summary>
  /// Unmutes Louise to match the steps after the delay and plays her landing sound.
  /// </summary>
  IEnumerator DelayLouiseJump (float delay = 0.4f)
  {
    float startTime = Time.time;
    while (Time.time - startTime < delay) {
      yield return null;
    }
    sourceLouise.mute = sourceSteps.mute;
    PlaySound(landLouiseSoundCategory, sourceLouise.audioSource);
  }

  /// <summary>
  /// Holds alreadyPlaying true for the given seconds.
  /// </summary>
  IEnumerator secureSinglePlay (float duration)
  {
    alreadyPlaying = true;
    float startTime = Time.time;
    while (Time.time - startTime < duration) {
      yield return null;

    }
    alreadyPlaying = false;
  }

  /// <summary>
  /// Waits the delay, then asks the hero to mute the environment over the given duration.
  /// </summary>
  IEnumerator FadeRunner(float delay, float duration) {
    float startTime = Time.time;
    while (Time.time - startTime < delay) {
      yield return null;
    }
    Hero.current.MuteEnvironmental(true, duration);
  }

	/// <summary>
	/// Returns the entry right after the first reference match, or null when none matches or the
	/// match is last.
	/// </summary>
	public RunnerWaypoint GetNextObstacle (RunnerWaypoint currentObstacle)
	{
		bool foundCurrent = false;
		RunnerWaypoint result = null;
		foreach (RunnerWaypoint o in obstacles)
		{
			if (foundCurrent)
			{
				result = o;
				break;
			}
			if (o == currentObstacle && !foundCurrent)
			{
				foundCurrent = true;
			}
		}
		return result;
	}

  /// <summary>
  /// Sets each Rdelay from delay, pins the first waypoint at the origin with zero delay, and places
  /// each later one speed times its Rdelay further forward; delays 0, 2, 3 at speed 1.5 give z 0, 3
  /// and 7.5 and duration 5.
  /// </summary>
  public void ResetTimes ()
  {
    RunnerWaypoint lastWaypoint = null;
    duration = 0;
    foreach (RunnerWaypoint o in obstacles) {
      o.Rdelay = o.delay;
      if (lastWaypoint != null) {
        if (o.instructions != null) {
          o.Rdelay = o.delay;
        }
        duration += o.Rdelay;
      }
      else
      {
        o.delay = 0;
        o.position = Vector3.zero;
      }
      lastWaypoint = o;

    }

    lastWaypoint = null;
    float d = 0;
    foreach (RunnerWaypoint o in obstacles) {
      if (lastWaypoint != null) {
        float dist = o.Rdelay * speed;
        Vector3 v = Vector3.forward * dist;
        o.position = lastWaypoint.position + v;
      }
      d += o.Rdelay;
      lastWaypoint = o;
    }
  }

  /// <summary>
  /// Safe to call when not running; with stillAlive false the hero's parent is restored but control
  /// stays locked.
  /// </summary>
  public void Stop (bool stillAlive = true)
	{
    if (currentRunnerCoroutine != null) {
      StopCoroutine (currentRunnerCoroutine);
    }
		running = false;
		h.transform.parent = previousHparent;
    if (stillAlive) {
      game.allowMoveStraight = true;
      game.allowMoveTurn = true;
      game.state = GameStates.Explore;
    }
  }

  /// <summary>
  /// Clears the static instance and stops any run with control restored.
  /// </summary>
  void onDestroy ()
  {
    current = null;
    Stop (true);
  }
}
