/*
 * Runs sword combat as a game state. Initialize saves input and Louise state and starts heartbeat
 * and breathing coroutines paced by the hero's hit points. If the static combatQueue is set, it
 * also starts it and listens for its completion, which returns the game to Explore. Update turns
 * each frame's input into shield filtering, pushbacks, ripostes and directional strikes checked
 * against the queue's current step and direction. Destroy undoes Initialize's changes,
 * unsubscribes from the queue, stops the combat system and coroutines, and silences the shared
 * effects source.
 */
using UnityEngine;
using System.Collections;

public class Combat : GameState {
	protected GameObject hero;
	protected IEnumerator beatingHeartIE, breathIE;	

	public static EnemyCombatQueue combatQueue = null;	

	/// <summary>
	/// One-shot callback: onQueueComplete invokes it and then clears it.
	/// </summary>
	public static System.Action onCombatComplete = null;

	public bool oldInputAttackMode;

	protected Color combatColor = new Color(1f, 0.2f, 0f);
	protected Color protectColor = Color.green;	

	HeroCombatSlot slot;
	CombatDirection dir;
	string soundname;
	string soundNameSuffix;
	bool canHit = false;
	bool watchful = false;
	float swordHitDelay = 0.2f;

	protected bool _protectionActive;

	/// <summary>
	/// Read when a Combat is constructed, so HeroCombatSlot.slots must already hold a NORTH slot.
	/// </summary>
	float defaultSlotsVolume = HeroCombatSlot.slots[CombatDirection.NORTH].audioSource.volume;
	float environmentalCutoffModifier = 0.4f;

	public override void Initialize ()
	{
		base.Initialize ();

		game.input.SetupBlakeControls();
		game.StopControl (false);

		Louise.current.currentState = Louise.States.Idle;
		// Paired with the decrement in Destroy.
		Louise.current.stateLock++;	

		Sound s = AudioManager.instance.getRandomSoundByCategory("sword_draw");
		if (s != null) {
			s.playOneShot(game.audioSourceSelf);			
		}		

		hero = Hero.current.gameObject;

		// Saved so Destroy can put the input's attack mode back.
		oldInputAttackMode = game.input.attackMode;
		game.input.attackMode = true;

		game.StartCoroutine(beatingHeartIE = BeatingHeartCoroutine());
		game.StartCoroutine(breathIE = BreathCoroutine());
		
		if (combatQueue != null) {
			GameController.current.analytics.SendEvent("game.combat", "name", combatQueue.name, "scene", SceneConfig.currentFullSceneName);
			CombatSystem.current.StartQueue(combatQueue);
			// Destroy removes this handler before stopping the combat system, so a later queue
			// cannot call back into a dead state.
			CombatSystem.current.currentQueue.onComplete += onQueueComplete;
		}		

		Hero.current.FilterON();
	}
	
	private void onQueueComplete() 
	{				
		// Only areas of type IN_TRIGGER lose their queue here; Destroy clears the area's queue in
		// every case.
		if (game.currentArea != null && game.currentArea.type == EventArea.EventAreaTypes.IN_TRIGGER) {
			game.currentArea.combatQueue = null;
		}

		if (onCombatComplete != null) {
			onCombatComplete();
			onCombatComplete = null;
		}

		game.state = GameStates.Explore;
	}
	
