using UnityEngine;

/// <summary>
/// The state of no state: nothing is steered, nothing is played. The class name must match
/// GameStates.NULL, since GameController creates states by name.
/// </summary>
public class NULL : GameState {
}
