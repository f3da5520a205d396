// Stand-in for HedgehogTeam's EasyTouch and EasyTouch Controls (no touch screen here): the touch count comes from the stand-in's Input.
using UnityEngine;

public class EasyTouch : MonoBehaviour
{
	public static int GetTouchCount()
	{
		return Input.touchCount;
	}
}

public class ETCJoystick : MonoBehaviour
{
	public bool activated { get; set; } = true;
}

public class Gesture
{
	public Vector2 position;
	public float deltaPinch;
	public float deltaTime;
}
