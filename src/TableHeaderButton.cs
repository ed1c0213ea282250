using System;
using System.Drawing;
using System.Windows.Forms;

namespace torneTec.Visualization.PropertyGrid
{
	/// <summary>
	///  Represents a Header Button
	/// </summary>
	/// <seealso cref="HeaderCell"/>
    internal class TableHeaderButton: IGridItem
	{
		private Image m_Image;
		private Rectangle m_Bounds;
		private TableHeaderButtonState m_ButtonState;
		private TableHeaderCell m_HeaderCell;
		private string m_Description;


        internal event MouseEventHandler MouseUp;
        internal event MouseEventHandler MouseDown;

		/// <summary>
		/// Creates a new HeaderButton instance
		/// </summary>
		/// <param name="headerCell">parent HeaderCell</param>
		/// <param name="image">Image of the button</param>
		public TableHeaderButton(TableHeaderCell headerCell, Image image)
		{
			m_HeaderCell = headerCell;
			m_Image = image;
		}

		/// <summary>
		/// Gets or Sets the ButtonState
		/// </summary>
		internal TableHeaderButtonState ButtonState
		{
			get
			{
				return m_ButtonState;
			}
			set
			{
				m_ButtonState = value;
			}
		}

		/// <summary>
		/// Gets or Sets the Description of the Button. 
		/// Description is displayed as a ToolTip.
		/// </summary>
		public string Description
		{
			get
			{
				return m_Description;
			}
			set
			{
				m_Description = value;
			}
		}

		/// <summary>
		/// Renders the button
		/// </summary>
		/// <param name="e"></param>
		/// <seealso cref="PaintEventArgs"/>
		public void Draw(PaintEventArgs e)
		{
			// Pressed and Hot states get a filled background plus a border. The border rectangle
			// is shrunk by one pixel so that it stays inside Bounds.
			if (ButtonState == TableHeaderButtonState.Pressed)
			{
				SolidBrush brush = new SolidBrush(ProfessionalColors.ButtonPressedHighlight);
				e.Graphics.FillRectangle(brush, this.Bounds);
				brush.Dispose();
				Pen pen = new Pen(ProfessionalColors.ButtonPressedHighlightBorder);
				Rectangle rect = Bounds;
				rect.Width -= 1;
				rect.Height -= 1;
				e.Graphics.DrawRectangle(pen, rect);
				pen.Dispose();
			}
			else if (ButtonState == TableHeaderButtonState.Hot)
			{
				SolidBrush brush = new SolidBrush(ProfessionalColors.ButtonSelectedHighlight);
				e.Graphics.FillRectangle(brush, this.Bounds);
				brush.Dispose();
				Pen pen = new Pen(ProfessionalColors.ButtonSelectedHighlightBorder);
				Rectangle rect = Bounds;
				rect.Width -= 1;
				rect.Height -= 1;
				e.Graphics.DrawRectangle(pen, rect);
				pen.Dispose();
			}
			if (Image != null)
			{
				// A disabled button keeps its image but draws it greyed.
				if (ButtonState == TableHeaderButtonState.Disabled)
				{
					ControlPaint.DrawImageDisabled(e.Graphics, Image, Bounds.Location.X, Bounds.Location.Y, Color.Transparent);
				}
				else
				{
					// The image is drawn at its natural size at the top-left of Bounds, so Bounds
					// should match the image size.
					e.Graphics.DrawImage(Image, Bounds.Location);
				}
			}		
		}

		/// <summary>
		/// Gets or Sets the parents' HeaderCell.
		/// </summary>
		internal TableHeaderCell HeaderCell
		{
			get
			{
				return m_HeaderCell;
			}
			set
			{
				m_HeaderCell = value;
			}
		}

		/// <summary>
		/// Gets or Sets the Bounds.
		/// </summary>
		/// <remarks>
		/// This property did not need to be implemented, 
		/// because bounds are the size of the rectangle defined by the image. 
		/// </remarks>
		public Rectangle Bounds
		{
			get
			{
				return m_Bounds;
			}
			set
			{
				m_Bounds = value;
			}
		}
		
		/// <summary>
		/// Gets or Sets the image.
		/// </summary>
		public Image Image
		{
			get
			{
				return m_Image;
			}
			set
			{
				m_Image = value;
			}
		}
		
		/// <summary>
		/// Returns the reference to this button if the Mouse hit it.
		/// </summary>
		/// <param name="x">x position of the mouse to query</param>
		/// <param name="y">y position of the mouse to query</param>
		/// <returns>reference to this button if the Mouse hit it.</returns>
		public IGridItem QueryHitPoint(int x, int y)
		{
			IGridItem button = null;
			if (Bounds.Contains(x, y))
			{
				button = this;
			}
			return button;
		}

