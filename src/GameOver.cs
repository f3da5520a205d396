/*
 * Runs the game-over sequence. It stops the runner, combat, dialogue, event coroutines and
 * non-environmental audio, takes control from the player, and records the cause and position in
 * analytics. It then plays the death sounds and, outside god mode, announces the remaining lives
 * and the time to the next life before reloading the scene or the menu. The cause can come from
 * the static gameOverCause, which other code such as HurtArea sets just before a death, and END
 * clears it once used.
 */
using UnityEngine;
using System.Collections;

public class GameOver : MonoBehaviour {

	/// <summary>
	/// Set by other code right before a death; used only if no combat cause was found, and cleared
	/// in END.
	/// </summary>
	public static string gameOverCause = null;
	public CheckPoint checkpoint;

	public string startSound = string.Empty;
	public string louiseSound = "louise_go";
	public string endSound = "jingle_go";
	private float envFadeOutDuration;
	public bool cutEnvironment;
	public AudioGameObject runnerInstructions;
	private GameController game;

	private void Start () {
		if (this.checkpoint != null) {
			this.checkpoint.RegisterGameObject (this.gameObject);
		}
	}

	public void StartGameOver (bool backToMenu = false) {
		Debug.Log ("[GameOver] " + this.name);
		this.game = GameController.current;
		Runner currentRunner = Runner.current;
		if (currentRunner != null) {
			currentRunner.Stop (false);
		}

		if (this.runnerInstructions != null) {
			this.runnerInstructions.audioSource.mute = true;
		}

		// Cause priority: the current combat enemy and sequence as "enemy::sequence", then
		// gameOverCause, then the checkpoint name; it stays null if none apply.
		string cause = null;

		if (CombatSystem.current != null) {
			if (CombatSystem.current.currentQueue != null && CombatSystem.current.currentQueue.currentCombatQueueElement.definition != null && CombatSystem.current.currentQueue.currentCombatQueueElement.sequence != null) {
				cause = CombatSystem.current.currentQueue.currentCombatQueueElement.definition.data.enemyName + "::" + CombatSystem.current.currentQueue.currentCombatQueueElement.sequence.sequenceName;
			}
			CombatSystem.current.Exit (false);
			// Cleared after Exit so later code does not treat the combat as running.
			CombatSystem.current = null;
		}
		if (string.IsNullOrEmpty (cause) && !string.IsNullOrEmpty (GameOver.gameOverCause)) {
			cause = GameOver.gameOverCause;
		}
		if (string.IsNullOrEmpty (cause) && this.checkpoint != null) {
			cause = this.checkpoint.checkPointName;
		}

		Destroy (Louise.current);


		this.game.state = GameStates.NULL;


		// Stop all event trigger coroutines.
		foreach (ABLEventTrigger eventTrigger in ABLEventTrigger.list) {
			eventTrigger.StopAllCoroutines ();
		}

		// Mute all audio sources and components, except environmentals ones.
		foreach (AudioGameObject audioGameObject in AudioGameObject.list) {
			// Environmental sources are left playing here; WaitForDeathSound mutes them through
			// Hero.MuteEnvironmental over envFadeOutDuration.
			if (audioGameObject.environmental) {
				continue;
			}
			audioGameObject.mute = true;
		}

		// Disable all already activated checkpoints.
		foreach (CheckPoint cp in CheckPoint.masterList) {
			cp.Deactivate ();
		}

		// Stop dialogue.
		if (DialogueSequence.running) {
			DialogueSequence.current.StopDialogue ();
		}

		// Stop all music.
		this.game.audioSFX.Stop ();
		this.game.audioCinematic.Stop ();
		this.game.audioSourceSelf.Stop ();
		this.game.audioSourceSelf.mute = true;

		// Put back old values.
		this.game.StopControl (true);
		// Rounded to one decimal: x = 3.27 becomes 32.7, rounds to 33, then 3.3.
		string x = (Mathf.Round (Hero.current.transform.position.x * 10) / 10).ToString ();
		string z = (Mathf.Round (Hero.current.transform.position.z * 10) / 10).ToString ();
		GameController.current.analytics.SendEvent ("game.over",
			"name", this.name,
			"cause", cause,
			"position", "x:" + x + ";z:" + z,
			"scene", SceneConfig.currentFullSceneName);

		GAnalytics.gua.sendAppScreenHit ("gameOver");
		GAnalytics.gua.sendEventHit ("game.over", cause, "position: x:" + x + ";z:" + z);

		//Blake fadeout.
		Hero.current.MasterFade (true);

		// The scene to load is chosen in the callback, so loading starts only after all
		// announcements finish.
		this.StartCoroutine (this.END (() => {
			if (backToMenu) {
				this.game.LoadScene ("Nav - Menu");
			} else {
				this.game.LoadScene (SceneConfig.current.currentSceneIndex);
			}
		}, backToMenu));
	}

