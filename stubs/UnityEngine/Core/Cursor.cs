// Stand-in for Unity's Cursor (the engine is not available here): only keeps the value.
namespace UnityEngine
{
	public static class Cursor
	{
		public static bool visible { get; set; } = true;
	}
}
