namespace CodeStage.AdvancedFPSCounter
{
	/// <summary>
	/// Targets which indicates different counter operation modes.
	/// </summary>
	public enum OperationMode : byte
	{
		/// <summary>
		/// Stop counter and hide UI.
		/// </summary>
		Disabled,
		/// <summary>
		/// Keep counter running in background and keep UI hidden.
		/// </summary>
		Background,
		/// <summary>
		/// Keep counter running in background and show UI.
		/// </summary>
		Normal
	}
}
