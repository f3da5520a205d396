/*
 * Turns Unity buttons, axes and EasyTouch gestures into a list of timed InputAction records that
 * other code polls through isDoing, justDid and hasDone. Each Update ages every action, advancing
 * its phase one step per frame unless it is held ON, and removes those that reached ENDED. It then
 * reads the configured buttons and axes and starts swipe-analysis coroutines for new touches.
 * Every start passes through ActionStartFilter, which weighs the current actions against the last
 * ended action and its time, both recorded by ActionEndFilter. The configuration methods swap the
 * button and axis tables after ending all actions, and the touch-start and touch-down trail
 * handling runs only in attack mode.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InputController: MonoBehaviour {
	
	/// <summary>
	/// Live swipe trackers, one per gesture being analysed; each analyser coroutine removes its own
	/// tracker when it finishes, and ClearSwipeTrackers stops them all.
	/// </summary>
	public List<SwipeTracker> swipes;
	/// <summary>
	/// Minimum cosine between a normalised swipe and an axis for validateSwipe to accept it; 0.65
	/// accepts directions within about 49 degrees of up, down, left or right.
	/// </summary>
	public float swipePrecision = 0.65f;
	/// <summary>
	/// Minimum swipe length in screen pixels, compared squared against the swipe vector in
	/// SingleSwipeAnalyzer.
	/// </summary>
	public float minSwipeLength = 25;
	public float vJoyRadius = 300;
	protected Vector2 jCenterPos;

	/// <summary>
	/// Actions currently alive. AddAction and AddActionOnce add entries, RemoveAction and
	/// ResetActions mark them END, and Update removes them once they reach ENDED.
	/// </summary>
	protected List<InputAction> actions;
	public int actionCount {
		get {
			return actions.Count;
		}
	}
	public List<ButtonAction> buttonActions;
	public List<AxisAction> axesActions;
	/// <summary>
	/// Movement actions allowed to run together: starting one is accepted when the list is empty or
	/// when another of them is already active.
	/// </summary>
	protected InputActionName[] namesCanCoexist = {
		InputActionName.MOVE_FORWARD, InputActionName.WALK, InputActionName.RUN, InputActionName.MOVE_BACKWARD,
		InputActionName.TURN_LEFT, InputActionName.TURN_RIGHT,
	};
	/// <summary>
	/// Actions that, once past the cooldown, end every action currently in the list before
	/// starting.
	/// </summary>
	protected InputActionName[] stopsPreviousActions = {
		InputActionName.PUSHAWAY, InputActionName.ATTACK_BEHIND, InputActionName.ATTACK_FRONT, InputActionName.ATTACK_LEFT, InputActionName.ATTACK_RIGHT
	};
	/// <summary>
	/// Name and Time.time of the last action passed to ActionEndFilter; ActionDelayAllow reads them
	/// to enforce per-action cooldowns.
	/// </summary>
	protected InputActionName lastActionName = InputActionName.NULL;
	protected float lastActionEndTime = float.MinValue;

	/// <summary>
	/// Creates the lists here so they exist before OnEnable and Start run, and keeps this object
	/// across scene loads.
	/// </summary>
	void Awake() {
		Input.simulateMouseWithTouches = true;

		actions = new List<InputAction>();
		buttonActions = new List<ButtonAction>();
		axesActions = new List<AxisAction>();
		swipes = new List<SwipeTracker>();
		DontDestroyOnLoad(this);
	}

	/// <summary>
	/// Looks up the configured delay for the last ended action and refuses until that many seconds
	/// have passed since it ended. For example, a delay of 0.5 with the end at 10.0 blocks until
	/// Time.time exceeds 10.5. With no entry for that action, or no entries at all, it allows.
	/// </summary>
	bool ActionDelayAllow(InputActionName name) {
		if (GameController.current.inputActionAllowDelay.Length > 0) {
			foreach(InputActionAllowDelay iad in GameController.current.inputActionAllowDelay) {
				if (iad.name == lastActionName) {
					if (Time.time - lastActionEndTime > iad.delay) {
						return true;
					}
					else return false;
				}
			}
			return true;
		}
		return true;
	}
	/// <summary>
	/// Checks run in this order. PUSHAWAY needs PROTECT to be active or just ended with more than
	/// 0.2 s on it, and then ends it. A name already running, or one whose time counter is 1, is
	/// let through so it can be refreshed. A name still in its ENDED frame is refused. A movement
	/// action passes if another movement action is active. Otherwise the cooldown applies, and
	/// interrupting actions clear the list.
	/// </summary>
	bool ActionStartFilter(InputActionName name) {
		if (name == InputActionName.PUSHAWAY) {
			InputAction ia = isDoing(InputActionName.PROTECT);
			if (ia == null)
				ia = hasDone(InputActionName.PROTECT);
			if (ia != null) {
				// floatTime is seconds since the action was created, so a protection held for 0.2
				// s or less cannot be turned into a push.
				if (ia.floatTime > 0.2f) {
					RemoveAction(InputActionName.PROTECT);
					return true;
				}
			}
			return false;
		}
		//In case the 2 actions have same names, don't let interfere,
		// just let the continuous actions
		if (actions.Count > 0) {
			if (isDoing(name) != null) {
				return true;
			}
			else if (justDid(name) != null) {
				return true;
			}
			else if (hasDone(name) != null) {
				return false;
			}
			else if (Array.IndexOf(namesCanCoexist, name) > -1) {
				foreach(InputAction ia in actions) {
					if (Array.IndexOf(namesCanCoexist, ia.name) > -1) {
						return true;
					}
				}
			}
			if (ActionDelayAllow(name)) {
				if (Array.IndexOf(stopsPreviousActions, name) > -1) 
				{
					foreach(InputAction ia in actions) {
						// RemoveAction only marks entries END and never removes them, so iterating
						// the same list here does not disturb the loop.
						RemoveAction(ia.name);
					}
					return true;
				}
			}
			else {
				return false;
			}
		}
		if (Array.IndexOf(namesCanCoexist, name) > -1) {
			return true;
		}
		return ActionDelayAllow(name);
	}
	/// <summary>
	/// Records each end, whether from RemoveAction, AddActionOnce or ResetActions, as the reference
	/// point for the next cooldown; it returns true.
	/// </summary>
	bool ActionEndFilter(InputActionName name) {
		lastActionEndTime = Time.time;
		lastActionName = name;
		return true;
	}

	/// <summary>
	/// Installs a default button table, then replaces it with the full movement set through
	/// SetupBlakeControls, and starts in movement mode with the turn and move axes.
	/// </summary>
	void Start() {
		buttonActions.Add(
			new ButtonAction("Action", InputActionName.TAP)
		);
		buttonActions.Add(
			new ButtonAction("Action 2", InputActionName.DRAW)
		);
		buttonActions.Add(
			new ButtonAction("RetourMenu", InputActionName.META_1)
		);

		SetupBlakeControls();

		MoveAxesConfig();

		// Set on the field rather than the property so MoveAxesConfig is not run a second time.
		_attackMode = false;
	}

	protected bool _attackMode = false;
	/// <summary>
	/// Switching mode ends all actions and reinstalls the axis table: attack mode maps the stick to
	/// four attack directions, movement mode to turning and moving.
	/// </summary>
	public bool attackMode {
		get {
			return _attackMode;
		}
		set {
			if (value) {
				AttackAxesConfig();
			}
			else {
				MoveAxesConfig();
			}
			_attackMode = value;
		}
	}

	/// <summary>
	/// Reduced set of tap, second action and return to menu, installed after the current actions
	/// are ended.
	/// </summary>
	public void SetupMetaControls() {
		ResetActions();

		buttonActions.Clear();
		buttonActions.Add(
			new ButtonAction("Action", InputActionName.TAP)
		);
		buttonActions.Add(
			new ButtonAction("Action 2", InputActionName.DRAW)
		);
		buttonActions.Add(
			new ButtonAction("RetourMenu", InputActionName.META_1)
		);
	}

	public void SetupBlakeControls() {
		ResetActions();

		buttonActions.Clear();
		buttonActions.Add(
			new ButtonAction("Walk", InputActionName.WALK)
		);
		buttonActions.Add(
			new ButtonAction("Run", InputActionName.RUN)
		);
		buttonActions.Add(
			new ButtonAction("Protection", InputActionName.PROTECT)
		);
		buttonActions.Add(
			new ButtonAction("Push", InputActionName.PUSHAWAY)
		);
		buttonActions.Add(
			new ButtonAction("Action", InputActionName.TAP)
		);
		buttonActions.Add(
			new ButtonAction("Action 2", InputActionName.DRAW)
		);
		buttonActions.Add(
			new ButtonAction("RetourMenu", InputActionName.META_1)
		);
	}

	/// <summary>
	/// Ending all actions before the swap means no held movement action survives into attack mode.
	/// </summary>
	public void AttackAxesConfig() {
		ResetActions();

		axesActions.Clear();
		axesActions.Add(
			new AxisAction(
				"Horizontal",
				InputActionName.ATTACK_LEFT,
				InputActionName.ATTACK_RIGHT,
				false
			)
		);
		axesActions.Add(
			new AxisAction(
				"Vertical",
				InputActionName.ATTACK_FRONT,
				InputActionName.ATTACK_BEHIND,
				false
			)
		);
	}

	public void MoveAxesConfig() {
		ResetActions();

		axesActions.Clear();
		axesActions.Add(
			new AxisAction(
				"Horizontal",
				InputActionName.TURN_LEFT,
				InputActionName.TURN_RIGHT
			)
		);
		axesActions.Add(
			new AxisAction(
				"Vertical",
				InputActionName.MOVE_FORWARD,
				InputActionName.MOVE_BACKWARD
			)
		);
	}

	/// <summary>
	/// Removes all axes and flips the flag directly instead of through the property, so no axis
	/// table is reinstalled.
	/// </summary>
	public void NoAxes() {
		ResetActions();

		axesActions.Clear();

		_attackMode = !_attackMode;
	}

	/// <summary>
	/// Subscribes the gesture handlers; OnDisable removes the same set, so handlers are not added
	/// twice across enable cycles.
	/// </summary>
	void OnEnable() {
		update = true;
		EasyTouch.On_TouchStart += EasyTouch_On_TouchStart;
		EasyTouch.On_TouchDown += EasyTouch_On_TouchDown;
		EasyTouch.On_TouchUp += EasyTouch_On_TouchUp;
		EasyTouch.On_TouchDown2Fingers += EasyTouch_On_TouchDown2Fingers;
		EasyTouch.On_SimpleTap += EasyTouch_On_SimpleTap;
		EasyTouch.On_DoubleTap += HandleOn_DoubleTap;
		EasyTouch.On_PinchIn += HandleOn_PinchIn;
		EasyTouch.On_PinchOut += HandleOn_PinchOut;
	}

	/// <summary>
	/// In attack mode, shows the trail object at the start of a touch and marks a single-finger
	/// swipe as begun.
	/// </summary>
	void EasyTouch_On_TouchStart (Gesture gesture) {
		if (!attackMode) return;
		GameObject tGO = GameController.current.trail.gameObject;
		if (!tGO.activeSelf) {
			tGO.SetActive(true);
		}
		startedSingleSwipe = true;
		Debug.Log("TouchStart");
	}

	void EasyTouch_On_TouchUp (Gesture gesture) {
		ResetMoveActions();
	}

	/// <summary>
	/// Only in movement mode: lifting a finger ends every movement and speed action.
	/// </summary>
	void ResetMoveActions() {
		if (!attackMode) {
			RemoveAction(InputActionName.MOVE_FORWARD);
			RemoveAction(InputActionName.MOVE_BACKWARD);
			RemoveAction(InputActionName.TURN_LEFT);
			RemoveAction(InputActionName.TURN_RIGHT);
			RemoveAction(InputActionName.WALK);
			RemoveAction(InputActionName.RUN);
		}
	}

	Vector3 screenPoint = Vector3.zero;
	Vector3 worldPoint = Vector3.zero;
	/// <summary>
	/// Moves the trail to the touched point. The screen position is unprojected at depth 1 from the
	/// camera, then its z is replaced by the trail's own z so it stays in its plane. A second
	/// finger on screen cancels the swipe.
	/// </summary>
	void EasyTouch_On_TouchDown (Gesture gesture) {
		if (!attackMode) return;
		if (!startedSingleSwipe) {
			startedSingleSwipe = true;
			swipeDone = false;
		}
		Debug.Log("TouchDown");

		GameObject tGO = GameController.current.trail.gameObject;
		float z = tGO.transform.position.z;
		Camera cam = GameController.current.cam;
		screenPoint.Set(gesture.position.x, gesture.position.y, 1);
		worldPoint = cam.ScreenToWorldPoint(screenPoint);
		worldPoint.z = z;
		tGO.transform.position = worldPoint;

		if (!startedSingleSwipe) {
			startedSingleSwipe = true;
			swipeDone = false;
		}
		else if (startedSingleSwipe && currentOnScreenTouches > 1) {
			CancelSwipe();
		}
	}

	/// <summary>
	/// Hides the trail only when a swipe has already been completed; otherwise the trail stays
	/// visible.
	/// </summary>
	void CancelSwipe() {
		Debug.Log("CancelSwipe");
		startedSingleSwipe = false;
		if (swipeDone) {
			GameObject tGO = GameController.current.trail.gameObject;
			if (tGO.activeSelf) {
				tGO.SetActive(false);
			}
		}
	}

	protected bool startedSingleSwipe = false;
	protected bool swipeDone = false;
	bool isProtected = false;
	void EasyTouch_On_TouchDown2Fingers (Gesture gesture) {
		if (touchDown2) return;
		touchDown2 = true;
	}

	bool touchDown2 = false;
	protected IEnumerator waitForSingleTapValidation;
	/// <summary>
	/// Ignored while protecting or with more than one finger down; otherwise the tap is confirmed
	/// only after a delay, so a double tap can cancel it.
	/// </summary>
	void EasyTouch_On_SimpleTap (Gesture gesture) {
		if (isProtected) return;
		if (EasyTouch.GetTouchCount() > 1) return;
		StartCoroutine(waitForSingleTapValidation = WaitForSingleTapValidation());
	}

	/// <summary>
	/// Waits 0.25 s and then to the end of that frame before emitting TAP. HandleOn_DoubleTap and
	/// ResetActions can stop it in the meantime, so a double tap yields DRAW without a TAP.
	/// </summary>
	IEnumerator WaitForSingleTapValidation() {
		yield return new WaitForSeconds(0.25f);
		yield return new WaitForEndOfFrame();

		AddActionOnce(InputActionName.TAP);
	}

	/// <summary>
	/// change is the old count minus the new count, so a positive value means fingers were lifted.
	/// When the last finger lifts, the trail hides, protection and pinch state clear and movement
	/// ends. A count rising to two hides the trail, and rising to one shows it unless protecting.
	/// Example: the first Update with no touches goes from -1 to 0, so change is -1 and the empty
	/// branch runs.
	/// </summary>
	void OnTouchCountChange(int touchCount, int change) {
		if (change > 0) {
			if (touchCount == 0) {
				GameController.current.trail.gameObject.SetActive(false);
				if (!attackMode) {
					GameController.current.handleFingersUp();
				}
				if (isDoing(InputActionName.PROTECT) != null) {
					RemoveAction(InputActionName.PROTECT);
				}
				isProtected = false;
				pinching = false;
				pinchOutDone = false;
				ResetMoveActions();
			}
			else if (touchCount == 2) {
				
			}
		}
		else {
			if (touchCount == 0) {

			}
			else if (touchCount == 2) {
				if (!attackMode) {
					GameController.current.handleMoreThan1FingerDown();
				}
				GameController.current.trail.gameObject.SetActive(false);
			}
			else if (touchCount == 1 && !isProtected) {
				GameController.current.trail.gameObject.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Stops the pending tap validation and emits DRAW instead.
	/// </summary>
	void HandleOn_DoubleTap(Gesture gesture) {
		if (isProtected) return;
		if (waitForSingleTapValidation != null) {
			StopCoroutine(waitForSingleTapValidation);
		}
		AddActionOnce(InputActionName.DRAW);
	}

	/// <summary>
	/// Absolute pinch change per second, taken from the gesture's deltas.
	/// </summary>
	float PinchSpeed(Gesture g) {
		return Mathf.Abs(g.deltaPinch / g.deltaTime);
	}
	bool pinchOutDone = false;
	/// <summary>
	/// A pinch out of at least 500 per second fires PUSHAWAY once. pinchOutDone blocks repeats
	/// until all fingers lift or a pinch in clears it.
	/// </summary>
	void HandleOn_PinchOut (Gesture gesture) {
		if (pinchOutDone) return;
		if (PinchSpeed(gesture) < 500) return;
		pinching = true;
		pinchOutDone = true;
		Debug.Log("PUSHAWAY");
		AddActionOnce(InputActionName.PUSHAWAY);
		if (isDoing(InputActionName.PROTECT) != null) {
			RemoveAction(InputActionName.PROTECT);
		}
		isProtected = false;
	}

	/// <summary>
	/// A pinch in of at least 200 per second ends everything and starts a held PROTECT. isProtected
	/// then blocks taps, double taps and further pinch ins until release or a push.
	/// </summary>
	void HandleOn_PinchIn (Gesture gesture) {
		if (isProtected) return;
		if (PinchSpeed(gesture) < 200) return;
		pinching = true;
		pinchOutDone = false;
		ResetActions();
		AddAction(InputActionName.PROTECT);
		isProtected = true;
	}

	/// <summary>
	/// Starts a held action. If an entry with the same name exists, its phase becomes ON and its
	/// value is updated; otherwise a new one from InputAction.get begins at BEGIN. value carries
	/// the axis strength, and buttons pass the default of 1.
	/// </summary>
	public void AddAction(InputActionName actionName, float value = 1) {
		if (!ActionStartFilter(actionName)) return;
		foreach(InputAction ia in actions) {
			if (ia.name == actionName) {
				ia.phase = InputPhase.ON;
				ia.value = value;
				return;
			}
		}
		InputAction action = InputAction.get();
		action.name = actionName;
		action.time = 0;
		action.floatTime = 0;
		action.phase = InputPhase.BEGIN;
		action.value = value;
		actions.Add(action);
	}

	/// <summary>
	/// Emits a one-shot action that starts already at END, so Update advances it to ENDED and then
	/// removes it. time lets the caller preset the frame counter, and negatives are treated as 0.
	/// The end is recorded for the cooldown at once.
	/// </summary>
	public void AddActionOnce(InputActionName actionName, float value = 1, int time = -1) {
		if (!ActionStartFilter(actionName)) return;
		foreach(InputAction ia in actions) {
			if (ia.name == actionName) {
				ia.phase = InputPhase.END;
				ia.value = value;
				ActionEndFilter(actionName);
				return;
			}
		}
		InputAction action = InputAction.get();
		action.name = actionName;
		action.time = time < 0 ? 0 : time;
		action.floatTime = 0;
		action.phase = InputPhase.END;
		action.value = value;
		actions.Add(action);
		ActionEndFilter(actionName);
	}

	/// <summary>
	/// Marks only the first entry with that name that is not already at END or beyond.
	/// </summary>
	public void RemoveAction(InputActionName actionName) {
		foreach(InputAction ia in actions) {
			if (ia.name == actionName && ia.phase < InputPhase.END) {
				if (!ActionEndFilter(actionName)) continue;
				ia.phase = InputPhase.END;
				break;
			}
		}
	}

	/// <summary>
	/// Stops the swipe trackers and every coroutine of this component, including a pending tap,
	/// then forces each action to END with zero value. time 4 is past justDid's value of 1.
	/// </summary>
	public void ResetActions() {
		ClearSwipeTrackers();
		StopAllCoroutines();
		if (actions != null) {
			foreach(InputAction ia in actions) {
				if (!ActionEndFilter(ia.name)) continue;
				ia.time = 4;
				ia.floatTime = 0.1f;
				ia.value = 0;
				ia.phase = InputPhase.END;
			}
		}
	}

	bool pinching = false;
	protected List<InputAction> endedActions = new List<InputAction>();
	protected bool update = true;
	/// <summary>
	/// Actions are aged before input is read, so an action added here keeps time 0 until the next
	/// frame. Example: AddAction on frame N sets time 0, Update on N+1 makes it 1 for justDid, and
	/// on N+2 it is 2 and counts for isDoing.
	/// </summary>
	void Update() {
		if (!update) return;
		if (actions == null) {
			return;
		}
		foreach(InputAction ia in actions) {
			ia.time++;
			ia.floatTime += Time.deltaTime;
			// ENDED entries are gathered and removed after the loop, because removing inside a
			// foreach would invalidate the enumerator.
			if (ia.phase >= InputPhase.ENDED) {
				endedActions.Add(ia);
			}
			else if (ia.phase != InputPhase.ON) {
				// Steps one phase per frame; ON holds until RemoveAction marks END.
				ia.phase = (InputPhase)((int)ia.phase+1);
			}
		}
		foreach(InputAction ia in endedActions) {
			ia.dispose();
			actions.Remove(ia);
		}
		endedActions.Clear();
		foreach(ButtonAction ba in buttonActions) {
			// Release is checked before press, so if both happen in one frame the action ends up
			// started rather than ended.
			if (Input.GetButtonUp(ba.buttonName)) {
				RemoveAction(ba.actionName);
			}
			if (Input.GetButtonDown(ba.buttonName)) {
				AddAction(ba.actionName);
			}
		}
		foreach(AxisAction aa in axesActions) {
			treatInputAxis(Input.GetAxis(aa.axisName), aa.actionNameNegative, aa.actionNamePositive, aa.inverted);
		}
		// Assigning the property fires OnTouchCountChange whenever the count differs.
		currentOnScreenTouches = Input.touchCount;
		// A new single touch starts a single-finger analyser, and a second finger arriving starts
		// a two-finger one.
		if (Input.touchCount == 1 && Input.GetTouch(0).phase == TouchPhase.Began) {
			SingleSwipeTracker st = new SingleSwipeTracker();
			swipes.Add(st);
			StartCoroutine(st.coroutine = SingleSwipeAnalyzer(st));
		}
		else if (Input.touchCount == 2 && Input.GetTouch(1).phase == TouchPhase.Began) {
			TWoSwipeTracker st = new TWoSwipeTracker();
			swipes.Add(st);
			StartCoroutine(st.coroutine = TwoSwipeAnalyzer(st));
		}
	}

	public void ClearSwipeTrackers() {
		foreach(SwipeTracker st in swipes) {
			if (st.coroutine != null) {
				StopCoroutine(st.coroutine);
			}
		}
		swipes.Clear();
	}

	/// <summary>
	/// Follows both fingers until the count or either finger id changes. Average horizontal speed
	/// must exceed 1.25 screen widths per second, for example 1350 px/s on a 1080 px wide screen.
	/// Both moves must also lie within about 13 degrees of horizontal, as a squared cosine over
	/// 0.95, before META_1 is emitted once.
	/// </summary>
	IEnumerator TwoSwipeAnalyzer(TWoSwipeTracker swpt) {
		Touch t1 = Input.GetTouch(0);
		Touch t2 = Input.GetTouch(1);
		bool t1Started = t1.phase != TouchPhase.Ended && t1.phase != TouchPhase.Canceled;
		bool t2Started = t2.phase != TouchPhase.Ended && t2.phase != TouchPhase.Canceled;
		bool doneSwipe = false;
		if (t1Started && t2Started) {
			swpt.finger1ID = t1.fingerId;
			swpt.finger2ID = t2.fingerId;

			Vector2 startT1 = t1.position;
			Vector2 startT2 = t2.position;
			
			Vector2 currentT1 = startT1;
			Vector2 currentT2 = startT2;
			
			bool ended = false;
			float accTime = 0;
			while (!ended) {
				if (Input.touchCount != 2) {
					ended = true;
					break;
				}
				t1 = Input.GetTouch(0);
				t2 = Input.GetTouch(1);
				if (t1.fingerId != swpt.finger1ID || t2.fingerId != swpt.finger2ID) {
					ended = true;
					break;
				}
				currentT1 = t1.position;
				currentT2 = t2.position;

				float velX = (currentT1.x - startT1.x + (currentT2.x - startT2.x))*0.5f/accTime;
				if (velX > Screen.width*0.5f*2.5 && !doneSwipe) {
					Vector2 sub1 = currentT1-startT1;
					Vector2 sub2 = currentT2-startT2;
					float dotRight1 = Vector2.Dot(sub1, Vector2.right);
					float dotRight2 = Vector2.Dot(sub2, Vector2.right);
					if (dotRight1*dotRight1 > sub1.sqrMagnitude*0.95f
					&& dotRight2*dotRight2 > sub2.sqrMagnitude*0.95f) {
						AddActionOnce(InputActionName.META_1);
						doneSwipe = true;
					}
				}
			
				yield return null;
				// accTime grows after each yield, so speed is measured from the gesture's start.
				accTime += Time.deltaTime;
			}
		}
		// Waits one frame before dropping the tracker from swipes.
		yield return null;
		swpt.coroutine = null;
		swipes.Remove(swpt);
	}

	/// <summary>
	/// Tracks the first touch until it lifts, changes finger or makes a valid swipe, keeping the
	/// trail under the finger each frame.
	/// </summary>
	IEnumerator SingleSwipeAnalyzer(SingleSwipeTracker swpt) {
		Touch t = Input.GetTouch(0);
		if (t.phase == TouchPhase.Began) {
			swpt.fingerID = t.fingerId;
			GameObject trail = GameController.current.trail.gameObject;
			trail.SetActive(true);
			float z = trail.transform.position.z;
			Camera cam = GameController.current.cam;
			Vector2 startPosition = t.position;
			float accTime = 0;
			Vector2 swipeVel = Vector2.zero;
			Vector2 swipeVec = Vector2.zero;
			bool ended = false;
			bool doneSwipe = false;
			while (!ended) {
				t = Input.GetTouch(0);
				if (t.fingerId != swpt.fingerID) {
					ended = true;
					continue;
				}
				screenPoint.Set(t.position.x, t.position.y, 1);
				worldPoint = cam.ScreenToWorldPoint(screenPoint);
				worldPoint.z = z;
				trail.transform.position = worldPoint;
				accTime += Time.deltaTime;
				swipeVec = t.position - startPosition;
				
				// Speed is this frame's movement over its touch delta time, not an average over
				// the whole swipe.
				swipeVel = t.deltaPosition/t.deltaTime;
				// The swipe must be at least minSwipeLength pixels long, and faster than 1000 pixels
				// per second.
				if (  swipeVec.sqrMagnitude >= minSwipeLength * minSwipeLength 
				   && swipeVel.sqrMagnitude > 1e6f
				   && validateSwipe(swipeVec, accTime)) {
					ended = true;
					doneSwipe = true;
				}
				else {
					yield return null;
					// t was read before the yield, so a touch that ended on that frame still ends
					// the loop.
					if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) {
						ended = true;
					}
				}
			}
			// After a swipe the trail is pushed ahead along the swipe velocity by 2.12 frames'
			// worth of travel.
			if (doneSwipe) {
				Vector2 lastTouchPos = t.position;
				lastTouchPos += swipeVel*2.12f*Time.deltaTime;
				screenPoint.Set(lastTouchPos.x, lastTouchPos.y, 1);
				worldPoint = cam.ScreenToWorldPoint(screenPoint);
				worldPoint.z = z;
				trail.transform.position = worldPoint;
			}
		}
		yield return null;
		swpt.coroutine = null;
		swipes.Remove(swpt);
	}

	/// <summary>
	/// Rejects swipes that took 0.5 s or longer. The vertical test runs first, so a diagonal like
	/// (50, 50), with both dots about 0.707, counts as ATTACK_FRONT. (30, 40) normalises to (0.6,
	/// 0.8) and is also front, while (100, 20) gives dotRight about 0.98 and becomes ATTACK_RIGHT.
	/// </summary>
	bool validateSwipe(Vector2 swipeVec, float accTime = 0) {
		if (accTime >= 0.5f) return false;
		
		swipeVec.Normalize();
		float dotFront = Vector2.Dot(swipeVec, Vector2.up);
		float dotRight = Vector2.Dot(swipeVec, Vector2.right);
		
		if (Mathf.Abs(dotFront) > swipePrecision) {
			if (dotFront > swipePrecision) {
				AddActionOnce(InputActionName.ATTACK_FRONT);
			}
			else if (dotFront < -swipePrecision) {
				AddActionOnce(InputActionName.ATTACK_BEHIND);
			}
			return true;
		}
		else if (Mathf.Abs(dotRight) > swipePrecision) {
			if (dotRight > swipePrecision) {
				AddActionOnce(InputActionName.ATTACK_RIGHT);
			}
			else if (dotRight < -swipePrecision) {
				AddActionOnce(InputActionName.ATTACK_LEFT);
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Starts at -1 so the first Update always assigns a new value and triggers a change.
	/// </summary>
	protected int _currentOnScreenTouches = -1;
	public int currentOnScreenTouches {
		get {
			return _currentOnScreenTouches;
		}
		set {
			if (value != _currentOnScreenTouches) {
				int change = _currentOnScreenTouches-value;
				_currentOnScreenTouches = value;
				OnTouchCountChange(value, change);
			}
		}
	}

	/// <summary>
	/// Matches a live action of that name whose time is above 1, meaning at least two Updates old,
	/// and whose phase has not reached ENDED.
	/// </summary>
	public InputAction isDoing(InputActionName actionName) {
		foreach(InputAction ia in actions) {
			if (ia.name == actionName && ia.time > 1) {
				if (ia.phase < InputPhase.ENDED) {
					return ia;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// time is exactly 1 during the frame after the action was created.
	/// </summary>
	public InputAction justDid(InputActionName actionName) {
		foreach(InputAction ia in actions) {
			if (ia.name == actionName) {
				if (ia.time == 1) {
					return ia;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// ENDED lasts only until the next Update removes the entry.
	/// </summary>
	public InputAction hasDone(InputActionName actionName) {
		foreach(InputAction ia in actions) {
			if (ia.name == actionName && ia.phase == InputPhase.ENDED) {
				return ia;
			}
		}
		return null;
	}

	protected JoystickValue lastJoystickValue;
	protected JoystickValue currentJoystickValue;

	/// <summary>
	/// Maps a stick y value to a level from GameController: forwards for positive, backwards for
	/// negative, while 0 keeps the previous value. On a change it publishes the value and swaps
	/// WALK or RUN. A palier of 0 walks, 2 runs, and any other value leaves both ended.
	/// </summary>
	void SetJoystickPalier(float y) {
		if (y > 0) {
			currentJoystickValue = GameController.current.GetForwardPalier(y);
		}
		else if (y < 0) {
			currentJoystickValue = GameController.current.GetBackwardsPalier(-y);
		}
		if (currentJoystickValue != lastJoystickValue) {
			GameController.current.currentJoystickConfig = currentJoystickValue;
			RemoveAction(InputActionName.WALK);
			RemoveAction(InputActionName.RUN);
			if (currentJoystickValue.palier == 0) {
				AddAction(InputActionName.WALK);
			}
			else if (currentJoystickValue.palier == 2) {
				AddAction(InputActionName.RUN);
			}
			lastJoystickValue = currentJoystickValue;
		}
	}

	protected float joystickthreshold = 0.12f;
	/// <summary>
	/// Clamps to [-1, 1], flips the sign if inverted, then treats values under 0.12 either way as
	/// neutral and ends whichever side was active. Past the threshold it starts or refreshes that
	/// side with strength |x| and ends the other; for example, -0.5 starts actionN with 0.5.
	/// Returns the adjusted value, which is 0 inside the dead zone.
	/// </summary>
	float treatInputAxis(float x, InputActionName actionN, InputActionName actionP, bool inverted = false) {
		if (x > 1f) x = 1f;
		if (x < -1f) x = -1f;
		x *= inverted? -1 : 1;
		if (x > -joystickthreshold && x < joystickthreshold) {
			if (isDoing(actionN) != null)
				RemoveAction(actionN);
			if (isDoing(actionP) != null)
				RemoveAction(actionP);
			x = 0;
		}
		else {
			if (x > joystickthreshold) {
				AddAction(actionP, x);
				RemoveAction(actionN);
			}
			if (x < -joystickthreshold) {
				AddAction(actionN, -x);
				RemoveAction(actionP);
			}
		}
		return x;
	}

	/// <summary>
	/// Stops Update, ends and drops all actions, and unsubscribes the handlers added in OnEnable.
	/// </summary>
	void OnDisable() {
		update = false;
		ResetActions();
		if (actions != null) {
			actions.Clear();
		}
		EasyTouch.On_TouchStart -= EasyTouch_On_TouchStart;
		EasyTouch.On_TouchDown -= EasyTouch_On_TouchDown;
		EasyTouch.On_TouchUp -= EasyTouch_On_TouchUp;
		EasyTouch.On_TouchDown2Fingers -= EasyTouch_On_TouchDown2Fingers;
		EasyTouch.On_SimpleTap -= EasyTouch_On_SimpleTap;
		EasyTouch.On_DoubleTap -= HandleOn_DoubleTap;
		EasyTouch.On_PinchIn -= HandleOn_PinchIn;
		EasyTouch.On_PinchOut -= HandleOn_PinchOut;
	}
}
