using UnityEngine;

/// <summary>
/// The state of the menus: the hero stands still, the axes give ATTACK_* actions to steer the menu and the
/// meta controls are on, until the state is left.
/// </summary>
public class Menu : GameState {

	public override void Initialize ()
	{
		game.StopControl(false);
		game.input.attackMode = true;

		game.input.SetupMetaControls();
	}

	public override void Destroy()
	{
		game.input.attackMode = false;
	}
}
