namespace torneTec.Visualization.PropertyGrid
{
	/// <summary>
	/// A property shown by the grid, as passed to an <see cref="IGridCellEditingControlProvider"/>.
	/// </summary>
	public interface IPropertyHolder
	{
		/// <summary>
		/// Gets or sets the value of the property on the edited objects; null when they differ.
		/// </summary>
		object Value { get; set; }
	}
}
