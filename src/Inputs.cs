/*
 * Defines a pooled record of one player input, plus two small mappings that tie named buttons and
 * axes to input action names.
 */
using System.Collections.Generic;
using UnityEngine;


/* Represents a player input.
 */
public class InputAction {

	public InputActionName name = InputActionName.NULL;
	public InputPhase phase;
	public float value;

	public int time;
	public float floatTime;
	private static List<InputAction> pool = new List<InputAction> ();

	public override string ToString () {
		return "[InputAction] name: " + this.name + " phase:" + this.phase + " value: " + this.value + " time: " + this.time;
	}

	/// <summary>
	/// Reuses the first pooled instance if there is one; a reused instance keeps its old field
	/// values, so callers must set every field they read.
	/// </summary>
	public static InputAction get () {
		if (InputAction.pool.Count > 0) {
			InputAction ret = InputAction.pool [0];
			InputAction.pool.Remove (ret);
			return ret;
		} else {
			return new InputAction ();
		}
	}

	/// <summary>
	/// Returns this instance to the pool; the caller must stop using it, since get can hand it out
	/// again.
	/// </summary>
	public void dispose () {
		InputAction.pool.Add (this);
	}

	public static void disposePool () {
		InputAction.pool.Clear ();
	}
}


// To Bind buttons to inputactions.
public class ButtonAction {
	public string buttonName;
	public InputActionName actionName;

	public ButtonAction (string buttonName, InputActionName actionName) {
		this.buttonName = buttonName;
		this.actionName = actionName;
	}
}

// To Bind axes to inputactions.
public class AxisAction {
	public string axisName;
	public InputActionName actionNameNegative;
	/// <summary>
	/// An axis maps its negative and positive directions to separate actions.
	/// </summary>
	public InputActionName actionNamePositive;
	public bool inverted;

	public AxisAction (string axisName, InputActionName actionNameNeg, InputActionName actionNamePos, bool inverted = false) {
		this.axisName = axisName;
		this.actionNameNegative = actionNameNeg;
		this.actionNamePositive = actionNamePos;
		this.inverted = inverted;
	}
}
