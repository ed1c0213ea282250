using System;

namespace torneTec.Visualization.PropertyGrid
{
	/// <summary>
	/// A list item that tells the grid to redraw its row.
	/// </summary>
	public interface INotifyListItemChanged
	{
		/// <summary>
		/// Occurs when the item has changed.
		/// </summary>
		event EventHandler ListItemChanged;
	}
}
