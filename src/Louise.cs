/*
 * Drives a companion character along a waypoint path and has her call out audio directions to the
 * hero. Start places her on the first waypoint. Each arrival reads that waypoint's data (state,
 * stealth, follow flag, speed, step interval) and continues by waiting for an obstacle, waiting
 * for the hero, or walking to the next waypoint, which arrives again and repeats the cycle. Update
 * recomputes the hero's relative position and facing every frame, and the direction-speaking
 * coroutine reads those values. The currentState setter owns the running state coroutine and
 * restarts it on every assignment.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class Louise : AudioGameObject {

    /// <summary>
    /// Static handle to the most recently awakened instance; each Awake overwrites it.
    /// </summary>
    public static Louise current;

    new void Awake(){
        current = this;
        // Needs a child named "Mouth" carrying an AudioGameObject; speech and the let's-go cue
        // play on its audio source.
        mouth = transform.FindChild("Mouth").GetComponent<AudioGameObject>();
    }

    #region states

    /// <summary>
    /// Radius in world units within which a waiting Louise counts the hero as arrived; 3 means a
    /// squared distance of 9.
    /// </summary>
    public float heroEventDistance = 3f;

    public enum States {
        Idle,
        Directions
    };

    public enum FollowInstructions {
        DEFAULT,
        START_FOLLOWING,
        STOP_FOLLOWING
    };
    #endregion

    #region waypoints

    [HideInInspector]
    public Waypoints waypoints;

    /// <summary>
    /// Also the source of the position passed to SetAtWaypoint at Start.
    /// </summary>
    protected Waypoints.WPData targetWaypointData = Waypoints.WPData.NULL;
    #endregion

    #region movement

    /// <summary>
    /// World units per second before the waypoint speed multiplier is applied.
    /// </summary>
    public float runningSpeed = 0.4f;

    protected Hero hero;

    protected CoroutineSequencer soundSequencer;

    protected float phasePos;
    protected float targetPhasePos;

    protected Vector3 lastPosition = Vector3.zero;
    protected float stepDistance = 0.62f;
    #endregion

    protected float lastSqrHeroDistance;

    protected bool walking;

    protected float inactiveStartTime;


    protected bool talking;

    [HideInInspector]
    public AudioGameObject mouth;

    [HideInInspector]
    public FloorScript currentFloor;

    #region steps sounds

    public AudioSource stepsAudioSource;

    public List<StepSoundCategory> stepsSoundCategories;
    #endregion

    public bool stealthTalk;

    /// <summary>
    /// Scales step sound gain in stealth mode; each arrival overwrites it from the waypoint data.
    /// </summary>
    private float stealthGainRatio = 0.2f;

    private Waypoints.WPData wpd = new Waypoints.WPData();

    #region direction types

    /// <summary>
    /// Dot of the hero's forward with the hero-to-Louise direction: near 1 when the hero faces her,
    /// near -1 when she is behind him.
    /// </summary>
    protected float lookingAt;

    protected float forwardDot;
    protected float rightDot;
    protected float heroForwardDot;
    protected float heroRightDot;

    [HideInInspector]
    public Quadrant relativeHeroQuadrant = Quadrant.NULL;

    [HideInInspector]
    public Direction relativeHeroXDirection = Direction.NULL;

    [HideInInspector]
    public Direction relativeHeroYDirection = Direction.NULL;

    protected bool inFront;
    protected bool isRight;

    protected bool didFirstDirection;
    protected bool sayingDirections;

    [HideInInspector]
    public Waypoints.WPData currentWPdata;

    [HideInInspector]
    public WayPoint currentWaypoint;
    #endregion

    protected override void Start(){

        // If no path is registered, this returns before base.Start, so nothing else below is set
        // up.
        waypoints = Waypoints.currentLouiseWaypoint;
        if(waypoints == null) {
            Debug.LogError("[Louise] has no waypoints.");
            return;
        }

        waypoints.isLouiseWaypoints = true;
        waypoints.Init();
        waypoints.trackHero = true;

        soundSequencer = gameObject.AddComponent<CoroutineSequencer>();

        base.Start();
        // Requires at least one entry in stepsSoundCategories; only the first is used.
        stepSoundCatgeory = stepsSoundCategories[0];

        // Seeding the step positions here keeps the first DoStepSounds call from measuring a jump
        // from the origin.
        stepLastPos = lastStepPosition = lastPosition = transform.position;

        hero = Hero.current;
        // set at waypoint
        SetAtWaypoint(waypoints.GetPositionAtTime(0));
    }

    IEnumerator DelayCall(float duration, System.Action onComplete) {
        float startTime = Time.time;
        while(duration >= Time.time - startTime) {
            yield return null;
        }
        if(onComplete != null) onComplete();
    }

    /// <summary>
    /// Teleports Louise to the start waypoint of the given segment, faces her along it, and then
    /// runs the normal arrival logic so the waypoint's state and continuation apply immediately.
    /// </summary>
    public void SetAtWaypoint(Waypoints.WPData wpdata) {
        
        if(waypoints == null) return;

        currentWPdata = wpdata;
        currentWaypoint = wpdata.line.w0;

        transform.position = currentWaypoint.transform.position;
        if(currentWPdata != null) {
            transform.LookAt(currentWPdata.line.p1);
        }
        OnArrivedAtWaypoint();
    }

    // defined for dialogues
    public int stateLock {
        get{
            return _stateLock;
        }
        set {
            _stateLock = value;
            if(_stateLock > 0){
                stateChangeLocked = true;
            }
            else{
                stateChangeLocked = false;
                // Runs after the flag is cleared, because the currentState setter ignores
                // assignments while the flag is set.
                resetState();
            }
        }
    }
    protected bool stateChangeLocked;
    protected int _stateLock;

    public void resetState(){
        if(currentWaypoint) {
            currentState = currentWaypoint.wpi.data.louiseState;
        } else {
            currentState = States.Idle;
        }
    }

    /// <summary>
    /// Applies the current waypoint's data and then starts exactly one of three continuations, each
    /// of which ends in MoveToNextWaypoint and so back here.
    /// </summary>
    public void OnArrivedAtWaypoint() {

        if (waypoints == null) return;

        // Assigning the state also restarts the state coroutine through the property setter.
        currentState = currentWaypoint.wpi.data.louiseState;
        stealthTalk = currentWaypoint.wpi.data.stealthMode;
        stealthGainRatio = currentWaypoint.wpi.data.stealthGainRatio;

        Debug.Log("[Louise] Arrived at waypoint.");
        // check follow instruction
        switch(currentWaypoint.wpi.data.followInstructions) {
            case FollowInstructions.START_FOLLOWING :
                isFollowing = true;
                break;
            case FollowInstructions.STOP_FOLLOWING :
                isFollowing = false;
                break;
        }

        if(currentWaypoint.wpi.data.type == WayPointType.OBSTACLE) {
            StartCoroutine(WaitForObstacleUnlock());
        }else if(currentWaypoint.wpi.data.waitForBlake) {
            StartCoroutine(waitForBlakeCoroutine = WaitForBlake());
        }else {
            StartCoroutine(MoveToNextWaypoint());
        }
    }

    /// <summary>
    /// Polls every frame until the current waypoint's type is no longer OBSTACLE, then continues
    /// exactly as OnArrivedAtWaypoint would for a non-obstacle waypoint.
    /// </summary>
    IEnumerator WaitForObstacleUnlock() {
        Debug.Log("[Louise] Waiting for obstacle to unlock.");
        while(currentWaypoint.wpi.data.type == WayPointType.OBSTACLE) {
            yield return null;
        }
        Debug.Log("[Louise] obstacles was unlocked.");
        if(currentWaypoint.wpi.data.waitForBlake) {
            StartCoroutine(waitForBlakeCoroutine = WaitForBlake());
        } else {
            StartCoroutine(MoveToNextWaypoint());
        }
    }

    /// <summary>
    /// Distance thresholds in world units, compared against the hero distance: dt3 chooses far
    /// phrasing, and dt1 and dt2 choose which distance call is spoken.
    /// </summary>
    public float dt1 = 5f, dt2 = 9f, dt3 = 20f;

    public IEnumerator waitForBlakeCoroutine;

    /// <summary>
    /// Waits until the hero is within heroEventDistance, or, when following, until the waypoints
    /// report the hero past this waypoint. Before moving on, it waits for current speech to finish
    /// and then plays a let's-go line, except at the last waypoint.
    /// </summary>
    IEnumerator WaitForBlake() {
        Debug.Log("[Louise] waiting for Blake.");

        // sqrHeroDist starts at 9999, so this loop cannot end before Update has measured a real
        // distance.
        while(sqrHeroDist > heroEventDistance * heroEventDistance) {
            if(isFollowing && waypoints.HeroIsFurtherThan(currentWaypoint)) break;
            yield return null;
        }

        // play letsgo sound
        if (currentWaypoint != null && !waypoints.IsLastWaypoint(currentWaypoint)) {
            while (mouth.audioSource.isPlaying || talking) {
                yield return null;
            }

            var suffix = string.Empty;
            if (stealthTalk) {
                // Stealth mode selects the category variant with the _SM suffix.
                suffix = "_SM";
            }
            var s =
                AudioManager.instance.getRandomSoundByCategory ("louise_letsgo" +
                    suffix);
            if (s != null) {
                mouth.audioSource.Stop ();
                s.playOneShot (mouth.audioSource);
            }
        }

        StartCoroutine(MoveToNextWaypoint());
    }

    private enum DirectionType {
        FrontBack,
        LeftRight,
        Distance,
        NONE
    };

    DirectionType[] validDirectionTypes = new DirectionType[] { DirectionType.FrontBack, DirectionType.LeftRight, DirectionType.Distance };
    DirectionType[] preciseDirectionTypes = new DirectionType[] { DirectionType.FrontBack, DirectionType.LeftRight };
    DirectionType[] farDirectionTypes = new DirectionType[] { DirectionType.Distance };

    /// <summary>
    /// Walks toward the next waypoint at a constant speed with step sounds, snaps onto it, and
    /// calls OnArrivedAtWaypoint. If the path returns the same waypoint, she stays where she is and
    /// the chain stops.
    /// </summary>
    IEnumerator MoveToNextWaypoint() {

        // Switching to Idle stops any running directions loop while she walks.
        currentState = States.Idle;

        WayPoint next = waypoints.GetNextWaypoint(currentWaypoint);
        if(next != currentWaypoint) {

            Vector3 relVec = next.transform.position - transform.position;
            // A negative multiplier means no override; for example, runningSpeed 0.4 with
            // multiplier 2 gives 0.8 units per second.
            float speedFactor =
                currentWaypoint == null ? 1f :
                currentWaypoint.wpi.data.speedMultiplier < 0f ? 1f :
                currentWaypoint.wpi.data.speedMultiplier;

            // Ends within 0.1 units (squared 0.01), and the snap below removes the leftover gap.
            while(Vector3.SqrMagnitude(relVec) >= 0.01f) {
                transform.position = Vector3.MoveTowards(
                    transform.position, 
                    next.transform.position, 
                    runningSpeed * Time.deltaTime * speedFactor);
                transform.LookAt(next.transform.position);
                relVec = next.transform.position - transform.position;
                DoStepSounds();
                yield return null;
            }

            currentWaypoint = next;
            transform.position = currentWaypoint.transform.position;
            OnArrivedAtWaypoint();
        }
        else {
            Debug.Log("[Louise] trying to move to next waypoint but next == current.");
        }
    }

    #region state specific functions

    /// <summary>
    /// Setting the value always stops the previous state coroutine and starts a new one, even when
    /// the state is unchanged. Assignments are ignored while stateLock is positive or after the
    /// object has been destroyed (Unity's overloaded null check).
    /// </summary>
    public States currentState {
        get {
            return _currentState;
        }
        set {
            if(stateChangeLocked || (this == null))
                return;
            if(_currentState != States.Directions && value == States.Directions) {
                // Resetting the inactivity clock only on entering Directions makes the first call
                // wait the usual 3 to 5 seconds.
                inactiveStartTime = Time.time;
            }
            _currentState = value;

            if(stateCoroutine != null)
                StopCoroutine(stateCoroutine);

            switch(_currentState) {
            case States.Idle:
                StartCoroutine(stateCoroutine = StateIdle());
                break;
            case States.Directions:
                StartCoroutine(stateCoroutine =
                        StateDirections(false, null));
                break;
            }
        }
    }

    private States _currentState;

    IEnumerator StateIdle() {

        Debug.Log("[Louise] state = IDLE.");
        yield return null;
    }

    DirectionType currentDirectionType;

    /// <summary>
    /// True when the hero faces almost straight toward or away from Louise, or when she lies almost
    /// directly to one side of him; only then are front/back or left/right phrases chosen.
    /// </summary>
    public bool CanGivePreciseDirections() {
        return 
            lookingAt < -0.9f ||
            lookingAt >  0.9f ||
            heroRightDot < -0.8f ||
            heroRightDot > 0.8f;
    }

    protected bool isFollowing = false;

    public IEnumerator stateCoroutine;

    /// <summary>
    /// Speaks a direction cue each time the hero has been left without speech for 3 to 5 seconds.
    /// In one-shot mode, the check at the start of the second pass calls the callback and ends the
    /// loop. If dialogue blocks speech on the first pass, the one-shot ends without speaking.
    /// </summary>
    IEnumerator StateDirections(bool onlyOnce = false, System.Action onlyOnceComplete = null) {

        if(!onlyOnce) { 
            Debug.Log("[Louise] state = DIRECTIONS.");
        } else {
            Debug.Log("[Louise] running directions once.");
        }
        int count = 0;
        while(true) {

            if(count == 1 && onlyOnce) {
                if(onlyOnceComplete != null) onlyOnceComplete();
                break;
            }
            count ++;
            if(DialogueSequence.current != null) {
                if(!DialogueSequence.current.louiseCanTalk) {
                    yield return null;
                    continue;
                }
            }

            //determine string to use
            var dist = relPos.magnitude;
            // Stealth always gives SM; otherwise a distance above dt3 gives FM and any shorter
            // distance gives NM.
            string directionType = "FM";
            if (stealthTalk) {
                directionType = "SM";
            } else {
                if (dist > dt3) {
                    directionType = "FM";
                } else if (dist > dt2) {
                    directionType = "NM";
                } else if (dist > dt1) {
                    directionType = "NM";
                } else directionType = "NM";
            }

            if(talking) {
                inactiveStartTime = Time.time;
            }
            // Example: with Random.value 0.5, speech starts once 4 seconds have passed since the
            // last speech.
            if(!talking && Time.time - inactiveStartTime > 3f + 2f * UnityEngine.Random.value) {

                Coroutine sayCoroutine = null;

                // Retries every frame until Say starts a sound. Say returns null when the sound
                // category is missing or a dialogue blocks speech, and a chosen direction type
                // whose angle test fails also leaves this null.
                while(sayCoroutine == null) {

                    // Being behind the hero overrides the chosen type, and the type is cleared so
                    // a fresh one is picked next time.
                    if(lookingAt < -0.7f) {
                        sayCoroutine = Say("louise_derriere_"+directionType);

                        currentDirectionType = DirectionType.NONE;

                    } else {

                        // A type preset by GiveDirections is used as is; otherwise one is picked.
                        // Beyond dt3, or when the angle is too loose for precise phrases, only the
                        // distance call can be picked.
                        if(currentDirectionType == DirectionType.NONE) {
                            if(dist > dt3) {
                                currentDirectionType = farDirectionTypes[Random.Range(0, farDirectionTypes.Length)];
                            }
                            else if(CanGivePreciseDirections()) {
                                currentDirectionType = preciseDirectionTypes[Random.Range(0, preciseDirectionTypes.Length)];
                            }
                            else {
                                currentDirectionType = farDirectionTypes[Random.Range(0, farDirectionTypes.Length)];
                            }
                        }

                        switch(currentDirectionType){
                        case DirectionType.FrontBack:
                            // The thresholds match CanGivePreciseDirections, so a type picked from
                            // the precise set usually has a phrase to play.
                            if(lookingAt < -0.9f) {
                                sayCoroutine = Say("louise_derriere_" + directionType);
                            }
                            else if(lookingAt > 0.9f) {
                                sayCoroutine = Say("louise_droit_"+directionType);
                            }
                            break;
                        case DirectionType.LeftRight:
                            // The sign of the dot between the hero's right and the Louise-to-hero
                            // direction selects which side phrase is played.
                            if(heroRightDot < -0.8f) {
                                sayCoroutine = Say("louise_droite_"+directionType);
                            }
                            else if(heroRightDot > 0.8f) {
                                sayCoroutine = Say("louise_gauche_"+directionType);
                            }
                            break;
                        case DirectionType.Distance:
                            string dt = string.Empty;
                            // Example with defaults 5, 9 and 20: a distance of 12 outside stealth
                            // gives louise_appel_NM_dt2.
                            if(dist > dt3) {
                                dt = "dt3";
                            }
                            else if(dist > dt2) {
                                dt = "dt2";
                            }
                            else{
                                dt = "dt1";
                            }
                            sayCoroutine = Say("louise_appel_"+directionType+"_"+dt);
                            break;
                        }
                        //set direction type to none
                        currentDirectionType = DirectionType.NONE;
                    }
                    yield return null;
                }
                inactiveStartTime = Time.time;
            }

            Debug.DrawLine(transform.position, transform.position + 4f * Vector3.up - transform.right * 0f, Color.red);

            yield return null;
        }
    }

    /// <summary>
    /// Requests an immediate direction cue. It is ignored while there is no waypoint, while a
    /// dialogue forbids speech, while walking, or when the waypoint disallows it. Presetting
    /// currentDirectionType makes StateDirections use that type.
    /// </summary>
    public void GiveDirections() {

        if(currentWaypoint == null) {
            return;
        }
        if(DialogueSequence.running) {
            if(!DialogueSequence.current.louiseCanTalk) {
                Debug.Log("[Louise] not allowed to give directions. (dialogue)");
                return;
            }
        }
        if(walking)
            return;

        if(!currentWaypoint.wpi.data.canCallLouise) {
            Debug.Log("[Louise] not allowed to give directions. (waypoint)");
            return;
        }

        if(CanGivePreciseDirections()){
            currentDirectionType = preciseDirectionTypes[Random.Range(0, preciseDirectionTypes.Length)];
        } else {
            currentDirectionType = farDirectionTypes[Random.Range(0, farDirectionTypes.Length)];
        }

        // State override mode

        if(currentState == States.Idle && !stateChangeLocked) {
            StopSpeaking();
            // Backdating the inactivity clock by 10 seconds exceeds the 3 to 5 second threshold,
            // so the next directions pass speaks at once.
            inactiveStartTime = Time.time - 10f;
            // When Idle, a one-shot directions run is started and stops itself through the
            // callback; otherwise an already running Directions loop picks up the backdated clock.
            StartCoroutine(forcedGiveDirection = StateDirections(true, () => {
                if(forcedGiveDirection != null) StopCoroutine(forcedGiveDirection);
            }));
        } else {
            StopSpeaking();
            inactiveStartTime = Time.time - 10f;
        }
    }

    protected IEnumerator forcedGiveDirection = null;

    #endregion

    #region base update

    protected Vector3 relPos = Vector3.zero;
    protected Vector3 relPosNorm = Vector3.zero;

    protected Vector3  LouiseLocalForwardNormalized = Vector3.zero;
    protected Vector3  LouiseLocalRightNormalized = Vector3.zero;
    protected Vector3      heroLocalForwardNormalized = Vector3.zero;
    protected Vector3      heroLocalRightNormalized = Vector3.zero;

    protected float sqrHeroDist = 9999f;
    protected bool arrivedAtTargetPos = true;

    /// <summary>
    /// Recomputes all hero-relative values every frame so the coroutines read current data; nothing
    /// is updated until hero is set in Start.
    /// </summary>
    protected override void Update(){
        base.Update();

        if(hero == null) {
            return;
        }

        // Points from Louise to the hero; its length is the distance compared with dt1, dt2 and
        // dt3.
        relPos = hero.transform.position - transform.position;
        relPosNorm = relPos.normalized;

        LouiseLocalForwardNormalized = (transform.rotation * Vector3.forward).normalized;
        LouiseLocalRightNormalized = (transform.rotation * Vector3.right).normalized;
        heroLocalForwardNormalized = (hero.transform.rotation * Vector3.forward).normalized;
        heroLocalRightNormalized = (hero.transform.rotation * Vector3.right).normalized;

        lookingAt = Vector3.Dot((transform.position - hero.transform.position).normalized, heroLocalForwardNormalized);

        sqrHeroDist = relPos.sqrMagnitude;

        forwardDot = Vector3.Dot(LouiseLocalForwardNormalized, relPosNorm);
        rightDot = Vector3.Dot(LouiseLocalRightNormalized, relPosNorm);

        heroForwardDot = Vector3.Dot( heroLocalForwardNormalized, relPosNorm);
        heroRightDot = Vector3.Dot( heroLocalRightNormalized, relPosNorm);

        inFront = forwardDot >= 0;
        isRight = rightDot >= 0;

        // Quadrants relative to Louise's facing: Q1 front-left, Q2 front-right, Q3 back-right, Q4
        // back-left.
        if(inFront && !isRight) {
            relativeHeroQuadrant = Quadrant.Q1;
        } else if(inFront && isRight) {
            relativeHeroQuadrant = Quadrant.Q2;
        } else if(!inFront && isRight) {
            relativeHeroQuadrant = Quadrant.Q3;
        } else if(!inFront && !isRight) {
            relativeHeroQuadrant = Quadrant.Q4;
        } else {
            relativeHeroQuadrant = Quadrant.NULL;
        }

        // Q1 and Q2 are in front of her, Q3 and Q4 behind; the left/right split follows below.
        if(relativeHeroQuadrant == Quadrant.Q1 || relativeHeroQuadrant == Quadrant.Q2) {
            relativeHeroYDirection = Direction.FRONT;
        } else if(relativeHeroQuadrant == Quadrant.Q3 || relativeHeroQuadrant == Quadrant.Q4) {
            relativeHeroYDirection = Direction.BACK;
        } else {
            relativeHeroYDirection = Direction.NULL;
        }

        if(relativeHeroQuadrant == Quadrant.Q1 || relativeHeroQuadrant == Quadrant.Q4) {
            relativeHeroXDirection = Direction.LEFT;
        } else if(relativeHeroQuadrant == Quadrant.Q2 || relativeHeroQuadrant == Quadrant.Q3) {
            relativeHeroXDirection = Direction.RIGHT;
        } else {
            relativeHeroXDirection = Direction.NULL;
        }
    }
    #endregion

    void OnTriggerEnter(Collider other) {
        FloorScript fs = other.GetComponent<FloorScript>();
        if(fs != null) {
            currentFloor = fs;
        }

        EventArea ea = other.GetComponent<EventArea>();
        if(ea != null) {
        }
    }

    void OnTriggerStay(Collider other) {

        FloorScript fs = other.GetComponent<FloorScript>();
        if(fs != null) {
            // Reassigned on every stay call, so after exiting one floor while still overlapping
            // another, the next stay call restores currentFloor.
            currentFloor = fs;
        }

        EventArea ea = other.GetComponent<EventArea>();
        if(ea != null) {
        }
    }

    void OnTriggerExit(Collider other) {

        FloorScript fs = other.GetComponent<FloorScript>();
        if(fs != null) {
            // Any floor exit clears the floor, even if another floor still overlaps; step sounds
            // then use the scene default floor type.
            currentFloor = null;
        }

        EventArea ea = other.GetComponent<EventArea>();
        if(ea != null) {
        }

    }

    #region step sounds

    protected Vector3 stepCurrpos;

    protected float lastStepTime = 0;

    protected StepSoundCategory stepSoundCatgeory;
    protected Vector3 stepLastPos = Vector3.zero;

    /// <summary>
    /// Called each movement frame. It plays a step sound only while Louise is moving and the step
    /// interval has elapsed since the last step. The interval is the waypoint's stepsInterval when
    /// positive, otherwise the category's timeInterval.
    /// </summary>
    protected void DoStepSounds() {
        stepCurrpos = transform.position;
        // Speed since the previous call; lastPosition is updated at the end of every call, whether
        // or not a step plays.
        float v = Vector3.Distance(lastPosition, stepCurrpos) / Time.deltaTime;
        if(v > Mathf.Epsilon) {
            // t is the time elapsed since the last step.
            float t = Time.time - lastStepTime;
            stepLastPos = stepCurrpos;
            if(t >
              ((currentWaypoint == null) ? stepSoundCatgeory.timeInterval :
              currentWaypoint.wpi.data.stepsInterval > 0f ? currentWaypoint.wpi.data.stepsInterval :
               stepSoundCatgeory.timeInterval)) {

                List<Sound> sl;
                var curfloor = currentFloor;
                if (curfloor != null) {
                    sl = AudioManager.instance.getSoundListCategoryType (stepSoundCatgeory.category,
                        curfloor.floorType.ToString());
                } else {
                    // Without a floor trigger, the scene's default floor type names the sound
                    // list.
                    sl = AudioManager.instance.getSoundListCategoryType (stepSoundCatgeory.category,
                        SceneConfig.current.defaultFloorType.ToString());
                }

                var gain = stepSoundCatgeory.gain;
                if (stealthTalk) {
                    // Example: a category gain of 1 with ratio 0.2 plays steps at 0.2.
                    gain *= stealthGainRatio;
                }

                if(sl != null) {
                    
                    var s = AudioManager.instance.getRandomSoundFromList(sl);
                    if (s != null) {
                        s.playOneShot (_audioSource, gain);
                    }
                } else {
                    // Falls back to the SOIL list when no list exists for the floor type.
                    sl = AudioManager.instance.getSoundListCategoryType(stepSoundCatgeory.category, "SOIL");
                    var s = AudioManager.instance.getRandomSoundFromList(sl);
                    if(s != null) {
                        s.playOneShot(_audioSource, gain);
                    }
                }

                lastStepTime = Time.time;
                lastStepPosition= stepCurrpos;
            }
        }
        lastPosition = stepCurrpos;
    }
    #endregion

    protected Vector3 lastStepPosition = Vector3.zero;

    #region speech

    protected IEnumerator speaking;
    /// <summary>
    /// Stops any running speech and clears talking. The mouth audio is left playing while a
    /// dialogue sequence is running.
    /// </summary>
    public void StopSpeaking() {
        if(speaking != null) {
            StopCoroutine(speaking);
            speaking = null;
        }
        if (!DialogueSequence.running) {
            mouth.audioSource.Stop();
        }
        talking =false;
    }


    /// <summary>
    /// Plays a random sound from the category on the mouth and returns the coroutine that waits for
    /// it to end. It returns null when a dialogue forbids speech or the category has no sound, and
    /// callers in StateDirections retry on null.
    /// </summary>
    public Coroutine Say(string soundCategory, System.Action onComplete = null, bool stopPreviousSound = true, float v = 1f) {

        if(DialogueSequence.running) {
            if(!DialogueSequence.current.louiseCanTalk){
                return null;
            }
        } 
        var s = AudioManager.instance.getRandomSoundByCategory(soundCategory);
        if(s != null){

            // Called before talking is set so the previous speech's state does not outlive the new
            // sound.
            StopSpeaking ();
            talking = true;
            isPlayingSound = true;
            s.playOneShot(mouth.audioSource);
            return StartCoroutine(speaking = WaitForSoundEnd(s, () => {
                    if(onComplete != null)
                        onComplete();
                    // Clears talking only when the wait completes; StopSpeaking clears it if the
                    // wait is cut short.
                    talking = false;
                }));
        }
        else {
            Debug.Log("Louise.Say couldn't find " + soundCategory + " sound category.");
        }
        return null;
    }
    #endregion
}
