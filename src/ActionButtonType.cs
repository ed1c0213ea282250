namespace torneTec.Visualization.PropertyGrid
{
	/// <summary>
	/// How a bool property shown as a push button behaves.
	/// </summary>
	public enum ActionButtonType
	{
		/// <summary>
		/// Each click toggles the value; the button stays pressed while the value is <c>true</c>.
		/// </summary>
		Switch,

		/// <summary>
		/// Each click toggles the value; the button is only pressed while it is held down.
		/// </summary>
		Trigger,
	}
}
