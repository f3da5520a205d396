/*
 * Drains the hero's HP while the hero is inside a trigger volume, one tick of hpLostPerTick every
 * tickTime seconds, and hands off to a GameOver when HP reaches zero. Trigger callbacks maintain
 * the list of touching colliders, and Update applies damage to them each frame. Entering and
 * leaving fire the optional start and end checkpoints.
 */
using UnityEngine;
using System.Collections.Generic;

public class HurtArea : MonoBehaviour {

	public string areaName;
	public int hpLostPerTick = 5;
	public float tickTime = 1;

	public CheckPoint startCheckpoint;
	public CheckPoint endCheckpoint;
	public GameOver gameOver;

	public string blakeHurtCategory = "blake_hurt";

	public bool disableOnExit;

	private float startTime, currentTime;
	private float lastHurtTime;
	private Hero h;
	private bool canExit;
	private bool active;

	/// <summary>
	/// canStart and canExit alternate, so the start and end checkpoints fire once per visit.
	/// </summary>
	private bool canStart = true;

	private List<Collider> touchingColliders = new List<Collider> ();

	private void OnEnable () {
		this.active = true;
	}

	private void Stay (Collider other) {
		if (other.gameObject == Hero.current.gameObject) {
			this.currentTime = Time.time - this.startTime;
			
			// Example with 5 HP per tick every 1 second and 12 HP: ticks after more than 1 second
			// leave 7, then 2, then -3, which triggers death on the third tick.
			if (Time.time - this.lastHurtTime > this.tickTime) {
				Debug.Log ("[HurtArea] " + this.name + " hurting blake.");
				GameController.current.gameData.stats.hp -= this.hpLostPerTick;
				if (GameController.current.gameData.stats.hp <= 0) {
					GameOver.gameOverCause = this.areaName;
					// h is set in Enter; once it has killed Blake the area stops hurting.
					this.active = false;
					if (this.h.OnDeath != null) {
						this.h.OnDeath (this.gameOver);
					}
				} else {
					Sound s = AudioManager.instance.getRandomSoundByCategory (this.blakeHurtCategory);
					if (s != null) {
						s.playOneShot (GameController.current.audioSourceSelf);
					}
					this.lastHurtTime = Time.time;
				}
			}
		}
	}

	private void Enter (Collider other) {
		if (other.gameObject == Hero.current.gameObject && this.canStart) {
			this.canExit = true;
			this.canStart = false;
			if (this.startCheckpoint != null) {
				this.startCheckpoint.OnCheckPointDone ();
			}
			this.h = Hero.current;
			this.startTime = Time.time;
			// Setting lastHurtTime to the entry time gives one tick of grace before the first
			// damage.
			this.lastHurtTime = Time.time;
		}
	}


	private void Exit (Collider other) {
		if (other.gameObject == Hero.current.gameObject && this.canExit) {
			this.canExit = false;
			this.canStart = true;
			if (this.endCheckpoint != null) {
				this.endCheckpoint.OnCheckPointDone ();
			}

			if (this.disableOnExit) {
				// Deactivating the object also runs OnDisable, which clears active and stops
				// damage.
				this.gameObject.SetActive (false);
			}
		}
	}

	private void OnTriggerEnter (Collider other) {
		if (this.touchingColliders.Contains (other)) {
			return;
		}
		this.touchingColliders.Add (other);
		this.Enter (other);
	}

	private void Update () {
		// A collider destroyed inside gets no exit event, so it is dropped here.
		this.touchingColliders.RemoveAll (c => c == null);
		if (this.active) {
			foreach (Collider c in this.touchingColliders) {
				this.Stay (c);
			}
		}
	}

	private void OnTriggerStay (Collider other) {
		// Adds colliders already inside when the area is enabled, which get no enter event, and
		// enters them here.
		if (!this.touchingColliders.Contains (other)) {
			this.touchingColliders.Add (other);
			this.Enter (other);
		}
	}

	private void OnTriggerExit (Collider other) {
		if (this.touchingColliders.Contains (other)) {
			this.touchingColliders.Remove (other);
			this.Exit (other);
		}
	}

	private void OnDisable () {
		this.active = false;
		this.StopAllCoroutines ();
	}
}
