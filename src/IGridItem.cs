using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using torneTec.Common.UndoService;

namespace torneTec.Visualization.PropertyGrid
{
	/// <summary>
	/// Defines the contract for every grid item
	/// </summary>
	/// <remarks>
	/// Grid items are only responsible for itself - not for the complete grid
	/// </remarks>
	[ComVisible(false)]
	internal interface IGridItem : IDisposable
	{
		/// <summary>
		/// renders the item
		/// </summary>
		/// <param name="e">the paint event arguments <see cref="PaintEventArgs"/></param>
		void Draw(PaintEventArgs e);

		/// <summary>
		/// gets or sets the bounding rectangle of
		/// </summary>
		/// <returns><see cref="System.Drawing.Rectangle"/></returns>
		Rectangle Bounds
		{
			// Items are positioned by their owner through this setter. Expandable items also lay
			// out their children here and may return a larger height than the one they were given.
			get;
			set;
		}

		/// <summary>
		/// Navigates to the smallest item that is hit by the mouse.
		/// </summary>
		/// <param name="x">mouse x position</param>
		/// <param name="y">mouse y position</param>
		/// <returns>hit item <see cref="IGridItem"/></returns>
		/// <remarks>This method is essential to windowless embedding</remarks>
		IGridItem QueryHitPoint(int x, int y);


		/// <summary>
		/// fires when user clicks the item
		/// </summary>
		/// <param name="e"><see cref="MouseEventArgs"/></param>
		void OnMouseClick(MouseEventArgs e);

		void OnMouseUp(MouseEventArgs e);

		void OnMouseDown(MouseEventArgs e);

		void OnMouseDoubleClick(MouseEventArgs e);

		/// <summary>
		/// fires when the mouse enters the area
		/// </summary>
		/// <param name="e"><see cref="EventArgs"/></param>
		void OnMouseEnter(EventArgs e);

		/// <summary>
		/// fires when the mouse leaves the area
		/// </summary>
		/// <param name="e"><see cref="EventArgs"/></param>
		void OnMouseLeave(EventArgs e);

		/// <summary>
		/// fires when mouse moves inside the area
		/// </summary>
		/// <param name="e"><see cref="MouseEventArgs"/></param>
		void OnMouseMove(MouseEventArgs e);

		/// <summary>
		/// Gets or Sets the owner item
		/// </summary>
		/// <remarks>
		/// This property returns null if the item is the absolute root item. Every item
		/// that lies underneath the absolute root item has a reference to its owner.
		/// </remarks>
		/// <returns><see cref="IGridItem"/></returns>
		IGridItem OwningItem { get; set; }

		void OnKeyUp(KeyEventArgs e);
		void OnKeyDown(KeyEventArgs e);
        void OnKeyPress(KeyPressEventArgs e);

        bool IsSelected { get;  set; }

        IGridItem PrevSibling { get; }
        IGridItem NextSibling { get; }

        ContextMenuStrip GetContexteMenu(Point p);
        ContextMenuStrip GetContexteMenuAndPosition(out Point p);
	}

    /// <summary>
    /// Implemented by items that expose child items and a current selection.
    /// </summary>
    internal interface ISupportsChildItems
    {
        IGridItem SelectedItem { get;}
        IGridItem[] Childs { get; }
               
    }
}
