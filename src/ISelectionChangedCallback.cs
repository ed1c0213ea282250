namespace torneTec.Visualization.PropertyGrid
{
	/// <summary>
	/// A table list that is told which rows are selected.
	/// </summary>
	public interface ISelectionChangedCallback
	{
		/// <summary>
		/// Called with the indices of the selected rows; empty when none is selected.
		/// </summary>
		void SelectionChanged(int[] indices);
	}
}
