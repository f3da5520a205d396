// Stand-in for Unity's Canvas, Camera, Renderer, TrailRenderer, Material and Gizmos (nothing is drawn here): they only keep their values.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Canvas : Behaviour
	{
	}

	public class Camera : Behaviour
	{
		// A plain mapping, not a projection: 100 screen pixels make one world unit, the screen's
		// corner is the world's origin, and z is kept.
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return new Vector3(position.x / 100f, position.y / 100f, position.z);
		}
	}

	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class TrailRenderer : Renderer
	{
	}

	public class Material : Object
	{
		readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();

		public void SetTextureOffset(string name, Vector2 offset)
		{
			offsets[name] = offset;
		}

		public Vector2 GetTextureOffset(string name)
		{
			Vector2 offset;
			offsets.TryGetValue(name, out offset);
			return offset;
		}
	}

	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;

		public static void DrawLine(Vector3 from, Vector3 to)
		{
		}

		public static void DrawCube(Vector3 center, Vector3 size)
		{
		}
	}
}
