/*
 * Handles free movement between fights. META_1 opens the main menu, DRAW switches to Combat and
 * TAP asks Louise for directions. Pushback and shield inputs play their sounds, and holding
 * PROTECT switches the environmental low-pass. Louise's state on entry is restored when the state
 * is destroyed.
 */
using UnityEngine;

public class Explore : GameState {

	protected Louise.States startLouiseState;
	protected bool _protectionActive;

	public override void Initialize ()
	{
		// Restored in Destroy, so changes made during exploration do not outlast the state.
		startLouiseState = Louise.current.currentState;

		game.input.SetupBlakeControls();
		game.ResetControls();
	}

	public override void Update() {
		if (input.justDid(InputActionName.META_1) != null) {
			game.ReturnToMainMenu();
			return;
		}

		if (input.justDid(InputActionName.DRAW) != null) {
			game.state = GameStates.Combat;
			return;
		}

		if (input.justDid(InputActionName.TAP) != null) {			
			Louise.current.GiveDirections();
		}

		if (input.justDid(InputActionName.PUSHAWAY) != null) {
			Sound s = AudioManager.instance.getRandomSoundByCategory("blake_pushback");
			if (s != null) {
				s.playOneShot(audioSelf);
			}
		}

		if (GameController.current.input.hasDone(InputActionName.PROTECT) != null) {			
			Sound s = AudioManager.instance.getRandomSoundByCategory("blake_shieldOff");
			if (s != null) {
				s.playOneShot(audioSelf);
			}
		}

		if (input.justDid(InputActionName.PROTECT) != null) {			
			Sound s = AudioManager.instance.getRandomSoundByCategory("blake_shield");
			if (s != null) {
				s.playOneShot(audioSelf);
			}
		}

		// The setter writes the mixer only when the value changes.
		protectionActive = (input.isDoing(InputActionName.PROTECT) != null);
	}

	/// <summary>
	/// Shielding sets the environment cutoff to ON, releasing it sets OFF. Combat's setter instead
	/// uses 40% of ON while shielding and ON on release.
	/// </summary>
	public bool protectionActive{
		get { return _protectionActive; }
		
		set{ 
			if(value == _protectionActive)
				return;
			
			_protectionActive = value; 
			
			if(_protectionActive){
				 Hero.current.masterMix.SetFloat("EnvironmentCutoff", LowPassFrequencies.ON);
			}
			else{
				 Hero.current.masterMix.SetFloat("EnvironmentCutoff", LowPassFrequencies.OFF);
			}
		}
	}

	public void OnFollowing() {

	}

	public override void Destroy()
	{
		// Re-evaluated on exit so the field matches the held input and the next state starts from
		// the mixer this setter leaves.
		protectionActive = (input.isDoing(InputActionName.PROTECT) != null);
		Louise.current.currentState = startLouiseState;
	}
}
