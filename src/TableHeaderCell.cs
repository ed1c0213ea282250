/*
 * Draws and hit-tests one column header of a table. It paints a 3D background while the table is
 * expanded, then vertically centred, non-wrapping text, grey when the property is read-only by
 * dependencies, then a border line at each edge. Mouse and context-menu input selects the owning
 * table rather than the header, and hovering shows the header text as a tooltip. CompareTo orders
 * headers by SortOrderID, then by Text, and property access is forwarded to the owning table.
 */
using System.Drawing;
using System.Windows.Forms;

namespace torneTec.Visualization.PropertyGrid
{
    internal class TableHeaderCell : GridBaseItem, System.IComparable, ISupportPropertyAccess
    {
        private Table m_Table;
        private StringFormat m_StringFormat;
        private int m_HeaderIndex;
        private string m_Text;
        private string m_Description;
        private int? m_SortOrderId;
        private int m_DefaultWidth;
        #region Constructor

        public TableHeaderCell(Table table,string headerText,int headerIndex):base(table.Core,table)
        {
            Text = headerText;
            m_HeaderIndex = headerIndex;
            m_Table = table;
            m_StringFormat = new StringFormat();
            m_StringFormat.LineAlignment = StringAlignment.Center;
            m_StringFormat.FormatFlags = StringFormatFlags.NoWrap;
        }
        #endregion Constructor
        #region Properties
        protected StringFormat StringFormat
        {
            get
            {
                return m_StringFormat;
            }
            set
            {
                m_StringFormat = value;
            }
        }
        protected int HeaderIndex
        {
            get
            {
                return m_HeaderIndex;
            }
            set
            {
                m_HeaderIndex = value;
            }
        }

        public int DefaultWidth
        {
            get
            {
                return m_DefaultWidth;
            }
            set
            {
                m_DefaultWidth = value;
            }
        }

        public int? SortOrderID
        {
            get
            {
                return m_SortOrderId;
            }
            set
            {
                m_SortOrderId = value;
            }
        }

        public string Text
        {
            get
            {
                return m_Text;
            }
            set
            {
                m_Text = value;
            }
        }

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
        #endregion Properties
        #region Methods
        /// <summary>
        /// The background is painted first so the text lies on top; subclasses override
        /// DrawBackground or DrawContent, not Draw.
        /// </summary>
        public override void Draw(PaintEventArgs e)
        {
            DrawBackground(e);
            DrawContent(e);
        }

        protected virtual void DrawBackground(PaintEventArgs e)
        {
            // A collapsed table gets no background fill.
            if (OwningTable.IsExpanded)
            {
                XGridRenderer.Draw3DBackground(e.Graphics, Bounds,false);
            }

        }

        protected virtual void DrawContent(PaintEventArgs e)
        {
            
            if (OwningTable.Property.IsReadOnlyByDependencies)
            {
                e.Graphics.DrawString(Text, m_Table.Core.Font, SystemBrushes.GrayText, Bounds, m_StringFormat);
            }
            else
            {
                e.Graphics.DrawString(Text, m_Table.Core.Font, SystemBrushes.ControlText, Bounds, m_StringFormat);
            }
            // The lines are drawn at X and at X+Width, and the right one falls on the first pixel
            // past the cell, where the next header begins.
            e.Graphics.DrawLine(SystemPens.ActiveBorder, new Point(Bounds.X, Bounds.Y), new Point(Bounds.X, Bounds.Y+Bounds.Height-1));
            e.Graphics.DrawLine(SystemPens.ActiveBorder, new Point(Bounds.X + Bounds.Width, Bounds.Y), new Point(Bounds.X + Bounds.Width, Bounds.Y + Bounds.Height-1));
        }

        protected Table OwningTable
        {
            get
            {
                return m_Table;
            }
        }
        #endregion Methods
        #region IGridItem Member

        public override IGridItem QueryHitPoint(int x, int y)
        {
            if (Bounds.Contains(x, y))
            {
                return this;
            }
            return null;
        }

        public virtual int CompareTo(object obj)
        {
            // obj must be a TableHeaderCell; any other type leaves other null and the first access
            // throws.
            TableHeaderCell other=obj as TableHeaderCell;
            
            // Larger SortOrderID comes first, and a null id sorts after positive ids and before
            // zero or negative ones. Example: this 1 and other 4 returns 1; this null and other -2
            // returns -1; two nulls compare Text.
            if (other.SortOrderID.HasValue)
            {
                if (SortOrderID.HasValue)
                {
                    if (other.SortOrderID > SortOrderID && other.SortOrderID.HasValue && SortOrderID.HasValue)
                    {
                        return 1;
                    }
                    else if (other.SortOrderID == SortOrderID && other.SortOrderID.HasValue && SortOrderID.HasValue)
                    {
                        return 0;
                    }
                    else
                    {
                        return -1;
                    }
                }
                else
                {
                    if (other.SortOrderID > 0 && other.SortOrderID.HasValue)
                    {
                        return 1;
                    }
                    else
                    {
                        return -1;
                    }
                }
            }
            else
            {
                if (SortOrderID.HasValue)
                {
                    if (SortOrderID > 0 && SortOrderID.HasValue)
                    {
                        return -1;
                    }
                    else
                    {
                        return 1;
                    }
                }
            }
            return Text.CompareTo(other.Text);
        }

        public override void OnMouseEnter(System.EventArgs e)
        {
            base.OnMouseEnter(e);
            SetToolTip(Text);
        }

        public override void OnMouseLeave(System.EventArgs e)
        {
            base.OnMouseLeave(e);
            // RemoveAll clears every tooltip on the core's shared ToolTip, not only this header's
            // text.
            Core.ToolTip.RemoveAll();
        }

        public override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Clicks select the table, so the header itself never becomes the selected item this
            // way.
            Core.SelectItem(OwningTable);
        }

        public override System.Windows.Forms.ContextMenuStrip GetContexteMenu(Point p)
        {
            // The table is selected and repainted before its menu is built, so the menu opens for
            // the selected table.
            Core.SelectItem(OwningTable);
            Core.Invalidate();
            return OwningTable.GetContexteMenu(p);
        }
        #endregion IGridItem Member

        #region ISupportPropertyAccess Members

        /// <summary>
        /// Explicit implementation, so a header cell exposes the same property holder as its table.
        /// </summary>
        BasePropertyHolder ISupportPropertyAccess.Property
        {
            get { 
                return ((ISupportPropertyAccess)OwningTable).Property ;
            }
        }

        #endregion
    }
    
}