	public override void Update ()
	{
		if (GameController.current.input.hasDone(InputActionName.PROTECT) != null) {			
			Sound s = AudioManager.instance.getRandomSoundByCategory ("blake_shieldOff");
			if (s != null) {
				s.playOneShot(audioSelf);
			}
		}

		if (input.justDid(InputActionName.PROTECT) != null) {			
			Sound s = AudioManager.instance.getRandomSoundByCategory ("blake_shield");
			if (s != null) {
				s.playOneShot(audioSelf);
			}
		}
		
		// The property setter acts only on a change, so the mixer is not rewritten every frame.
		protectionActive = (input.isDoing(InputActionName.PROTECT) != null);

		// DRAW leaves combat only while no combat system is running; META_1 reaches the main menu
		// either way.
		if (!CombatSystem.isRunning) {
			if (input.justDid(InputActionName.DRAW) != null) {
				game.state = GameStates.Explore;
				return;
			}
			else if (input.justDid(InputActionName.META_1) != null) {
				game.ReturnToMainMenu();
				return;
			}
		}
		else {
			if (input.justDid(InputActionName.META_1) != null) {
				game.ReturnToMainMenu();
				return;
			}
		}

		if (input.justDid(InputActionName.PUSHAWAY) != null) {			
			AudioSource src = audioSelf;

			//This prevents pushback sound from overriding attack sound
			if (CombatSystem.isRunning &&
			    CombatSystem.current.currentQueue != null &&
			    CombatSystem.current.currentQueue.currentCombatQueueElement != null &&
			    CombatSystem.current.currentQueue.currentCombatQueueElement.direction != CombatDirection.MENUVOICE &&
			    CombatSystem.current.currentQueue.currentCombatQueueElement.direction != CombatDirection.HIT_DIRECTION &&
			    CombatSystem.current.currentQueue.currentCombatQueueElement.direction != CombatDirection.SOUTH)
				src = HeroCombatSlot.slots[CombatSystem.current.currentQueue.currentCombatQueueElement.direction].audioSource2;

			// A pushback during an enemy ATTACK step repels the enemy and returns with the hit
			// sound, skipping the plain pushback sound below.
			if (CombatSystem.isRunning && CombatSystem.current.currentQueue.currentCombatStepType == CombatSequenceStepType.ATTACK) {
				CombatSystem.current.currentQueue.PushBackCurrentEnemy();

				Sound s = AudioManager.instance.getRandomSoundByCategory("blake_pushback_hit");
				if (s != null) {
					s.playOneShot(src);
				}
				return;
			}
			//If pushback is used during enemy idle, riposte.
			else if (CombatSystem.isRunning && CombatSystem.current.currentQueue.currentCombatStepType == CombatSequenceStepType.WATCHFUL && CombatSystem.current.currentQueue.canRiposte()) {
				CombatSystem.current.currentQueue.RiposteAgainstPushback();
			}
			
			Sound sound = AudioManager.instance.getRandomSoundByCategory("blake_pushback");
			if (sound != null) {
				sound.playOneShot(src);
			}
			return;
		}

		// Each attack input picks a hero slot, a direction and a sound suffix. For example,
		// ATTACK_RIGHT gives slot2, EAST and "sword_swing_right". Without any attack input the
		// frame ends here.
		if (input.justDid(InputActionName.ATTACK_LEFT) != null) {			
			slot = Hero.current.slot4;

			dir = CombatDirection.WEST;
			soundNameSuffix = "_left";
		} 
		else if (input.justDid(InputActionName.ATTACK_RIGHT) != null) {			
			slot = Hero.current.slot2;

			dir = CombatDirection.EAST;
			soundNameSuffix = "_right";
		}
		else if (input.justDid(InputActionName.ATTACK_FRONT) != null) {
			slot = Hero.current.slot1;

			dir = CombatDirection.NORTH;			
			soundNameSuffix = "_front";
		}
		else if (input.justDid(InputActionName.ATTACK_BEHIND) != null) {
			slot = Hero.current.slot3;
			dir = CombatDirection.SOUTH;
			soundNameSuffix = "_rear";
		}
		else {
			return;
		}

		soundname = "sword_swing" + soundNameSuffix;

		canHit = false;
		if (CombatSystem.isRunning && CombatSystem.current != null && CombatSystem.current.currentQueue != null) {
			// A queue waiting on HIT_DIRECTION or MENUVOICE adopts the pressed direction, so the
			// direction check below passes for any attack.
			if (CombatSystem.current.currentQueue.currentCombatDirection == CombatDirection.HIT_DIRECTION
					|| CombatSystem.current.currentQueue.currentCombatDirection == CombatDirection.MENUVOICE) {
				CombatSystem.current.currentQueue.currentCombatDirection = dir;
			}

			if (CombatSystem.current.currentQueue.currentCombatStepType != CombatSequenceStepType.NONE) {
				// A strike counts during ARM once its delay has passed, and during any ATTACK or
				// PUSHBACK step.
				canHit = (CombatSystem.current.currentQueue.currentCombatStepType == CombatSequenceStepType.ARM && CombatSystem.current.currentQueue.isStepDelayDone)
					|| CombatSystem.current.currentQueue.currentCombatStepType == CombatSequenceStepType.ATTACK
					|| CombatSystem.current.currentQueue.currentCombatStepType == CombatSequenceStepType.PUSHBACK;
			}

			//If current step is WATCHFUL, and current element has watchful, and step delay is done
			watchful = (CombatSystem.current.currentQueue.currentCombatStepType == CombatSequenceStepType.WATCHFUL && CombatSystem.current.currentQueue.canRiposte() && CombatSystem.current.currentQueue.isStepDelayDone);
		}
		
		// Strikes only register in the queue's current direction. The hit sound replaces the swing
		// only for a clean hit on an unprotected enemy while Blake is not already attacking. A
		// riposte also hits, after swordHitDelay.
		if (CombatSystem.current != null && CombatSystem.current.currentQueue != null && CombatSystem.current.currentQueue.currentCombatDirection == dir) {
			if (canHit && !watchful && !CombatSystem.current.currentQueue.isEnemyProtected() && !CombatSystem.current.blakeAttacking) {
				soundname = "blake_hit";
			}

			if (canHit || watchful)
				CombatSystem.current.HitCurrentEnemy(swordHitDelay);
		}

		Sound swingSound = AudioManager.instance.getRandomSoundByCategory(soundname);
		if (swingSound != null) {
			swingSound.playOneShot(slot.audioSource2);
		}

		return;
	}
	
