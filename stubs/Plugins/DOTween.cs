// Stand-in for the DOTween plug-in's DG.Tweening namespace, which the game imports and does not call.
namespace DG.Tweening
{
	internal static class DOTweenPlaceholder
	{
	}
}
