// Stand-in for Unity's YieldInstruction, WaitForSeconds, WaitForEndOfFrame and AsyncOperation (the engine is not available here).
namespace UnityEngine
{
	public class YieldInstruction
	{
		// The scheduler resumes a coroutine that yielded this once it turns false.
		internal virtual bool keepWaiting { get { return false; } }
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }

		internal override bool keepWaiting { get { return !isDone; } }
	}
}
