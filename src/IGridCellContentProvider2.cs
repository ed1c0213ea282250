using System.Windows.Forms;

namespace torneTec.Visualization.PropertyGrid
{
	/// <summary>
	/// An <see cref="IGridCellContentProvider"/> that also receives key presses.
	/// </summary>
	public interface IGridCellContentProvider2 : IGridCellContentProvider
	{
		/// <summary>
		/// Called when a character key is pressed; set Handled to stop the grid's handling.
		/// </summary>
		void OnKeyPress(KeyPressEventArgs e);
	}
}
