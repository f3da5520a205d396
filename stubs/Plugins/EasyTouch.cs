// Stand-in for HedgehogTeam's EasyTouch and EasyTouch Controls (no touch screen here): the gestures are made from the stand-in's Input touches.
using System.Collections.Generic;
using UnityEngine;

public class EasyTouch : MonoBehaviour
{
	public delegate void GestureHandler(Gesture gesture);

	public static event GestureHandler On_TouchStart, On_TouchDown, On_TouchUp, On_TouchDown2Fingers, On_SimpleTap, On_DoubleTap, On_PinchIn, On_PinchOut;

	// A tap is a touch shorter than this that moves less than tapDistance; a second one within doubleTapTime is a double tap.
	const float tapTime = 0.3f, tapDistance = 20f, doubleTapTime = 0.3f;

	readonly Dictionary<int, float> touchStart = new Dictionary<int, float>();
	readonly Dictionary<int, Vector2> touchOrigin = new Dictionary<int, Vector2>();
	float lastTap = float.MinValue;
	float lastPinchDistance = -1f;

	static EasyTouch()
	{
		// Every handler is dropped when Engine resets, which the EasyTouch plug-in itself knows
		// nothing of.
		Engine.Resetting += () => On_TouchStart = On_TouchDown = On_TouchUp = On_TouchDown2Fingers = On_SimpleTap = On_DoubleTap = On_PinchIn = On_PinchOut = null;
	}

	public static int GetTouchCount()
	{
		return Input.touchCount;
	}

	void Update()
	{
		int down = 0;
		for (int i = 0; i < Input.touchCount; i++)
		{
			Touch t = Input.GetTouch(i);
			Gesture g = new Gesture { position = t.position, deltaTime = Time.deltaTime };
			if (t.phase == TouchPhase.Began)
			{
				touchStart[t.fingerId] = Time.time;
				touchOrigin[t.fingerId] = t.position;
				// A pinch's distance starts again when its fingers come down.
				lastPinchDistance = -1f;
				Raise(On_TouchStart, g);
			}
			if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
			{
				Raise(On_TouchUp, g);
				bool still = touchOrigin.ContainsKey(t.fingerId) && Vector2.Distance(touchOrigin[t.fingerId], t.position) < tapDistance;
				if (Input.touchCount == 1 && still && Time.time - touchStart[t.fingerId] < tapTime)
				{
					bool second = Time.time - lastTap < doubleTapTime;
					lastTap = second ? float.MinValue : Time.time;
					Raise(second ? On_DoubleTap : On_SimpleTap, g);
				}
			}
			else
			{
				down++;
			}
		}
		if (down == 1)
		{
			Raise(On_TouchDown, new Gesture { position = Input.GetTouch(0).position, deltaTime = Time.deltaTime });
		}
		if (down == 2)
		{
			float distance = Vector2.Distance(Input.GetTouch(0).position, Input.GetTouch(1).position);
			Gesture g = new Gesture { position = (Input.GetTouch(0).position + Input.GetTouch(1).position) * 0.5f, deltaTime = Time.deltaTime };
			Raise(On_TouchDown2Fingers, g);
			if (lastPinchDistance >= 0f && distance != lastPinchDistance)
			{
				g.deltaPinch = Mathf.Abs(distance - lastPinchDistance);
				Raise(distance < lastPinchDistance ? On_PinchIn : On_PinchOut, g);
			}
			lastPinchDistance = distance;
		}
		else
		{
			lastPinchDistance = -1f;
		}
	}

	static void Raise(GestureHandler handler, Gesture g)
	{
		if (handler != null)
		{
			handler(g);
		}
	}
}

public class ETCJoystick : MonoBehaviour
{
	public bool activated { get; set; } = true;
}

/// <summary>
/// Only position, deltaTime and deltaPinch are kept in this stub; EasyTouch's own Gesture also
/// carries fields such as fingerIndex and deltaPosition.
/// </summary>
public class Gesture
{
	public Vector2 position;
	public float deltaPinch;
	public float deltaTime;
}