	/// <summary>
	/// The first beat plays at once because delay starts at 0. Lerp maps the hp ratio to the gap
	/// between beats: full hp gives 1.3 s, zero gives 0.5 s, and half hp gives 0.5 + 0.8 × 0.5 =
	/// 0.9 s.
	/// </summary>
	IEnumerator BeatingHeartCoroutine(){
		float timer = 0, delay = 0;
		while(true){						
			if(timer >= delay){
				Sound s = AudioManager.instance.getRandomSoundByCategory("heartbeat");
				if (s != null) {
					s.playOneShot(game.audioSFX);
				}
				
				delay = Mathf.Lerp(.5f, 1.3f, (float)game.gameData.stats.hp/Hero.current.heroDefaultStats.hp);
				timer = 0;
			}
			timer+= Time.deltaTime;
			yield return null;
		}	
	}	

	/// <summary>
	/// Ends once hp climbs back to full after having been lower.
	/// </summary>
	IEnumerator BreathCoroutine(){
		float timer = 0, delay = 0;
		float hp = (float)game.gameData.stats.hp/Hero.current.heroDefaultStats.hp;
		float previousHp = hp;
		Sound s = null;
		while(true){
			hp = (float)game.gameData.stats.hp/Hero.current.heroDefaultStats.hp;
			
			if(hp == 1 && previousHp < 1) 
				break;

			// A change in hp cuts the sound playing on audioSFX and zeroes delay, so a breath for
			// the new hp plays on this frame. previousHp only advances once a breath sound has
			// been found.
			if (previousHp != hp && s != null) {
				game.audioSFX.Stop();
				delay = 0;
				previousHp = hp;
			}

			if(timer >= delay){
				
				// Example: a ratio of 0.45 picks breath_medium. Above 0.9 no category is looked
				// up, so s keeps its last sound. When s is null, the loop retries after 1 s.
				if(hp <= .3f)
					s = AudioManager.instance.getRandomSoundByCategory("breath_hard");
				else if(hp <= .6f)
					s = AudioManager.instance.getRandomSoundByCategory("breath_medium");
				else if(hp <= .9f)
					s = AudioManager.instance.getRandomSoundByCategory("breath_soft");

				if(s != null) {
					s.playOneShot(game.audioSFX);
					delay = s.audioClip.length;
				}
				else{
					delay = 1;
				}

				timer = 0;
			}
			timer+= Time.deltaTime;
			yield return null;
		}
	}	

	/// <summary>
	/// Shielding puts the combat cutoff at ON and the environment cutoff at 40% of ON, muffling
	/// surroundings more than combat. Releasing restores combat to OFF and the environment to ON.
	/// </summary>
	public bool protectionActive{
		get { return _protectionActive; }
		
		set{ 
			if(value == _protectionActive)
				return;
			
			_protectionActive = value; 

			if(_protectionActive){
				Hero.current.masterMix.SetFloat("CombatCutoff", LowPassFrequencies.ON);
				Hero.current.masterMix.SetFloat("EnvironmentCutoff", LowPassFrequencies.ON * environmentalCutoffModifier);
			}			
			else{
				Hero.current.masterMix.SetFloat("CombatCutoff", LowPassFrequencies.OFF);
				Hero.current.masterMix.SetFloat("EnvironmentCutoff", LowPassFrequencies.ON);
			}
		}
	}

	public override void Destroy()
	{		
		if (Louise.current)
			Louise.current.stateLock--;

		game.input.attackMode = oldInputAttackMode;
		// Re-evaluated from live input before combat's cutoff is forced OFF on the next line.
		protectionActive = (input.isDoing(InputActionName.PROTECT) != null);
		Hero.current.masterMix.SetFloat("CombatCutoff", LowPassFrequencies.OFF);

		Hero.current.FilterOFF();

		// The static queue is cleared only when an area is current.
		if (game.currentArea) {
			game.currentArea.combatQueue = null;
			combatQueue = null;
		}

		Sound s = AudioManager.instance.getRandomSoundByCategory("sword_back");
		if (s != null) {
			s.playOneShot(game.audioSourceSelf);
		}	

		if (CombatSystem.current != null) {
			if (CombatSystem.current.currentQueue != null) {
				CombatSystem.current.currentQueue.onComplete -= onQueueComplete;
			}

			CombatSystem.current.Stop();
		}			

		if (beatingHeartIE != null) game.StopCoroutine(beatingHeartIE);
		if (breathIE != null) game.StopCoroutine(breathIE);

		// Silences any heartbeat or breath still sounding after their coroutines stop.
		game.audioSFX.Stop();
	}
}
