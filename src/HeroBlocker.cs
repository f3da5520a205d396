/*
 * While enabled, blocks the hero's forward movement and turning through GameController flags. On
 * disable it puts the flags back, either to the values saved on enable or to valuesOnDisable for
 * both.
 */
using UnityEngine;

public class HeroBlocker : MonoBehaviour {

	public bool blockMovement = true;
	public bool blockRotation = true;
	public bool valuesOnDisable = true;
	public bool oldValuesOnDisable = false;

	private bool oldAllowMoveStraight = false;
	private bool oldAllowMoveTurn = false;
	private GameController game;

	private void Awake () {
		this.game = GameController.current;
	}

	private void OnEnable () {
		// Captured before blocking so that oldValuesOnDisable can restore them.
		this.oldAllowMoveStraight = this.game.allowMoveStraight;
		this.oldAllowMoveTurn = this.game.allowMoveTurn;

		this.game.allowMoveStraight = !this.blockMovement;
		this.game.allowMoveTurn = !this.blockRotation;
	}

	private void OnDisable () {
		if (this.oldValuesOnDisable) {
			this.game.allowMoveStraight = this.oldAllowMoveStraight;
			this.game.allowMoveTurn = this.oldAllowMoveTurn;
		} else {
			this.game.allowMoveStraight = this.valuesOnDisable;
			this.game.allowMoveTurn = this.valuesOnDisable;
		}
	}

}
