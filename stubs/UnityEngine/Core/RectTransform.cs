// Stand-in for Unity's RectTransform (the engine is not available here): a Transform with nothing more.
namespace UnityEngine
{
	public class RectTransform : Transform
	{
	}
}
