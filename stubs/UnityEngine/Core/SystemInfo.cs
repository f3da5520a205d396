// Stand-in for Unity's SystemInfo (the engine is not available here): fixed values, so runs repeat.
namespace UnityEngine
{
	public static class SystemInfo
	{
		public static string deviceModel { get { return "Desktop PC"; } }
		public static string operatingSystem { get { return "Windows"; } }
	}
}
