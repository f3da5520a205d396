/*
 * Adds mass-independent angular acceleration about Z each physics step.
 */
using UnityEngine;

public class RollingRock : MonoBehaviour {

    public float rollTorque;
	void FixedUpdate () {
       this.GetComponent<Rigidbody>().AddTorque(0,0, rollTorque,ForceMode.Acceleration);
    }

}
