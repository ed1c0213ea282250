namespace torneTec.Visualization.PropertyGrid
{
	/// <summary>
	/// State of the drop-down button of a UITypeEditor cell.
	/// </summary>
	internal enum UIButtonState
	{
		/// <summary>
		/// Not hovered, not pressed.
		/// </summary>
		Normal,

		/// <summary>
		/// The mouse is over it.
		/// </summary>
		Hot,

		/// <summary>
		/// A mouse button is held down on it.
		/// </summary>
		Pressed,

		/// <summary>
		/// It cannot be used.
		/// </summary>
		Disabled,
	}
}
