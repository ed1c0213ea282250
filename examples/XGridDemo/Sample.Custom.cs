using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using torneTec.Visualization.PropertyGrid;
using torneTec.Visualization.PropertyGrid.ContextMenu;

namespace XGridDemo
{
	/// <summary>
	/// An owner-drawn rating with its own edit control and context menu.
	/// </summary>
	public partial class Sample : ISupportsCustomContextMenu
	{
		[Category("Custom"), Description("A rating from 0 to 5: drag over the boxes, type 0-5, or click right of them to edit.")]
		[OwnerDrawCell(typeof(RatingCell)), EditControlCell(typeof(RatingEditor))]
		public int Rating { get; set; } = 3;

		/// <summary>
		/// Offers "Minimum rating" and "Maximum rating" on the Rating row.
		/// </summary>
		public ICustomContextMenuItems GetContextMenuItems(string propertyName)
		{
			if (propertyName != "Rating")
			{
				return null;
			}
			return new MenuItems(new ToolStripMenuItem("Minimum rating", null, delegate { Rating = 0; }), new ToolStripMenuItem("Maximum rating", null, delegate { Rating = 5; }));
		}

		private class MenuItems : ICustomContextMenuItems
		{
			private ToolStripItem[] m_Items;

			public MenuItems(params ToolStripItem[] items)
			{
				m_Items = items;
			}

			public ToolStripItem[] Items
			{
				get { return m_Items; }
			}
		}
	}

	/// <summary>
	/// Draws a rating as five boxes. A drag over the boxes (with the mouse captured) sets it, as do
	/// the keys 0-5, Left and Right; a click right of the boxes asks for the edit control.
	/// </summary>
	public class RatingCell : IGridCellContentProvider2
	{
		private IPropertyGridCell m_Cell;
		private Control m_Parent;
		private bool m_Hot;
		private int m_Dragged = -1;
		private bool m_RightButton;

		public IPropertyGridCell Cell
		{
			set { m_Cell = value; }
		}

		public Control ParentControl
		{
			set { m_Parent = value; }
		}

		/// <summary>
		/// True except while the boxes are dragged or the right button (for the menu) is down.
		/// </summary>
		public bool NeedEditControl
		{
			get { return m_Dragged < 0 && !m_RightButton; }
		}

		private int Rating
		{
			get { return (m_Dragged >= 0) ? m_Dragged : Convert.ToInt32(m_Cell.PropertyHolder.Value); }
			set { m_Cell.PropertyHolder.Value = Math.Max(0, Math.Min(5, value)); }
		}

		private Rectangle Box(int i)
		{
			Rectangle r = m_Cell.Bounds;
			int size = r.Height - 6;
			return new Rectangle(r.X + 3 + i * (size + 3), r.Y + 3, size, size);
		}

		public void Draw(PaintEventArgs e)
		{
			using (SolidBrush back = new SolidBrush(m_Cell.BackgroundColor))
			{
				e.Graphics.FillRectangle(back, m_Cell.Bounds);
			}
			for (int i = 0; i < 5; i++)
			{
				if (i < Rating)
				{
					e.Graphics.FillRectangle(Brushes.SteelBlue, Box(i));
				}
				e.Graphics.DrawRectangle(m_Hot ? Pens.Orange : Pens.Gray, Box(i));
			}
		}

		public void OnPropertyHolderChange()
		{
		}

		public void OnSizeChanged()
		{
		}

		public void OnKeyDown(KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Left || e.KeyCode == Keys.Right)
			{
				Rating += (e.KeyCode == Keys.Right) ? 1 : -1;
				e.Handled = true;
			}
		}

		public void OnKeyUp(KeyEventArgs e)
		{
		}

		public void OnKeyPress(KeyPressEventArgs e)
		{
			if (e.KeyChar >= '0' && e.KeyChar <= '5')
			{
				Rating = e.KeyChar - '0';
				e.Handled = true;
			}
		}

		public void OnMouseDown(MouseEventArgs e)
		{
			m_RightButton = e.Button == MouseButtons.Right;
			if (e.Button == MouseButtons.Left && e.X < Box(4).Right)
			{
				m_Cell.Capture = true;
				OnMouseMove(e);
			}
		}

		public void OnMouseMove(MouseEventArgs e)
		{
			if (m_Cell.Capture)
			{
				m_Dragged = Math.Max(0, Math.Min(5, (e.X - Box(0).X) / (Box(1).X - Box(0).X) + 1));
				m_Parent.Invalidate(m_Cell.Bounds);
			}
		}

		public void OnMouseUp(MouseEventArgs e)
		{
			m_RightButton = false;
			if (m_Cell.Capture)
			{
				m_Cell.Capture = false;
				int rating = m_Dragged;
				m_Dragged = -1;
				Rating = rating;
			}
		}

		public void OnMouseEnter(EventArgs e)
		{
			m_Hot = true;
			m_Parent.Invalidate(m_Cell.Bounds);
		}

		public void OnMouseLeave(EventArgs e)
		{
			m_Hot = false;
			m_Parent.Invalidate(m_Cell.Bounds);
		}

		public void OnMouseClick(object sender, MouseEventArgs e)
		{
		}
	}

	/// <summary>
	/// Edits a rating as text; the grid tells it when to write.
	/// </summary>
	public class RatingEditor : TextBox, IGridCellEditingControlProvider, IGridCellEditingControlCopyPasteProvider
	{
		private IPropertyHolder m_Holder;

		public IPropertyHolder PropertyHolder
		{
			set
			{
				m_Holder = value;
				ResetValue();
			}
		}

		public Control PropertyGridContainer
		{
			set { }
		}

		public void FocusEditControl()
		{
			Focus();
			SelectAll();
		}

		public void ResetValue()
		{
			Text = Convert.ToString(m_Holder.Value);
		}

		public void WriteValue()
		{
			int rating;
			if (int.TryParse(Text, out rating))
			{
				m_Holder.Value = Math.Max(0, Math.Min(5, rating));
			}
		}

		public void CopyAll()
		{
			SelectAll();
			Copy();
		}

		public void CutAll()
		{
			SelectAll();
			Cut();
		}
	}
}