	/// <summary>
	/// Clears gameOverCause first so the cause is not reused by a later game over, then waits for
	/// the death sounds; lives are announced only outside god mode and when not returning to the
	/// menu.
	/// </summary>
	private IEnumerator END (System.Action onComplete, bool backToMenu = false) {
		GameOver.gameOverCause = null;
		yield return this.StartCoroutine (this.WaitForDeathSound ());

		if (!GameController.godMode && !backToMenu) {
			yield return this.StartCoroutine (this.RemainingLives ());
		}

		onComplete ();
	}

	/// <summary>
	/// Each clip is awaited by polling Time.time for its length, so the clips play one after
	/// another. French plays the remaining line before the count, English the count before it.
	/// </summary>
	private IEnumerator RemainingLives () {
		float len = 0;

		float startTime = Time.time;
		int totalLives = this.game.gameData.stats.totalLives;
		int normalLives = this.game.gameData.stats.lives;

		if (this.game.lang == Lang.FR) {
			Sound s1 = AudioManager.instance.getSoundByName ("M_VIES_RESTE_M_1");
			if (s1 != null) {
				len = s1.audioClip.length;
				s1.playOneShot (this.game.audioSFX);
				startTime = Time.time;
				while (Time.time - startTime < len) {
					yield return null;
				}
			}

			// Counts use a two-digit suffix, so 7 gives "07"; every total above 25 shares the "26"
			// clip.
			string soundName = "M_VIES_COMPTE_M_";
			if (totalLives > 25) {
				soundName = soundName + "26";
			} else {
				soundName = soundName + totalLives.ToString ("D2");
			}
			Sound s2 = AudioManager.instance.getSoundByName (soundName);
			if (s2 != null) {
				len = s2.audioClip.length;
				s2.playOneShot (this.game.audioSFX);
				startTime = Time.time;
				while (Time.time - startTime < len) {
					yield return null;
				}
			}

		} else if (this.game.lang == Lang.EN) {
			string soundName = "M_VIES_COMPTE_M_";
			if (totalLives > 25) {
				soundName = soundName + "26";
			} else {
				soundName = soundName + totalLives.ToString ("D2");
			}
			Sound s2 = AudioManager.instance.getSoundByName (soundName);
			if (s2 != null) {
				len = s2.audioClip.length;
				s2.playOneShot (this.game.audioSFX);
				startTime = Time.time;
				while (Time.time - startTime < len) {
					yield return null;
				}
			}

			Sound s1 = AudioManager.instance.getSoundByName ("M_VIES_RESTE_M_1");
			if (s1 != null) {
				len = s1.audioClip.length;
				s1.playOneShot (this.game.audioSFX);
				startTime = Time.time;
				while (Time.time - startTime < len) {
					yield return null;
				}
			}
		}

		// The next-life countdown is announced only while regular lives are below the hero's
		// default count.
		if (normalLives < Hero.current.heroDefaultStats.lives) {
			yield return this.StartCoroutine (NextLivesIn (this.game));
		}

		// Saves stats, including the life timers, after the announcement.
		this.game.gameData.WriteFULLStats ();
	}

