/*
 * Component holding a name string for a wall object.
 */
using UnityEngine;

public class WallScript : MonoBehaviour {

    public string wallName;

}
