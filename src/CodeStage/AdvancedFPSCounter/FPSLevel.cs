namespace CodeStage.AdvancedFPSCounter
{
	/// <summary>
	/// Enum that describes current FPS level.
	/// </summary>
	public enum FPSLevel : byte
	{
		/// <summary>
		/// Normal FPS.
		/// </summary>
		Normal,
		/// <summary>
		/// Low FPS.
		/// </summary>
		Warning,
		/// <summary>
		/// Dangerously low FPS.
		/// </summary>
		Critical
	}
}
