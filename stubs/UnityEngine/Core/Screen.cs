// Stand-in for Unity's Screen and SleepTimeout (the engine is not available here): the host may set the size.
namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get; set; } = 1920;
		public static int height { get; set; } = 1080;
		public static float dpi { get; set; } = 96f;
		public static int sleepTimeout { get; set; }
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
	}
}
