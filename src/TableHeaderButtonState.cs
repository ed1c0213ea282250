namespace torneTec.Visualization.PropertyGrid
{
	/// <summary>
	/// State of a button in a table header.
	/// </summary>
	internal enum TableHeaderButtonState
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
