// Stand-in for Unity's Rect (the engine is not available here): only keeps its values.
namespace UnityEngine
{
	public struct Rect
	{
		internal float x;
		internal float y;
		internal float width;
		internal float height;

		public Rect(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}
	}
}
