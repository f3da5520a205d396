/*
 * Completes a checkpoint when a chosen game event happens: scene start, game start, game over, or
 * a change of game state into or out of combat. Awake subscribes to the matching GameController
 * event, and the handler calls OnCheckPointDone. That call unsubscribes before passing on to the
 * base checkpoint.
 */
using UnityEngine;

[System.Serializable]
public class GameEventCheckpoint : CheckPoint {

	public GameEvent onGameEvent;

	private GameStates currentState;
	private GameController game;

	protected override void Awake () {
		base.Awake ();
		this.checkForComponentValue = false;
		// Scene-start checkpoints need no subscription and complete in Start, so game stays null
		// for them.
		if (this.onGameEvent == GameEvent.SCENE_START) {
			return;
		}
		this.game = GameController.current;
		// Remembers the state so onStateChange can compare the old state with the new one.
		this.currentState = this.game.state;

		if (this.onGameEvent == GameEvent.GAME_STARTED) {
			this.game.onGameStarted += this.onGameStart;
		} else if (this.onGameEvent == GameEvent.GAME_OVER) {
			this.game.onGameOver += this.onGameOver;
		} else {
			this.game.onStateChanged += this.onStateChange;
		}
	}
	protected override void Start () {
		if (this.onGameEvent == GameEvent.SCENE_START) {
			this.OnCheckPointDone ();
			return;
		}
		base.Start ();

	}

	protected void onGameStart () {
		this.OnCheckPointDone ();
	}

	protected void onGameOver () {
		this.OnCheckPointDone ();
	}

	protected void onStateChange () {
		if (this.currentState != this.game.state) {
			switch (this.onGameEvent) {
				case GameEvent.SWORD_OUT:
					if (this.game.state == GameStates.Combat) {
						this.OnCheckPointDone ();
					}
					break;
				case GameEvent.SWORD_IN:
					if (this.currentState == GameStates.Combat) {
						this.OnCheckPointDone ();
					}
					break;
				case GameEvent.ENTERED_COMBAT:
					if (this.game.state == GameStates.Combat && Combat.combatQueue != null) {
						this.OnCheckPointDone ();
					}
					break;
				case GameEvent.EXIT_COMBAT:
					if (this.game.state == GameStates.Combat && Combat.combatQueue != null) {
						Combat.combatQueue.onComplete -= this.onCombatComplete;
						// Removing before adding keeps a single subscription if combat is entered
						// more than once on the same queue.
						Combat.combatQueue.onComplete += this.onCombatComplete;
					}
					break;
			}
		}
		// Updated on every call so SWORD_IN can see that the previous state was Combat.
		this.currentState = this.game.state;
	}

	protected void onCombatComplete () {
		if (this.onGameEvent == GameEvent.EXIT_COMBAT) {
			this.OnCheckPointDone ();
		}
	}

	protected override void Update () {
		base.Update ();
	}

	public override void OnCheckPointDone () {
		Debug.Log ("[GameEventCheckpoint] " + this.checkPointName + " " + this.onGameEvent);
		this.disable ();
		base.OnCheckPointDone ();
	}

	private void disable () {
		// game was never assigned for scene-start checkpoints, so there is nothing to unsubscribe.
		if (this.onGameEvent == GameEvent.SCENE_START) {
			return;
		}
		this.game.onGameStarted -= this.onGameStart;
		this.game.onGameOver -= this.onGameOver;
		this.game.onStateChanged -= this.onStateChange;
	}

	private void OnDestroy () {
		this.disable ();
	}
}
