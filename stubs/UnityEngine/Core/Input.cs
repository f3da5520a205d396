// Stand-in for Unity's Input, Touch and TouchPhase (the engine is not available here): the host sets the state.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static readonly HashSet<string> held = new HashSet<string>();
		static readonly HashSet<string> pendingDown = new HashSet<string>();
		static readonly HashSet<string> pendingUp = new HashSet<string>();
		static readonly HashSet<string> down = new HashSet<string>();
		static readonly HashSet<string> up = new HashSet<string>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		static Touch[] pendingTouches = new Touch[0];
		static Touch[] touches = new Touch[0];

		public static bool simulateMouseWithTouches { get; set; }

		public static int touchCount { get { return touches.Length; } }

		public static Touch GetTouch(int index)
		{
			return touches[index];
		}

		public static bool GetButtonDown(string buttonName)
		{
			// A button name never set gives false here; Unity throws for a button that is not set
			// up.
			return down.Contains(buttonName);
		}

		public static bool GetButtonUp(string buttonName)
		{
			return up.Contains(buttonName);
		}

		public static float GetAxis(string axisName)
		{
			float v;
			// An axis never set gives 0 and a set value comes back unchanged, unlike Unity, which
			// throws for an axis that is not set up and smooths keyboard axes.
			return axes.TryGetValue(axisName, out v) ? v : 0f;
		}

		internal static void SetButton(string name, bool isDown)
		{
			if (isDown && held.Add(name))
				pendingDown.Add(name);
			else if (!isDown && held.Remove(name))
				pendingUp.Add(name);
		}

		internal static void SetAxis(string name, float value)
		{
			axes[name] = value;
		}

		internal static void SetTouches(Touch[] t)
		{
			pendingTouches = t == null ? new Touch[0] : (Touch[])t.Clone();
		}

		// Start of a frame: the changes made by the host since the last frame become this frame's edges.
		internal static void NextFrame()
		{
			down.Clear();
			up.Clear();
			down.UnionWith(pendingDown);
			up.UnionWith(pendingUp);
			pendingDown.Clear();
			pendingUp.Clear();
			touches = pendingTouches;
			pendingTouches = new Touch[0];
		}

		internal static void Reset()
		{
			held.Clear();
			pendingDown.Clear();
			pendingUp.Clear();
			down.Clear();
			up.Clear();
			axes.Clear();
			pendingTouches = new Touch[0];
			touches = new Touch[0];
			simulateMouseWithTouches = false;
		}
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}
}
