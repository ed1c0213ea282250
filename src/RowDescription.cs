/*
 * Acts as the description cell at the head of a table row. It draws the row's label in colours
 * that depend on selection, an optional remove icon, and border lines, and it handles mouse input
 * on the cell. Clicking the icon removes the row from its table when the table's property allows
 * removal; any other click selects the row. Hovering over the icon toggles a hot state that
 * repaints the icon with a red frame. A ListItemChanged subscription added in the constructor
 * repaints the cell and is removed in Dispose.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace torneTec.Visualization.PropertyGrid
{
    internal class RowDescription : DescriptionCell, ISupportPropertyAccess
    {
        #region memebrs

        private Row m_OwningRow;
        private bool m_HasRemoveBotton;
        private bool m_RemoveIconIsHot = false;
        /// <summary>
        /// Computed in Draw only when the icon is drawn. It stays empty until then, so mouse hits
        /// miss it.
        /// </summary>
        Rectangle m_RemoveIconBound = new Rectangle();

        #endregion

        #region constructor

        public RowDescription(RowPropertyHolder descriptor, Row owningRow, Core core)
            : base(descriptor, core, owningRow.OwningTable)
        {
            this.Property = descriptor;
            this.m_OwningRow = owningRow;

            ((RowPropertyHolder)this.Property).ListItemChanged += new EventHandler(OnListItemChanged);
        }

        #endregion

        #region properties

        public bool HasRemoveIcon
        {
            get { return m_HasRemoveBotton; }
            set { m_HasRemoveBotton = value; }
        }

        public Row OwningRow
        {
            get { return m_OwningRow; }
        }

        public Rectangle RemoveIconBound
        {
            get { return m_RemoveIconBound; }
            set { m_RemoveIconBound = value; }
        }

        #endregion

        #region methods

        public override void Draw(PaintEventArgs e)
        {
            using (SolidBrush brush = new SolidBrush(this.BackgroundColor))
            {
                e.Graphics.FillRectangle(brush, this.Bounds);
            }

            // A selected row is filled with the highlight colour while the grid has focus, and
            // with the control colour otherwise.
            if (OwningRow.IsSelected == true)
            {
                if (Core.HasFocus == true)
                {
                    e.Graphics.FillRectangle(SystemBrushes.Highlight, Bounds);                    
                }
                else
                {
                    e.Graphics.FillRectangle(SystemBrushes.Control, Bounds);
                }
            }


            // Text is shifted 15 pixels right; the width gives up one cell height, plus 12 more
            // pixels when a remove icon is shown.
            Rectangle textBound = new Rectangle(this.Bounds.X + 15, Bounds.Y, Bounds.Width - this.Core.CellHeight, Bounds.Height);
            // For example, with X=0, width 100 and cell height 16, the text starts at 15 and is 84
            // wide, or 72 wide with the icon.
            if (this.HasRemoveIcon)
                textBound.Width -= 12;

            // On a selected cell or row, the text uses ControlLight over the highlight fill while
            // the grid is focused. Unselected rows that are read-only through dependencies are
            // drawn in grey.
            if (IsSelected == true || OwningRow.IsSelected == true)
            {
                if (Core.HasFocus == true)
                {
                    TextRenderer.DrawText(e.Graphics, this.Text, Core.Font, textBound, SystemColors.ControlLight, TextFormatFlags.VerticalCenter);
                }
                else
                {
                    TextRenderer.DrawText(e.Graphics, this.Text, Core.Font, textBound, SystemColors.ControlText, TextFormatFlags.VerticalCenter);
                }
            }
            else
            {
                if (this.Property.IsReadOnlyByDependencies == true)
                {
                    TextRenderer.DrawText(e.Graphics, this.Text, Core.Font, textBound, SystemColors.GrayText, TextFormatFlags.VerticalCenter);

                }
                else
                {
                    TextRenderer.DrawText(e.Graphics, this.Text, Core.Font, textBound, SystemColors.ControlText, TextFormatFlags.VerticalCenter);
                }

            }

            if (this.HasRemoveIcon == true && this.OwningRow.OwningTable.Property.IsRemovePossible == true)
            {
                // The icon is 9 by 9, placed 10 pixels in from the right edge and 2 pixels down.
                this.RemoveIconBound = new Rectangle(this.Bounds.X + this.Bounds.Width - 10, this.Bounds.Y + 2, 9, 9);
                e.Graphics.DrawImage(this.Core.IconRemove, this.RemoveIconBound);

                if (m_RemoveIconIsHot == true)
                {
                    e.Graphics.DrawRectangle(Pens.Red, new Rectangle(this.RemoveIconBound.X, this.RemoveIconBound.Y, this.RemoveIconBound.Width-1, this.RemoveIconBound.Height-1));
                    e.Graphics.DrawRectangle(Pens.Red, new Rectangle(this.RemoveIconBound.X+1, this.RemoveIconBound.Y+1, this.RemoveIconBound.Width-3, this.RemoveIconBound.Height-3));
                }
            }

           
            // The frame is drawn one pixel outside the bounds on every side.
            e.Graphics.DrawRectangle(SystemPens.ActiveBorder, new Rectangle(this.Bounds.X - 1, this.Bounds.Y - 1, this.Bounds.Width + 1, this.Bounds.Height + 1));

            // When the table's scroll bar is away from zero, a shadow and highlight line pair
            // marks the right edge.
            if (OwningRow != null && OwningRow.OwningTable != null && OwningRow.OwningTable.ScrollBar != null && OwningRow.OwningTable.ScrollBar.Value != 0)
            {
                e.Graphics.DrawLine(SystemPens.ButtonShadow, new Point(this.Bounds.X + this.Bounds.Width, this.Bounds.Y - 1), new Point(this.Bounds.X + this.Bounds.Width, this.Bounds.Y + this.Bounds.Height));
                e.Graphics.DrawLine(SystemPens.ButtonHighlight, new Point(this.Bounds.X - 1 + this.Bounds.Width, this.Bounds.Y - 1), new Point(this.Bounds.X - 1 + this.Bounds.Width, this.Bounds.Y + this.Bounds.Height));
            }
        }

        public override void OnMouseLeave(EventArgs e)
        {
            IsRemoveIconHot = false;
        }

        public override IGridItem QueryHitPoint(int x, int y)
        {
            IGridItem item = null;
            // Hits only its own bounds. It has no child items to test.
            if (this.Bounds.Contains(x, y) == true)
                item = this;
            
            return item;
        }

        public override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            // The icon bound is in client coordinates, like the mouse position; this check is
            // skipped when the table property forbids removal.
            if (this.RemoveIconBound.Contains(e.X, e.Y) == true && this.OwningRow.OwningTable.Property.IsRemovePossible == true)
            {
                // Removal happens only when the row's owner is a Table; otherwise the click does
                // nothing further.
                Table table = this.OwningRow.OwningItem as Table;
                if (table != null)
                    table.RemoveItem(this.OwningRow);
            }
            else
            {
                Core.SelectItem(this.OwningRow);
                Core.Invalidate();
            }
        }

        public override void OnMouseMove(MouseEventArgs e)
        {
            // Client coordinates, as in OnMouseDown.
            if (this.RemoveIconBound.Contains(e.X, e.Y) == true)
                IsRemoveIconHot = true;
            else
                IsRemoveIconHot = false;
        }

        public override ContextMenuStrip GetContexteMenu(Point p)
        {
            // The row is selected first so that the menu acts on it.
            Core.SelectItem(this.OwningRow);
            Core.Invalidate();
            return OwningRow.GetContexteMenu(p);
        }

        public override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            // Every mouse up clears the table's selected column index.
            this.OwningRow.OwningTable.SelectedColummIndex = -1;
        }

        public override void Dispose()
        {
            ((RowPropertyHolder)this.Property).ListItemChanged -= new EventHandler(OnListItemChanged);
            base.Dispose();
        }

        #endregion

        #region internal classes

        private bool IsRemoveIconHot
        {
            get{ return m_RemoveIconIsHot;}
            set
            {
                // Changes only when the icon is shown, and repaints only on a transition, so
                // moving within the icon does not repaint again.
                if (this.HasRemoveIcon == true)
                {
                    if (m_RemoveIconIsHot == true && value == false)
                    {
                        m_RemoveIconIsHot = false;
                        Core.Invalidate(Bounds);
                    }
                    if (m_RemoveIconIsHot == false)
                    {
                        if (value == true)
                        {
                            m_RemoveIconIsHot = true;
                            Core.Invalidate(Bounds);
                        }
                    }                    
                }
            }
        }

        private void OnListItemChanged(object sender, EventArgs e)
        {
            // Repaints only this cell's bounds.
            Core.Invalidate(Bounds);
        }

        #endregion

        #region ISupportPropertyAccess Member

        BasePropertyHolder ISupportPropertyAccess.Property
        {
	        get 
	        { 
                return this.Property;
            }
        }

        #endregion
    }
}
