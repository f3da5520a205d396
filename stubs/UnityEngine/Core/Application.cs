// Stand-in for Unity's Application (the engine is not available here): a desktop player driven by Engine.
namespace UnityEngine
{
	public static class Application
	{
		public static bool runInBackground { get; set; }
		public static int targetFrameRate { get; set; }

		public static SystemLanguage systemLanguage { get { return Engine.systemLanguage; } }
		public static string persistentDataPath { get { return Engine.persistentDataPath; } }
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static RuntimePlatform platform { get { return RuntimePlatform.WindowsPlayer; } }

		public static void LoadLevel(string name)
		{
			Engine.LoadScene(name);
		}

		public static void LoadLevel(int index)
		{
			Engine.LoadScene(index);
		}

		public static void Quit()
		{
			Engine.Print("Application.Quit");
			Engine.quitRequested = true;
			// The player destroys every object as it quits: their OnDisable and OnDestroy run at the end of the frame.
			foreach (GameObject g in Engine.objects)
			{
				if ((object)g.transform.parentT == null)
					Engine.QueueDestroy(g);
			}
		}

		public static void OpenURL(string url)
		{
			Engine.Print("OpenURL " + url);
		}

		internal static void Reset()
		{
			runInBackground = false;
			targetFrameRate = 0;
		}
	}

	public enum RuntimePlatform
	{
		OSXEditor,
		OSXPlayer,
		WindowsEditor,
		WindowsPlayer,
		Android,
		IPhonePlayer
	}

	public enum SystemLanguage
	{
		English,
		French
	}
}
