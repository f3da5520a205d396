using UnityEngine;

/*
 * CinematicTrigger handle the actual cinematic things.
 * Just create an empty gameobject and add the CinematicTrigger script to it and it's done.
 */
public class CinematicTrigger : MonoBehaviour {
	
	/// <summary>
	/// Matched against the root object's name of the touching collider.
	/// </summary>
	public string[] triggerGONames = new string[] {  "Main Camera" };
	
	public bool muteOtherSounds = true;
	
	public bool triggerOnce = true;
	
	public GameStates backState = GameStates.Explore;
	
	public float fadeOutDuration = 2;
	public bool fadeOut = true;

	public float durationOffset = 0f;

	public bool checkpointUnlock = true;

	public bool playIntroSound = true;
	public string introName = "cine_intro";
	public bool playOutroSound = true;
	public string outroName = "cine_outro";

	public string soundName;
	
	[Range(0f, 1f)]
	public float soundVolume;

	[HideInInspector]
	public bool canTrigger;

	private bool	triggered;

	protected GameController game;
	
	public float envFadeOut = 0f;
	public float envFadeIn = 0f;

	public bool triggerByCheckpoint = false;
	public CheckPoint checkpointTrigger;

	public bool donePlaying = false;

	public float startDelay = 0;
	public float afterDelay = 0;
	// Callback for Unity
	private void Start ()
	{
		game = GameController.current;

		// Requires checkpointTrigger to be assigned when triggerByCheckpoint is set.
		if(triggerByCheckpoint)
			checkpointTrigger.RegisterGameObject(gameObject);

		// With checkpointUnlock, the zone stays inert until an OnCheckPointEnd message arrives.
		if(checkpointUnlock)
			canTrigger = false;
		else
			OnCheckPointEnd();
	}

	// Callback from a registered checkpoint
	private void OnCheckPointValidation (CheckPoint c)
	{
		if(triggerByCheckpoint && c == checkpointTrigger)
		{
			canTrigger = false;
			StartCinematic();
		}
	}

	// Callback for Unity: touch trigger
	private void OnTriggerEnter (Collider collider)
	{
		if(!canTrigger)
			return;

		if(triggerByCheckpoint)
			return;

		if (System.Array.IndexOf(triggerGONames, collider.transform.root.gameObject.name) == -1)
			return;

		if(!triggered)
			StartCinematic();
	}

	// Callback for Unity: touch trigger
	private void OnTriggerExit (Collider collider)
	{
		if(!canTrigger)
			return;

		if(triggerByCheckpoint)
			return;

		if (System.Array.IndexOf(triggerGONames, collider.transform.root.gameObject.name) == -1)
			return;
		
		// Leaving clears the flag, but canTrigger stays false after a start, so re-entry has no
		// effect until OnCheckPointEnd.
		triggered = false;
	}
	
	// Callback for Unity: from Stateflow
	private void OnCheckPointEnd ()
	{
		canTrigger = true;
	}
	
	private void StartCinematic ()
	{
		triggered = true;
		canTrigger = false;

		// Use static variables for other environment scripts to select the desired state
		Cinematic.soundName = soundName;
		Cinematic.soundVolume = soundVolume;
		Cinematic.backState = backState;
		Cinematic.fadeOutDuration = fadeOutDuration;
		Cinematic.fadeOut = fadeOut;
		Cinematic.durationOffset = durationOffset;
		Cinematic.muteEnvironmental = muteOtherSounds;
		Cinematic.envFadeIn = envFadeIn;
		Cinematic.envFadeOut = envFadeOut;

		// The state settings must all be written before the state switch, since the cinematic
		// state reads them.
		Cinematic.cinematicTrigger = this;

		// Go to new state

		Cinematic.doNextCinematic = true;
		// Changing state last starts the cinematic with the values above.
		game.state = GameStates.Cinematic;
	}

	public void OnDone() {
		donePlaying = true;
		// Disabling colliders and renderers leaves the object alive for the checkpoint callbacks.
		foreach(Collider c in GetComponents<Collider>()) 
			c.enabled = false;
		foreach(Renderer r in GetComponents<Renderer>()) 
			r.enabled = false;
	}
}
