namespace torneTec.Visualization.PropertyGrid
{
	/// <summary>
	/// A table list to which the grid can add items and from which it can remove them.
	/// </summary>
	public interface IPropertyGridList : IPropertyGridBaseList
	{
		/// <summary>
		/// Adds a new item.
		/// </summary>
		void Add();

		/// <summary>
		/// Removes the item at the given index.
		/// </summary>
		void Remove(int index);
	}
}
