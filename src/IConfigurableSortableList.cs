namespace torneTec.Visualization.PropertyGrid
{
	/// <summary>
	/// A sortable list that tells whether moving is possible at the moment.
	/// </summary>
	public interface IConfigurableSortableList : IPropertyGridSortableList
	{
		/// <summary>
		/// Gets a value indicating whether the selected item can move up.
		/// </summary>
		bool MoveUpEnabled { get; }

		/// <summary>
		/// Gets a value indicating whether the selected item can move down.
		/// </summary>
		bool MoveDownEnabled { get; }
	}
}
