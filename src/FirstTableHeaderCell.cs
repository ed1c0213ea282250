/*
 * Draws and handles the leftmost header cell of a table, which carries the table's expand glyph
 * and a toolbar of 16-pixel buttons. The buttons add a row and move the selected row up or down,
 * and which ones exist is fixed at construction from the property's SupportsAdd and IsSortable.
 * The Bounds setter computes the glyph and button rectangles that DrawContent, QueryHitPoint and
 * OnMouseUp rely on. Button enablement follows the property's AddStateChanged and the core's
 * ItemSelected events, and ItemSelected also records the row the move buttons act on. Dispose
 * detaches every handler attached here.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using torneTec.Visualization.PropertyGrid.Properties;
using System;

namespace torneTec.Visualization.PropertyGrid
{
    internal class FirstTableHeaderCell : TableHeaderCell
    {
        #region Fields

        /// <summary>
        /// Recomputed in the Bounds setter as a 12 by 12 box, 3 pixels in and 2 down from the
        /// cell's top-left.
        /// </summary>
        private Rectangle m_ExpandButtonBound;
        private List<TableHeaderButton> m_ToolBarButtons = new List<TableHeaderButton>();
        private TableHeaderButton m_NewButton = null;
        private TableHeaderButton m_MoveDownButton = null;
        private TableHeaderButton m_MoveUpButton = null;
        /// <summary>
        /// Updated only when the selection is a row of this table; the move button handlers act on
        /// its Index.
        /// </summary>
        private IGridItem m_LastSelectedItem = null;


        /// <summary>
        /// Gap in pixels after each 16-pixel button, so each button takes 18 pixels of width.
        /// </summary>
        private int m_ButtonSpace = 2;
        #endregion Fields
        #region Constructor
        /// <summary>
        /// Buttons are added in the order New, MoveDown, MoveUp, and the Bounds setter places them
        /// left to right in that order. The move buttons start disabled until a row of this table
        /// is selected.
        /// </summary>
        public FirstTableHeaderCell(Table table, string text, int index) : base(table, text, index)
        {
            table.Property.AddStateChanged += new System.EventHandler(OnStateChanged);
            if (table.Property.SupportsAdd)
            {
                m_NewButton = new TableHeaderButton(this, new System.Drawing.Bitmap(Resources.NewItem, 16, 16));
                m_NewButton.ButtonState = table.Property.IsAddPossible ? TableHeaderButtonState.Normal : TableHeaderButtonState.Disabled;
                m_NewButton.Description = Resources.DESCRIPTION_ADD_BUTTON;
                m_NewButton.MouseUp += new MouseEventHandler(m_NewButton_MouseUp);
                m_ToolBarButtons.Add(m_NewButton);
            }
            if (table.Property.IsSortable)
            {
                m_MoveDownButton = new TableHeaderButton(this, new System.Drawing.Bitmap(Resources.MoveDown, 16, 16));
                m_MoveDownButton.Description = Resources.DESCRIPTION_MOVE_DOWN;
                m_MoveDownButton.ButtonState = TableHeaderButtonState.Disabled;
                m_MoveUpButton = new TableHeaderButton(this, new System.Drawing.Bitmap(Resources.MoveUp, 16, 16));
                m_MoveUpButton.Description = Resources.DESCRIPTION_MOVE_UP;
                m_MoveUpButton.ButtonState = TableHeaderButtonState.Disabled;
                m_ToolBarButtons.Add(m_MoveDownButton);
                m_ToolBarButtons.Add(m_MoveUpButton);
                m_MoveUpButton.MouseUp += new MouseEventHandler(MoveUpButton_MouseUp);
                m_MoveDownButton.MouseUp += new MouseEventHandler(MoveDownButton_MouseUp);
            }
            // Handlers subscribed here are removed in Dispose, which must run so the property and
            // core stop holding this cell.
            Core.ItemSelected += new System.EventHandler(Core_ItemSelected);
        }

        private void OnStateChanged(object sender, System.EventArgs e)
        {
            // The handler is attached even when SupportsAdd is false, and then there is no add button.
            if (m_NewButton != null)
            {
                m_NewButton.ButtonState = OwningTable.Property.IsAddPossible ? TableHeaderButtonState.Normal : TableHeaderButtonState.Disabled;
            }
        }

        /// <summary>
        /// Does nothing unless the last recorded selection is a row, and the table moves that row
        /// by its index.
        /// </summary>
        private void MoveDownButton_MouseUp(object sender, MouseEventArgs e)
        {
            if (m_LastSelectedItem is Row)
            {
                OwningTable.MoveDown(((Row)m_LastSelectedItem).Index);
            }
        }

        private void MoveUpButton_MouseUp(object sender, MouseEventArgs e)
        {
            if (m_LastSelectedItem is Row)
            {
                OwningTable.MoveUp(((Row)m_LastSelectedItem).Index);
            }
        }

        private void m_NewButton_MouseUp(object sender, MouseEventArgs e)
        {
            // After the add, the table's last child is selected and the whole grid repaints.
            OwningTable.AddNewItem();
            int index = OwningTable.Childs.Count - 1;
            // An empty table after the add gives index -1 and selects nothing.
            if (OwningTable.Childs.Count > index && index >= 0)
            {
                Core.SelectItem(OwningTable.Childs[index]);
            }
            OwningTable.Core.Invalidate();
        }

        /// <summary>
        /// Both move buttons are reset to disabled first, then re-enabled only for a row of this
        /// table in a table of at least two rows. Down needs a following row and MoveDownEnabled,
        /// and up needs a row that is not first and MoveUpEnabled. Example: with three rows and
        /// index 2 selected, only up is enabled.
        /// </summary>
        private void Core_ItemSelected(object sender, System.EventArgs e)
        {
            if (m_MoveUpButton != null
                && m_MoveUpButton != null)
            {
                m_MoveDownButton.ButtonState = TableHeaderButtonState.Disabled;
                m_MoveUpButton.ButtonState = TableHeaderButtonState.Disabled;
                if (Core.SelectedItem != null && Core.SelectedItem is Row &&  ((Row)Core.SelectedItem).OwningTable == OwningTable)
                {
                    m_LastSelectedItem = Core.SelectedItem;
                    Row row = m_LastSelectedItem as Row;
                    
                    if (OwningTable.Childs.Count > 1)
                    {
                        if (((row.Index + 1) < (OwningTable.Childs.Count))&&(OwningTable.Property.MoveDownEnabled))
                        {
                            m_MoveDownButton.ButtonState = TableHeaderButtonState.Normal;
                        }

                        if (row.Index > 0 && OwningTable.Property.MoveUpEnabled)
                        {
                            m_MoveUpButton.ButtonState = TableHeaderButtonState.Normal;
                        }
                        Core.Invalidate(this.Bounds);
                    }
                }
            }
        }

        /// <summary>
        /// A table that is read-only by dependencies yields null over the whole header, so neither
        /// the buttons nor the cell get the point. Otherwise a button under the point wins over the
        /// cell.
        /// </summary>
        public override IGridItem QueryHitPoint(int x, int y)
        {
            IGridItem hit = null;
            if (Bounds.Contains(x, y) && !OwningTable.Property.IsReadOnlyByDependencies)
            {
                foreach (TableHeaderButton tb in m_ToolBarButtons)
                {
                    hit = tb.QueryHitPoint(x, y);
                    if (hit != null)
                    {
                        break;
                    }
                }
                if (hit == null)
                {
                    hit = this;
                }

            }
            return hit;
        }

        protected override void DrawContent(PaintEventArgs e)
        {
            // The text starts 14 pixels in, past the glyph, and loses 18 pixels per toolbar
            // button. Example: width 150 with three buttons leaves 150-14-54=82 pixels.
            var textBound = Bounds;
            textBound.Width -= 14;
            textBound.X += 14;

            int space = ((16 + m_ButtonSpace) * ToolBarButtons.Count);
            textBound.Width -= space;
            
            if (textBound.Width != 0)
            {
                if (OwningTable.Property.IsReadOnlyByDependencies)
                {
                    e.Graphics.DrawString(Text, Core.Font, SystemBrushes.GrayText, textBound, StringFormat);
                }
                else
                {
                    e.Graphics.DrawString(Text, Core.Font, SystemBrushes.ControlText, textBound, StringFormat);
                }
            }
            // Buttons are drawn only while the table is expanded and writable, and only when they
            // lie entirely within the cell.
            if (!OwningTable.Property.IsReadOnlyByDependencies)
            {
                if (OwningTable.IsExpanded)
                {
                    foreach (var item in ToolBarButtons)
                    {
                        if (Bounds.Contains(item.Bounds))
                        {
                            item.Draw(e);
                        }
                    }
                }
            }
            // The glyph is drawn in every state, read-only included.
            XGridRenderer.DrawGlyph(e.Graphics, m_ExpandButtonBound, OwningTable.IsExpanded,false);
            e.Graphics.DrawLine(SystemPens.ActiveBorder, new Point(Bounds.X + Bounds.Width, Bounds.Y), new Point(Bounds.X + Bounds.Width, Bounds.Y + Bounds.Height - 1));
            e.Graphics.DrawLine(SystemPens.ActiveBorder, new Point(Bounds.X + Bounds.Width, Bounds.Y), new Point(Bounds.X + Bounds.Width, Bounds.Y + Bounds.Height - 1));

            // When the table is scrolled away from the top, a shadow and highlight pair is drawn
            // at the right edge.
            if (OwningTable != null && OwningTable.ScrollBar != null && OwningTable.ScrollBar.Value != 0)
            {
                e.Graphics.DrawLine(SystemPens.ButtonShadow, new Point(Bounds.X + Bounds.Width, Bounds.Y - 1), new Point(Bounds.X + Bounds.Width, Bounds.Y + Bounds.Height));
                e.Graphics.DrawLine(SystemPens.ButtonHighlight, new Point(Bounds.X - 1 + Bounds.Width, Bounds.Y - 1), new Point(Bounds.X - 1 + Bounds.Width, Bounds.Y + Bounds.Height));
            }
        }

        internal List<TableHeaderButton> ToolBarButtons
        {
            get
            {
                return m_ToolBarButtons;
            }
            set
            {
                m_ToolBarButtons = value;
            }
        }
        #endregion Constructor
        public override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            // Toggles the table only when the release falls inside the glyph rectangle set by the
            // Bounds setter.
            if (m_ExpandButtonBound.Contains(e.X, e.Y))
            {
                if (OwningTable.IsExpanded)
                {
                    OwningTable.Collapse();

                }
                else
                {
                    OwningTable.Expand();

                }
            }
        }

        public override void Dispose()
        {
            // Removing with new delegates matches the ones added earlier, because delegate
            // equality compares target and method.
            OwningTable.Property.AddStateChanged -=new System.EventHandler(OnStateChanged);
            Core.ItemSelected -= new System.EventHandler(Core_ItemSelected);
            if(m_NewButton!=null)
            m_NewButton.MouseUp -= new MouseEventHandler(m_NewButton_MouseUp);
            if (m_MoveUpButton != null)
            m_MoveUpButton.MouseUp -= new MouseEventHandler(MoveUpButton_MouseUp);
            if (m_MoveDownButton != null)
            m_MoveDownButton.MouseUp -= new MouseEventHandler(MoveDownButton_MouseUp);
            base.Dispose();
        }

        public override Rectangle Bounds
        {
            get
            {
                return base.Bounds;
            }
            // Buttons are packed against the right edge, each 16 wide and two pixels shorter than
            // the cell. Example: X 0, width 100 and three buttons place them at X 46, 64 and 82. A
            // button that would overlap the glyph gets Rectangle.Empty instead.
            set
            {
                base.Bounds = value;
                m_ExpandButtonBound = new Rectangle(value.X + 3, value.Y + 2, 12, 12);
                var buttonsX = value.X + value.Width - ((16 + m_ButtonSpace) * ToolBarButtons.Count);

                foreach (TableHeaderButton b in ToolBarButtons)
                {
                    Rectangle buttonBound = new Rectangle(buttonsX, value.Y + 1, 16, value.Height - 2);
                    if (buttonBound.IntersectsWith(m_ExpandButtonBound))
                    {
                        b.Bounds = Rectangle.Empty;
                    }
                    else
                    {
                        b.Bounds = buttonBound;
                    }
                    buttonsX += (16 + m_ButtonSpace);
                }
            }
        }

    }
}
