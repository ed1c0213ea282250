namespace torneTec.Visualization.PropertyGrid
{
	/// <summary>
	/// An object to which the grid can add new list items.
	/// </summary>
	public interface IProvideAdd
	{
		/// <summary>
		/// Adds a new item.
		/// </summary>
		void Add();
	}
}
