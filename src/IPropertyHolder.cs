namespace torneTec.Visualization.PropertyGrid
{
	/// <summary>
	/// A property shown by the grid, as passed to an <see cref="IGridCellEditingControlProvider"/>.
	/// </summary>
	public interface IPropertyHolder
	{
	}
}
