// Stand-in for Unity's Debug (the engine is not available here): prints lines through Engine.Print.
namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message)
		{
			Engine.Print(Text(message));
		}

		public static void LogWarning(object message)
		{
			Engine.Print("warning: " + Text(message));
		}

		public static void LogError(object message)
		{
			Engine.Print("error: " + Text(message));
		}

		public static void DrawLine(Vector3 start, Vector3 end, Color color)
		{
		}

		static string Text(object message)
		{
			return message == null ? "Null" : message.ToString();
		}
	}
}
