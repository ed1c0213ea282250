namespace torneTec.Visualization.PropertyGrid
{
	/// <summary>
	/// An object that can be switched active and inactive from the grid.
	/// </summary>
	public interface IActivatable
	{
		/// <summary>
		/// Gets or sets a value indicating whether the object is active.
		/// </summary>
		bool IsActive { get; set; }

		/// <summary>
		/// Occurs when <see cref="IsActive"/> changes.
		/// </summary>
		event ActiveStateChangedEventHandler ActiveStateChanged;
	}
}
