// Stand-in for Unity's crash reporting (UnityEngine.CrashLog; nothing is sent anywhere): Init prints what it was given.
namespace UnityEngine.CrashLog
{
	public static class CrashReporting
	{
		public static void Init(string appId, string version, string userMetadata)
		{
			Engine.Print("crash reporting: init " + appId + " " + version + " " + userMetadata);
		}
	}
}
