// Stand-in for Unity's immediate-mode GUI (nothing is drawn here): a button is pressed when the host clicks its label; labels are kept for the host to read.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class GUI
	{
		static readonly List<string> shown = new List<string>();
		static int shownFrame = -1;

		static GUI()
		{
			Engine.Resetting += () =>
			{
				shown.Clear();
				shownFrame = -1;
			};
		}

		// Host side: the labels of the latest frame that drew any, in the order drawn.
		public static IReadOnlyList<string> labels => shown;

		public static bool Button(Rect position, string text)
		{
			return Engine.ConsumeGUIClick(text);
		}

		public static void Label(Rect position, string text)
		{
			if (shownFrame != Engine.frameCount)
			{
				shown.Clear();
				shownFrame = Engine.frameCount;
			}
			shown.Add(text);
		}
	}
}