	/// <summary>
	/// Waits one second, plays the intro clip, then picks a clip for the time left until the next
	/// life.
	/// </summary>
	public static IEnumerator NextLivesIn (GameController game) {
		float len = 0;
		var startTime = Time.time;
		while (Time.time - startTime < 1) {
			yield return null;
		}

		Sound s3 = AudioManager.instance.getSoundByName ("M_VIES_PROCHAINE_M_1");
		if (s3 != null) {
			len = s3.audioClip.length;
			s3.playOneShot (game.audioSFX);
			startTime = Time.time;
			while (Time.time - startTime < len) {
				yield return null;
			}
		}

		double currentTime = Utils.TimeMSDouble ();
		double lastTime = game.gameData.lastLivesAddedTime;
		// Time since the last life was added; at or beyond lifeInterval the full interval is
		// announced.
		float diffTime = (float)(currentTime - lastTime);
		float timeToNextLife = 0;
		if (diffTime >= GameController.lifeInterval) {
			timeToNextLife = GameController.lifeInterval;
		} else {
			timeToNextLife = GameController.lifeInterval - diffTime;
		}

		string nextLifeSoundName = "M_VIES_1MIN_M_1";
		// Milliseconds to minutes, rounded up to the next clip: 700000 ms is about 11.7 minutes,
		// above 10, so the 15-minute clip plays; anything over 20 minutes uses the 24-hour clip.
		float nextLifeMinutes = (timeToNextLife / 1000) / 60;
		if (nextLifeMinutes > 20) {
			nextLifeSoundName = "M_VIES_24H_M_1";
		} else if (nextLifeMinutes > 15) {
			nextLifeSoundName = "M_VIES_20MIN_M_1";
		} else if (nextLifeMinutes > 10) {
			nextLifeSoundName = "M_VIES_15MIN_M_1";
		} else if (nextLifeMinutes > 5) {
			nextLifeSoundName = "M_VIES_10MIN_M_1";
		} else if (nextLifeMinutes > 1) {
			nextLifeSoundName = "M_VIES_5MIN_M_1";
		} else {
			nextLifeSoundName = "M_VIES_1MIN_M_1";
		}

		s3 = AudioManager.instance.getSoundByName (nextLifeSoundName);
		if (s3 != null) {
			len = s3.audioClip.length;
			s3.playOneShot (game.audioSFX);
			startTime = Time.time;
			while (Time.time - startTime < len) {
				yield return null;
			}
		}
	}

	/// <summary>
	/// Fires the hero's death callback with this GameOver when the validated checkpoint is the one
	/// this object refers to.
	/// </summary>
	private void OnCheckPointValidation (CheckPoint c) {
		if (this.checkpoint == c) {
			if (Hero.current.OnDeath != null) {
				Hero.current.OnDeath (this);
			}
		}
	}

	private IEnumerator WaitForDeathSound () {
		float len = 0;

		float startTime = Time.time;

		Sound s1 = AudioManager.instance.getSoundByName (this.startSound);
		if (s1 != null) {
			// The environment fades in 1 second when cutEnvironment is set, otherwise over the
			// start clip's length; without a start clip the previous envFadeOutDuration, initially
			// 0, is used.
			if (this.cutEnvironment) {
				this.envFadeOutDuration = 1;
			} else {
				this.envFadeOutDuration = s1.audioClip.length;
			}
		}

		Hero.current.MuteEnvironmental (true, this.envFadeOutDuration);

		if (s1 != null) {
			len = s1.audioClip.length;
			s1.playOneShot (this.game.audioSFX);
			startTime = Time.time;
			while (Time.time - startTime < len) {
				yield return null;
			}
		}

		Sound s3 = AudioManager.instance.getSoundByName (this.louiseSound);
		if (s3 != null) {
			// Waiting 2 seconds less than the clip lets the end jingle start over its tail; a clip
			// shorter than 2 seconds is not waited on.
			len = s3.audioClip.length - 2;
			s3.playOneShot (this.game.audioSFX);
			startTime = Time.time;
			while (Time.time - startTime < len) {
				yield return null;
			}
		}

		Sound s2 = AudioManager.instance.getSoundByName (this.endSound);
		if (s2 != null) {
			len = s2.audioClip.length;
			s2.playOneShot (this.game.audioSFX);
			startTime = Time.time;
			while (Time.time - startTime < len) {
				yield return null;
			}
		}

		yield return null;
	}
}
