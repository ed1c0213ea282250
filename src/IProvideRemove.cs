namespace torneTec.Visualization.PropertyGrid
{
	/// <summary>
	/// An object from which the grid can remove list items.
	/// </summary>
	public interface IProvideRemove
	{
		/// <summary>
		/// Removes the item at the given index.
		/// </summary>
		void Remove(int index);
	}
}
