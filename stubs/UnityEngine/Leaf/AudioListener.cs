// Stand-in for Unity's AudioListener and AudioSettings (the engine is not available here): they only keep their values.
namespace UnityEngine
{
	public class AudioListener : Behaviour
	{
		static AudioListener()
		{
			Engine.Resetting += () => volume = 1f;
		}

		public static float volume { get; set; } = 1f;
	}

	public static class AudioSettings
	{
		public static int outputSampleRate { get; set; } = 48000;

		public static void GetDSPBufferSize(out int bufferLength, out int numBuffers)
		{
			bufferLength = 1024;
			numBuffers = 4;
		}
	}
}
