namespace CodeStage.AdvancedFPSCounter.Labels
{
	/// <summary>
	/// Different <see cref="UnityEngine.UI.Text"/> / <see cref="UnityEngine.RectTransform"/> helper anchor points.
	/// </summary>
	public enum LabelAnchor : byte
	{
		/// <summary>
		/// Set it to anchor text at top left.
		/// </summary>
		UpperLeft,
		/// <summary>
		/// Set it to anchor text at top right.
		/// </summary>
		UpperRight,
		/// <summary>
		/// Set it to anchor text at bottom left.
		/// </summary>
		LowerLeft,
		/// <summary>
		/// Set it to anchor text at bottom right.
		/// </summary>
		LowerRight,
		/// <summary>
		/// Set it to anchor text at center of the top side.
		/// </summary>
		UpperCenter,
		/// <summary>
		/// Set it to anchor text at center of the bottom side.
		/// </summary>
		LowerCenter
	}
}
