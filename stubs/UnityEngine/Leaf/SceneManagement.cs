// Stand-in for Unity's UnityEngine.SceneManagement namespace, which the game imports and does not call.
namespace UnityEngine.SceneManagement
{
	internal static class SceneManagementPlaceholder
	{
	}
}
