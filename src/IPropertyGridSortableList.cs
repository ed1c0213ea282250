namespace torneTec.Visualization.PropertyGrid
{
	/// <summary>
	/// A table list whose items the grid can move up and down.
	/// </summary>
	public interface IPropertyGridSortableList
	{
		/// <summary>
		/// Moves the item at the given index one place up.
		/// </summary>
		void MoveUp(int index);

		/// <summary>
		/// Moves the item at the given index one place down.
		/// </summary>
		void MoveDown(int index);
	}
}
