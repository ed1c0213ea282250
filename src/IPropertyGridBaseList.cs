using System;

namespace torneTec.Visualization.PropertyGrid
{
	/// <summary>
	/// A list that the grid shows as a table, one row per item and one column per property of
	/// <see cref="ListItemType"/>.
	/// </summary>
	public interface IPropertyGridBaseList
	{
		/// <summary>
		/// Gets the type of the items.
		/// </summary>
		Type ListItemType { get; }

		/// <summary>
		/// Gets the number of items.
		/// </summary>
		int Count { get; }

		/// <summary>
		/// Returns the item at the given index.
		/// </summary>
		object Item(int index);
	}
}
