using System;
using System.Windows.Forms;

namespace torneTec.Visualization.PropertyGrid
{
	/// <summary>
	/// Draws a value cell and handles its input; set with <see cref="OwnerDrawCellAttribute"/>.
	/// </summary>
	public interface IGridCellContentProvider
	{
		/// <summary>
		/// Draws the cell.
		/// </summary>
		void Draw(PaintEventArgs e);

		/// <summary>
		/// Gets a value indicating whether the cell opens an edit control (see <see cref="EditControlCellAttribute"/>).
		/// </summary>
		bool NeedEditControl { get; }

		/// <summary>
		/// Called when the property shown by the cell has been set or has changed.
		/// </summary>
		void OnPropertyHolderChange();

		/// <summary>
		/// Sets the control the cell is drawn on.
		/// </summary>
		Control ParentControl { set; }

		/// <summary>
		/// Sets the cell that hosts this provider.
		/// </summary>
		IPropertyGridCell Cell { set; }

		/// <summary>
		/// Called when the cell bounds have changed.
		/// </summary>
		void OnSizeChanged();

		/// <summary>
		/// Called when a key is pressed down; set Handled to stop the grid's handling.
		/// </summary>
		void OnKeyDown(KeyEventArgs e);

		/// <summary>
		/// Called when a key is released; set Handled to stop the grid's handling.
		/// </summary>
		void OnKeyUp(KeyEventArgs e);

		/// <summary>
		/// Called when a mouse button is pressed over the cell.
		/// </summary>
		void OnMouseDown(MouseEventArgs e);

		/// <summary>
		/// Called when the mouse moves over the cell.
		/// </summary>
		void OnMouseMove(MouseEventArgs e);

		/// <summary>
		/// Called when a mouse button is released over the cell.
		/// </summary>
		void OnMouseUp(MouseEventArgs e);

		/// <summary>
		/// Called when the mouse enters the cell.
		/// </summary>
		void OnMouseEnter(EventArgs e);

		/// <summary>
		/// Called when the mouse leaves the cell.
		/// </summary>
		void OnMouseLeave(EventArgs e);

		/// <summary>
		/// Called when the cell is clicked.
		/// </summary>
		void OnMouseClick(object sender, MouseEventArgs e);
	}
}
