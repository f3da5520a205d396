// Stand-in for Unity's Time (the engine is not available here): simulated, one fixed step a frame.
namespace UnityEngine
{
	public static class Time
	{
		internal static double now;

		public static float time { get { return (float)now; } }
		public static float deltaTime { get { return Engine.fixedStep; } }
		public static float realtimeSinceStartup { get { return (float)now; } }
	}
}
