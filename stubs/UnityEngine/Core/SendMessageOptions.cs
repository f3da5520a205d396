// Stand-in for Unity's SendMessageOptions (the engine is not available here).
namespace UnityEngine
{
	public enum SendMessageOptions
	{
		DontRequireReceiver = 1
	}
}
