using System;

namespace torneTec.Visualization.PropertyGrid
{
	/// <summary>
	/// A table list that tells the grid to rebuild the table.
	/// </summary>
	public interface INotifyListChanged
	{
		/// <summary>
		/// Occurs when items were added, removed or moved.
		/// </summary>
		event EventHandler ListChanged;
	}
}