		/// <summary>
		/// Event is fired, when button was clicked
		/// </summary>
		/// <param name="e"></param>
		public void OnMouseClick(MouseEventArgs e)
		{
			
		}

		/// <summary>
		/// Event is fired when mouse click was released
		/// </summary>
		/// <param name="e"></param>
		public void OnMouseUp(MouseEventArgs e)
		{
			// A disabled button ignores the mouse and raises no events. Releasing the button
			// returns it to Hot, because the pointer is still over it.
			if (ButtonState != TableHeaderButtonState.Disabled)
			{
				ButtonState = TableHeaderButtonState.Hot;
				// HeaderCell must be set before any mouse event arrives, because every state
				// change invalidates through its Core.
				HeaderCell.Core.Invalidate(Bounds);
				if (MouseUp != null)
				{
					MouseUp(this , e);
				}
			}
		}

		/// <summary>
		/// Event is fired when mouse button is pressed
		/// </summary>
		/// <param name="e"></param>
		public void OnMouseDown(MouseEventArgs e)
		{
			if (ButtonState != TableHeaderButtonState.Disabled)
			{
				// The state is set and invalidated before the handlers run, so a handler sees the
				// Pressed state.
				ButtonState = TableHeaderButtonState.Pressed;
				HeaderCell.Core.Invalidate(Bounds);
				if (MouseDown != null)
				{
					MouseDown(this, e);
				}
			}
		}

		/// <summary>
		/// Event is fired when mouse enters the area of the button.
		/// </summary>
		/// <param name="e"></param>
		/// <remarks>This event shows the Tooltip(contains Description)
		/// </remarks>
		public void OnMouseEnter(EventArgs e)
		{
			
			if (ButtonState != TableHeaderButtonState.Disabled)
			{
				if (Description != null)
				{
					// The tooltip appears one cell height below the button's top edge.
					HeaderCell.Core.ToolTip.SetToolTip(HeaderCell.Core, Description, new Point(Bounds.X, Bounds.Y + HeaderCell.Core.CellHeight));
				}
				if (ButtonState != TableHeaderButtonState.Disabled)
				{
					ButtonState = TableHeaderButtonState.Hot;
					HeaderCell.Core.Invalidate(Bounds);
				}
			}
		}

		/// <summary>
		/// Event is fired when mouse leaves the area of the button.
		/// </summary>
		/// <param name="e"></param>
		public void OnMouseLeave(EventArgs e)
		{
			// Leaving the button resets it to Normal unless it is disabled, which also clears
			// Pressed when the pointer is dragged off.
			if (ButtonState != TableHeaderButtonState.Disabled && ButtonState != TableHeaderButtonState.Disabled)
			{
				ButtonState = TableHeaderButtonState.Normal;
				HeaderCell.Core.Invalidate(Bounds);
			}

		}

		/// <summary>
		/// Event is fired when mouse moves on the button.
		/// </summary>
		/// <param name="e"></param>
		public void OnMouseMove(MouseEventArgs e)
		{
			
		}

		/// <summary>
		/// Gets / Sets the parent gridItem.
		/// </summary>
		/// <remarks>
		/// This property returns the reference to the headerCell. Only to fit the IGridItem contract, 
		/// the set operation nothing does ;-)
		/// </remarks>
		public IGridItem OwningItem
		{
			get
			{
				return HeaderCell;
			}
			set
			{
				
			}
		}

        #region INotifyingGridItem Member

        public void OnKeyUp(KeyEventArgs e)
        {
        }

        public void OnKeyDown(KeyEventArgs e)
        {
        }

        public bool IsSelected
        {
            get { return false; }
            set { }
        }

        public IGridItem PrevSibling
        {
            get { return null; }
        }

        public IGridItem NextSibling
        {
            get { return null; }
        }

        #endregion

        #region IGridItem Member

        public virtual void OnMouseDoubleClick(MouseEventArgs e)
        {
        }

        #endregion

        #region IGridItem Member

        public ContextMenuStrip GetContexteMenu(Point p)
        {
            return null;
        }

        public ContextMenuStrip GetContexteMenuAndPosition(out Point p)
        {
            p = Point.Empty;
            return null;
        }

        #endregion

        #region IDisposable Member

        public void Dispose()
        {
            // Dispose releases the image passed in the constructor, so that image must not be
            // shared with other owners.
            if (this.m_Image != null)
            {
                this.m_Image.Dispose();
            }
        }

        #endregion

        #region IGridItem Member


        public void OnKeyPress(KeyPressEventArgs e)
        {
        }

        #endregion
    }
}
