/*
 * Header cell for a table's first column. It draws the header text, an expand/collapse glyph at
 * the top-left corner, and a right-aligned row of toolbar buttons for adding an item and moving
 * the selected row down or up. The constructor creates only the buttons the table property
 * supports and subscribes to the property's AddStateChanged and the core's ItemSelected. Those
 * events keep the buttons' enabled states current, and Dispose removes every subscription. Setting
 * Bounds lays out the glyph square and the buttons that drawing and hit testing rely on, so the
 * bounds must be set before either is meaningful.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using torneTec.Visualization.PropertyGrid.Properties;
using System.Resources;

namespace torneTec.Visualization.PropertyGrid
{
    internal class FirstTableHeaderElementView : TableHeaderElementView
    {
        #region Constructors
        /// <summary>
        /// These bitmaps are static, so every instance shares the same three images loaded once
        /// from resources.
        /// </summary>
        private static Bitmap moveUpBitmap = Resources.MoveUp;
        private static Bitmap moveDownBitmap = Resources.MoveDown;
        private static Bitmap newItemBitmap = Resources.NewItem;
        /// <summary>
        /// Buttons in left-to-right layout order: the new button first, then move-down, then
        /// move-up, each only when it was created.
        /// </summary>
        private readonly List<TableHeaderButtonView> m_ToolBarButtons = new List<TableHeaderButtonView>();
        private const int ButtonSpace = 2;
        /// <summary>
        /// Square of Core.CellHeight at the cell's top-left corner, recalculated by the Bounds
        /// setter; the glyph is drawn here and mouse-ups inside it toggle the table.
        /// </summary>
        private Rectangle m_ExpandButtonBound;
        private readonly TableHeaderButtonView m_MoveDownButton;
        private readonly TableHeaderButtonView m_MoveUpButton;
        private readonly TableHeaderButtonView m_NewButton;
        /// <summary>
        /// Row of this table that was selected most recently; the move handlers act on its index.
        /// Selecting something outside this table leaves it unchanged, but the move buttons are
        /// disabled then.
        /// </summary>
        private ElementView m_LastSelectedItem;

        /// <summary>
        /// When the context's parent is not a TableView, no buttons are created and no events are
        /// subscribed. The new button reuses the given context. The move buttons get a new context
        /// whose parent is this header, and they start disabled until a row is selected.
        /// </summary>
        public FirstTableHeaderElementView(ElementViewContext context, string text)
            : base(context, text, 0)
        {
            if (Context != null)
            {
                TableView tableView = Context.Parent as TableView;
                if (tableView != null)
                {
                    tableView.Property.AddStateChanged += OnAddStateChanged;
                    if (tableView.Property.SupportsAdd)
                    {
                        m_NewButton = new TableHeaderButtonView(context, this, newItemBitmap);
                        m_NewButton.ButtonState = tableView.Property.IsAddPossible ? TableHeaderButtonState.Normal : TableHeaderButtonState.Disabled;
                        m_NewButton.Description = torneTec.Visualization.PropertyGrid.Properties.Resources.DESCRIPTION_ADD_BUTTON;
                        m_NewButton.MouseUp += m_NewButton_MouseUp;
                        this.m_ToolBarButtons.Add(m_NewButton);
                    }
                    if (tableView.Property.IsSortable)
                    {
                        m_MoveDownButton = new TableHeaderButtonView(new ElementViewContext(Core, this, Property), this, moveDownBitmap);
                        m_MoveDownButton.Description = torneTec.Visualization.PropertyGrid.Properties.Resources.DESCRIPTION_MOVE_DOWN;
                        m_MoveDownButton.ButtonState = TableHeaderButtonState.Disabled;
                        m_MoveUpButton = new TableHeaderButtonView(new ElementViewContext(Core, this, Property), this, moveUpBitmap);
                        m_MoveUpButton.Description = torneTec.Visualization.PropertyGrid.Properties.Resources.DESCRIPTION_MOVE_UP;
                        m_MoveUpButton.ButtonState = TableHeaderButtonState.Disabled;

                        this.m_ToolBarButtons.Add(m_MoveDownButton);
                        this.m_ToolBarButtons.Add(m_MoveUpButton);
                        m_MoveUpButton.MouseUp += MoveUpButton_MouseUp;
                        m_MoveDownButton.MouseUp += MoveDownButton_MouseUp;
                    }
                    // Every selection change in the grid reaches Core_ItemSelected, which
                    // recomputes the move buttons' states.
                    Core.ItemSelected += Core_ItemSelected;
                }
            }
        }




        #endregion

        #region Properties
        /// <summary>
        /// Setting the bounds also positions the glyph square and the buttons, so a resize needs no
        /// separate layout call.
        /// </summary>
        public override Rectangle Bounds
        {
            get
            {
                return base.Bounds;
            }
            set
            {
                base.Bounds = value;
                m_ExpandButtonBound = new Rectangle(value.X, value.Y, Core.CellHeight, Core.CellHeight);
                // Each button is 16 pixels wide on an 18-pixel pitch and aligned to the right
                // edge. For example, with X=0, Width=200 and three buttons, x starts at 146 and
                // the buttons sit at 146, 164 and 182.
                int x = (value.X + value.Width) - (18 * this.ToolBarButtons.Count);
                foreach (TableHeaderButtonView buttonView in this.ToolBarButtons)
                {
                    Rectangle r = new Rectangle(x, value.Y + 1, 16, value.Height - 2);
                    // In a cell too narrow for all buttons, a button that would overlap the glyph
                    // square gets empty bounds instead of covering it.
                    if (r.IntersectsWith(m_ExpandButtonBound))
                    {
                        buttonView.Bounds = Rectangle.Empty;
                    }
                    else
                    {
                        buttonView.Bounds = r;
                    }
                    x += 18;

                }
            }
        }

        internal ICollection<TableHeaderButtonView> ToolBarButtons
        {
            get { return this.m_ToolBarButtons; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Removes each handler attached in the constructor, so the table property and the core no
        /// longer reference this view through their events.
        /// </summary>
        public override void Dispose()
        {
            Table.Property.AddStateChanged -= OnAddStateChanged;
            Core.ItemSelected -= Core_ItemSelected;
            if (m_NewButton != null)
                m_NewButton.MouseUp -= m_NewButton_MouseUp;
            if (m_MoveUpButton != null)
                m_MoveUpButton.MouseUp -= MoveUpButton_MouseUp;
            if (m_MoveDownButton != null)
                m_MoveDownButton.MouseUp -= MoveDownButton_MouseUp;
            base.Dispose();
        }

        /// <summary>
        /// The base handling runs first. A release inside the glyph square then flips the table
        /// between expanded and collapsed.
        /// </summary>
        public override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (m_ExpandButtonBound.Contains(e.X, e.Y))
            {
                if (Table.IsExpanded)
                    Table.Collapse();
                else
                    Table.Expand();
            }
        }

        /// <summary>
        /// Buttons are tested first, so a point on a button returns that button and any other point
        /// inside the bounds returns the header. The result is null outside the bounds and also
        /// while the property is read-only by dependencies, so the header then takes no mouse
        /// input.
        /// </summary>
        public override ElementView QueryHitPoint(int x, int y)
        {
            ElementView v = null;
            if (Bounds.Contains(x, y))
            {
                if (!this.Table.Property.IsReadOnlyByDependencies)
                {
                    foreach (TableHeaderButtonView buttonView in this.m_ToolBarButtons)
                    {
                        v = buttonView.QueryHitPoint(x, y);
                        if (v != null)
                            break;
                    }
                    if (v == null)
                        v = this;
                }
            }
            return v;
        }

        protected override void DrawContent(PaintEventArgs e)
        {
            Rectangle drawRectangle = this.Bounds;
            // The text area loses 14 pixels on the left for the glyph and 18 per button on the
            // right. With Width 200 and three buttons, the text gets 200 - 14 - 54 = 132 pixels.
            drawRectangle.Width -= 14;
            drawRectangle.X += 14;
            int buttonWidth = 18 * this.ToolBarButtons.Count;
            drawRectangle.Width -= buttonWidth;
            if (drawRectangle.Width != 0)
                if (this.Table.Property.IsReadOnlyByDependencies)
                {
                    e.Graphics.DrawString(Text, Core.Font, SystemBrushes.GrayText, drawRectangle, StringFormat);
                }
                else
                {
                    e.Graphics.DrawString(Text, Core.Font, SystemBrushes.ControlText, drawRectangle, StringFormat);
                }
            // Buttons are painted only while the table is expanded and editable, and only if they
            // lie fully inside the header bounds.
            if (!this.Table.Property.IsReadOnlyByDependencies)
                if (this.Table.IsExpanded)
                {
                    foreach (TableHeaderButtonView buttonView in this.ToolBarButtons)
                    {
                        if (this.Bounds.Contains(buttonView.Bounds))
                            buttonView.Draw(e);
                    }
                }
            Renderer.DrawGlyph(e.Graphics, m_ExpandButtonBound, Table.IsExpanded, false);
            e.Graphics.DrawLine(SystemPens.Control, new Point(Bounds.X + Bounds.Width, Bounds.Y), new Point(Bounds.X + Bounds.Width, Bounds.Y + Bounds.Height - 1));
            e.Graphics.DrawLine(SystemPens.Control, new Point(Bounds.X + Bounds.Width, Bounds.Y), new Point(Bounds.X + Bounds.Width, Bounds.Y + Bounds.Height - 1));

            // When the table's scrollbar has moved from zero, a shadow and highlight pair is drawn
            // along the right edge.
            if (this.Table != null &&
                this.Table.ScrollBar != null &&
                this.Table.ScrollBar.Value != 0)
            {
                e.Graphics.DrawLine(SystemPens.ButtonShadow, new Point(Bounds.X + Bounds.Width, Bounds.Y - 1), new Point(Bounds.X + Bounds.Width, Bounds.Y + Bounds.Height));
                e.Graphics.DrawLine(SystemPens.ButtonHighlight, new Point(Bounds.X - 1 + Bounds.Width, Bounds.Y - 1), new Point(Bounds.X - 1 + Bounds.Width, Bounds.Y + Bounds.Height));
            }
        }

        /// <summary>
        /// Both move buttons are disabled first and the header repainted, so a selection outside
        /// this table leaves them disabled.
        /// </summary>
        private void Core_ItemSelected(object sender, EventArgs e)
        {
            if (m_MoveUpButton != null &&
                m_MoveUpButton != null)
            {
                m_MoveDownButton.ButtonState = TableHeaderButtonState.Disabled;
                m_MoveUpButton.ButtonState = TableHeaderButtonState.Disabled;
                Core.Invalidate(Bounds);
                if (Core.SelectedItem != null && Core.SelectedItem is RowElementView &&
                    (Core.SelectedItem as RowElementView).Table == this.Table)
                {
                    m_LastSelectedItem = Core.SelectedItem;
                    RowElementView rowElementView = m_LastSelectedItem as RowElementView;
                    // Buttons are re-enabled only for a row of this table that has at least one
                    // sibling. Move down needs a row that is not last plus MoveDownEnabled, and
                    // move up needs a row that is not first plus MoveUpEnabled. For example, with
                    // three rows, index 0 enables only down and index 2 enables only up.
                    if (this.Table.Childs.Count > 1)
                    {
                        if (rowElementView.Index + 1 < this.Table.Childs.Count &&
                            Table.Property.MoveDownEnabled)
                        {
                            m_MoveDownButton.ButtonState = TableHeaderButtonState.Normal;
                        }
                        if (rowElementView.Index > 0 &&
                            Table.Property.MoveUpEnabled)
                        {
                            m_MoveUpButton.ButtonState = TableHeaderButtonState.Normal;

                        }
                    }
                }
            }
        }

        /// <summary>
        /// A disabled button raises no MouseUp, so this runs only after Core_ItemSelected has
        /// enabled the button for the remembered row.
        /// </summary>
        private void MoveDownButton_MouseUp(object sender, MouseEventArgs e)
        {
            if (m_LastSelectedItem is RowElementView)
                this.Table.MoveDown((m_LastSelectedItem as RowElementView).Index);
        }

        private void MoveUpButton_MouseUp(object sender, MouseEventArgs e)
        {
            if (m_LastSelectedItem is RowElementView)
                this.Table.MoveUp((m_LastSelectedItem as RowElementView).Index);
        }

        /// <summary>
        /// Keeps the new button in step with IsAddPossible each time the table property reports an
        /// add-state change.
        /// </summary>
        private void OnAddStateChanged(object sender, EventArgs e)
        {
            if (m_NewButton != null)
                m_NewButton.ButtonState = Table.Property.IsAddPossible ? TableHeaderButtonState.Normal : TableHeaderButtonState.Disabled;
        }

        /// <summary>
        /// After the item is added, the whole core is invalidated, not just the header, because the
        /// table's rows change.
        /// </summary>
        private void m_NewButton_MouseUp(object sender, MouseEventArgs e)
        {
            Table.AddNewItem();
            this.Table.Core.Invalidate();
        }
        #endregion
    }
}
