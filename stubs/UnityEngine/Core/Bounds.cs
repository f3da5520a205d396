// Stand-in for Unity's Bounds (the engine is not available here): an axis-aligned box.
namespace UnityEngine
{
	public struct Bounds
	{
		internal Vector3 center;
		Vector3 boxSize;

		internal Bounds(Vector3 center, Vector3 size)
		{
			this.center = center;
			boxSize = size;
		}

		public Vector3 size { get { return boxSize; } }

		public Vector3 min { get { return center - boxSize * 0.5f; } }
		internal Vector3 max { get { return center + boxSize * 0.5f; } }
	}
}
