using System.Drawing;
using System.Windows.Forms;

namespace torneTec.Visualization.PropertyGrid
{
	/// <summary>
	/// The value cell that hosts an <see cref="IGridCellContentProvider"/>.
	/// </summary>
	public interface IPropertyGridCell
	{
		/// <summary>
		/// Gets the background colour of the cell.
		/// </summary>
		Color BackgroundColor { get; }

		/// <summary>
		/// Gets the font of the grid.
		/// </summary>
		Font Font { get; }

		/// <summary>
		/// Gets the vertical scroll offset of the grid.
		/// </summary>
		int VerticalScrollOffset { get; }

		/// <summary>
		/// Gets the open edit control of the cell, or null.
		/// </summary>
		Control EditControl { get; }

		/// <summary>
		/// Gets or sets a value indicating whether the cell receives all mouse input.
		/// </summary>
		bool Capture { get; set; }

		/// <summary>
		/// Gets the bounds of the cell in client coordinates of the grid.
		/// </summary>
		Rectangle Bounds { get; }

		/// <summary>
		/// Gets the property shown by the cell.
		/// </summary>
		IPropertyHolder PropertyHolder { get; }
	}
}
