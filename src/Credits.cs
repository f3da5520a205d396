/*
 * Waits for the scrolling credits and a credits dialogue in the scene to both finish, then returns
 * to the main menu. While menu mode is on, META_1 or ATTACK_FRONT returns early.
 */
using UnityEngine;

public class Credits : GameState {

	ScrollingCredits scrollingCredits;
	DialogueSequence dialogCredits;

	public override void Initialize ()
	{		
		game.StopControl(false);
		game.input.attackMode = true;

		game.input.SetupMetaControls();
	}
	
	public override void Update(){
		// Both lookups retry each frame until found, since either may appear after this state
		// starts.
		if (scrollingCredits == null) {
			scrollingCredits = ScrollingCredits.current;
			if (scrollingCredits == null)
				return;
		}

		if (dialogCredits == null) {
			GameObject dialogObject = GameObject.Find("Dialog credits");
			if (dialogObject != null)
				dialogCredits = dialogObject.GetComponent<DialogueSequence>();
			if (dialogCredits == null)
				return;
		}

		// The main menu is reached only once both the scroll and the dialogue report done.
		if (scrollingCredits.done && dialogCredits.isDone) {
			scrollingCredits = null;
			game.ReturnToMainMenu();
			return;
		}

		// Early-exit input is ignored unless menu mode is on.
		if (!game.menuMode)
			return;
		
		if (input.justDid(InputActionName.META_1) != null) {
			game.ReturnToMainMenu();
			return;
		}

		if (input.justDid(InputActionName.ATTACK_FRONT) != null) {
			game.ReturnToMainMenu();
			return;
		}			
	}

	public override void Destroy()
	{
		game.input.attackMode = false;
		GameController.current.menuMode = false;
	}
}
