/*
 * Plays a scripted audio cutscene as a game state, configured through static fields that must be
 * set beforehand, cinematicTrigger included. Initialize either falls straight back to backState or
 * starts CinematicCoroutine, which freezes movement and Louise and optionally fades environmental
 * sound out. It then waits the trigger's start delay, holds for the clip length plus
 * durationOffset and waits the after delay. Finally it calls End, waits out the environmental
 * fade-in, plays the outro and returns to backState. META_1 in Update and Destroy both cut this
 * short through forceStop.
 */
using UnityEngine;
using System.Collections;

public class Cinematic : GameState {
	/// <summary>
	/// When false, Initialize skips the cutscene; forceStop clears it, and it stays false until
	/// assigned again.
	/// </summary>
	public static bool doNextCinematic = true;
	public static string soundName = "epic_orchestra";
	public static GameStates backState = GameStates.Explore;

	[HideInInspector]
	public static bool fadeOut;
	[HideInInspector]
	public static float fadeOutDuration = 2f;

	public static float soundVolume = 1f;		

	public static bool muteEnvironmental = true;
	public static float envFadeIn = 0f;
	public static float envFadeOut = 0f;

	public static float durationOffset = 0f;

	public static CinematicTrigger cinematicTrigger;
	public static bool destroyCinematicTrigger = false;

	protected bool bypassReverbZones, bypassEffects;

	protected float clipTime;
	protected float stateTime;

	System.Collections.IEnumerator cinematicCoroutineRef = null;

	bool allowMovement;
	bool didEnd;
	bool doUpdate = true;
	bool destroyed = false;

	public override void Initialize ()
	{		
		game.StopControl(false);

		if (!doNextCinematic) {
			game.state = backState;
			return;
		}			

		game.StartCoroutine(cinematicCoroutineRef = CinematicCoroutine());

		return;
	}

	System.Collections.IEnumerator CinematicCoroutine() {
		// Reads the trigger without a null check, so cinematicTrigger must be set before the
		// coroutine runs.
		float startDelay = cinematicTrigger.startDelay;
		float afterDelay = cinematicTrigger.afterDelay;

		// The previous flag is saved so both the normal ending and forceStop can restore it.
		allowMovement = game.allowMovement;
		game.allowMovement = false;

		GAnalytics.gua.sendAppScreenHit("cinematic-"+soundName);
		GameController.current.analytics.SendEvent("game.cinematic", "name", soundName, "scene", SceneConfig.currentFullSceneName);

		yield return null;

		playIntro();

		Louise.current.currentState = Louise.States.Idle;
		// Released once by End, whichever path reaches it first.
		Louise.current.stateLock++;

		if (muteEnvironmental)
			Hero.current.MuteEnvironmental(true, envFadeOut);

		if (muteEnvironmental && envFadeOut != 0) {
			float envFadeOutStartTime = Time.time;
			while ((Time.time - envFadeOutStartTime) <= envFadeOut){
				yield return true;
			}
		}

		float beginTime = Time.time;
		while ((Time.time - beginTime) <= startDelay) {
			yield return null;
		}

		Sound s = AudioManager.instance.getSoundByName(soundName);
		if (s != null) {
			game.audioCinematic.Stop();
			s.playOneShot(game.audioCinematic, soundVolume);
			clipTime = s.m_clip.audioClip.length;
		} 
		else {
			game.state = backState;
		}

		float startTime = Time.time;

		// Example: a 12 s clip with durationOffset 1.5 holds the cutscene for 13.5 s.
		stateTime = clipTime + durationOffset;

		if (envFadeIn + envFadeOut >= stateTime)
			Debug.LogWarning("[Cinematic] warning, envFadeIn + envFadeOut > cinematic time + duration offset");

		while ((Time.time - startTime) <= stateTime) {
			yield return true;
		}		

		beginTime = Time.time;
		while ((Time.time - beginTime) <= afterDelay) {
			yield return null;
		}

		// End starts the environmental unmute with envFadeIn as its duration; the loop below only
		// waits for it to finish.
		End();

		if (muteEnvironmental && envFadeIn != 0) {
			float envFadeInStartTime = Time.time;
			while ((Time.time - envFadeInStartTime) <= envFadeIn){
				yield return true;
			}		
		}

		playOutro();

		game.allowMovement = allowMovement;
		game.state = backState;

		yield return null;
	}

	public void playIntro() {
		if (cinematicTrigger != null && cinematicTrigger.playIntroSound && cinematicTrigger.introName != null) {
			Sound s = AudioManager.instance.getSoundByName(cinematicTrigger.introName);
			if (s != null)
				s.playOneShot(game.audioSFX);
		}
	}

	public void playOutro() {
		if (cinematicTrigger != null && cinematicTrigger.playOutroSound && cinematicTrigger.outroName != null) {
			Sound s = AudioManager.instance.getSoundByName(cinematicTrigger.outroName);
			if (s != null)
				s.playOneShot(game.audioCinematic);
		}
	}

	public override void Update()
	{
		base.Update();

		if (!doUpdate)
			return;
		
		if (game.input.justDid(InputActionName.META_1) != null) {		
			doUpdate = false;

			forceStop();

			game.ReturnToMainMenu();
		}
	}

	/// <summary>
	/// didEnd makes this run once even when the coroutine and forceStop both call it; forced
	/// unmutes with no fade.
	/// </summary>
	public void End(bool forced = false) {
		if (didEnd)
			return;

		if (Louise.current)
			Louise.current.stateLock--;

		if (muteEnvironmental)
			Hero.current.MuteEnvironmental(false, forced ? 0f : envFadeIn);

		didEnd = true;
	}

	/// <summary>
	/// Marks the state destroyed so Destroy does not repeat this teardown.
	/// </summary>
	public void forceStop(bool isDestroy = false) {
		if (cinematicCoroutineRef != null) {
			game.StopCoroutine(cinematicCoroutineRef);
			// Restores the movement flag that the stopped coroutine saved.
			game.allowMovement = allowMovement;
		}

		End(true);
		doNextCinematic = false;

		if (cinematicTrigger != null) {
			cinematicTrigger.OnDone();
			cinematicTrigger = null;
		}

		destroyed = true;
	}

	public override void Destroy()
	{
		if (!destroyed)
			forceStop(true);
	}
}
