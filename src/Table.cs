using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using torneTec.Visualization.PropertyGrid.ContextMenu;

namespace torneTec.Visualization.PropertyGrid
{
    /// <summary>
    /// Holds data used by the grid for a collection property
    /// </summary>
    internal class Table : GridBaseExpandableItem, ISupportPropertyAccess
    {
        #region fields
        
        /// <summary>
        /// Instance of the <see cref="TablePropertyHolder"/> that has been used to setup the <see cref="Table"/>
        /// </summary>
        private TablePropertyHolder m_PropertyHolder;
        
        /// <summary>
        /// Header cells displayed at the top of the <see cref="Table"/>
        /// </summary>
        private List<TableHeaderCell> m_Headers;
        
        /// <summary>
        /// Optional horizontal scroll bar, only set when the <see cref="Table"/> exceeds the grid client rectangle.
        /// </summary>
        private HScrollBar m_ScrollBar;
        
        /// <summary>
        /// Seperator region of this <see cref="Table"/>
        /// </summary>
        private SeperatorRegion m_SeperatorRegion;
        
        /// <summary>
        /// Width of a row when a user starts to change a column width
        /// </summary>
        private int m_LastRowWidth;
        
        /// <summary>
        /// Last horizontal scroll bar position
        /// </summary>
        private int m_LastScrollValue = -1;
        
        /// <summary>
        /// Index of the selected column
        /// </summary>
        private int m_SelectedColummIndex = -1;
        #endregion

        #region constructor

        /// <summary>
        /// Initiailizes a new instance of the <see cref="Table"/> class.
        /// </summary>
        /// <param name="propHolder">Instance of the <see cref="TablePropertyHolder"/> class that has been used to setup the table.</param>
        /// <param name="core">Instanced of the <see cref="Core"/> class to by used for rendering.</param>
        /// <param name="parent">Instance of the <see cref="IGridExpandable"/> that owns this <see cref="Table"/>.</param>
        public Table(TablePropertyHolder propHolder, Core core, IGridExpandable parent)
            : base(core, parent)
        {
            // The holder is stored first because every step below reads it through Property, and
            // the seperators must exist before Initialize sets their positions.
            m_PropertyHolder = propHolder;
            InitializeSeperators();
            Initialize();
            // The seperator region is registered with the core only after Initialize has placed
            // every column, so the core never sees a region with unset positions.
            Core.AddSeperatorRegion(Seperators);
            Seperators.SeperatorChanged += new SperatorChangedEventHandler(SeperatorRegion_SeperatorChanged);
            Property.ListChanged += new EventHandler(TablePropertyHolder_ItemCountChanged);
            Property.RemoveStateChanged += new EventHandler(Property_RemoveStateChanged);
        }
        #endregion

        #region private methods

        /// <summary>
        /// Initialized all the table childs, including header cells, table cells
        /// </summary>
        private void Initialize()
        {
            // On a rebuild the previous header cells are disposed before the list is replaced, so
            // they do not stay attached to the table.
            if (m_Headers != null)
            {
                foreach (TableHeaderCell headerCell in m_Headers)
                {
                    headerCell.Dispose();
                }
            }
            m_Headers = new List<TableHeaderCell>();

            // Column 0 is the row description column; its sort order of int.MaxValue is meant to
            // keep it in front when HeaderCells.Sort runs.
            FirstTableHeaderCell firstHeaderCell = new FirstTableHeaderCell(this, Property.TableDisplayName, 0);
            firstHeaderCell.SortOrderID = int.MaxValue;
            this.HeaderCells.Add(firstHeaderCell);
            Size textSize = TextRenderer.MeasureText(Property.TableDisplayName, Core.Font);
            int defaultWidth = 0;
            // A configured row description width wins over the measured caption width; both get 60
            // pixels of padding, so a caption measuring 80 gives a width of 140.
            if (Property.RowDescriptionDefaultWidth != 0)
            {
                defaultWidth = Property.RowDescriptionDefaultWidth + 60;
            }
            else
            {
                defaultWidth = textSize.Width + 60;
            }
            // A width stored earlier for this list item type and column overrides the computed
            // default, so user resized columns survive a rebuild.
            Core.SeperatorRegionStorage.TryGetInfo(Property.ListItemType, 0, ref defaultWidth);
            Seperators.SetSeperatorPositionRelative(0, defaultWidth);
            int headerCellIndex = 1;
            for (int i = 0; i < Property.ListMemberPropertyDescriptors.Count; i++)
            {
                PropertyDescriptor pdesc = Property.ListMemberPropertyDescriptors[i];
                // Only visible members get a header cell, so header indices count visible columns
                // and can differ from the descriptor index i.
                if (Property.VisibleProperties.ContainsKey(pdesc.Name))
                {
                    int? sortOrderIndex = Property.GetSortOrderByPropertyName(pdesc.Name);
                    string displayName = pdesc.Name;
                    // A descriptor display name that is set and differs from the property name
                    // overrides the configured header text.
                    if (Property.HeaderText.ContainsKey(pdesc.Name))
                    {
                        displayName = Property.HeaderText[pdesc.Name];
                    }
                    if (pdesc.DisplayName != null && pdesc.DisplayName != pdesc.Name && pdesc.DisplayName != string.Empty)
                    {
                        displayName = pdesc.DisplayName;
                    }
                    TableHeaderCell headerCell = new TableHeaderCell(this, displayName, headerCellIndex);
                    headerCell.Description = pdesc.Description;
                    headerCell.SortOrderID = sortOrderIndex;
                    HeaderCells.Add(headerCell);

                    Size displayNameSize = TextRenderer.MeasureText(displayName, Core.Font);
                    int defWidth = Property.GetDefaultWidth(pdesc.Name);
                    // A default width of -1 means none is configured; the measured display name
                    // plus 4 pixels is used instead.
                    if (defWidth == -1)
                    {
                        defWidth = displayNameSize.Width + 4;
                    }
                    headerCell.DefaultWidth = defWidth;
                    headerCellIndex++;
                }
            }
            // Sorting reorders the columns, so the seperator widths are applied in a second pass
            // over the sorted order rather than inside the loop above.
            this.HeaderCells.Sort();
            headerCellIndex = 0;
            foreach (TableHeaderCell headerCell in this.HeaderCells)
            {
                // Index 0 is skipped because the row description column was already positioned
                // above.
                if (headerCellIndex != 0)
                {
                    defaultWidth = headerCell.DefaultWidth;
                    Core.SeperatorRegionStorage.TryGetInfo(Property.ListItemType, headerCellIndex, ref defaultWidth);
                    Seperators.SetSeperatorPositionRelative(headerCellIndex, defaultWidth);
                }
                headerCellIndex++;
            }
            int index = 0;
            // Rows are linked as a doubly linked sibling chain in list order; the first row has no
            // previous sibling and the last keeps no next sibling.
            foreach (RowPropertyHolder prop in m_PropertyHolder.Rows)
            {
                Row newRow = new Row(prop, this, index);
                this.Childs.Add(newRow);
                if (index == 0)
                {
                    newRow.PrevSibling = null;
                }
                else
                {
                    newRow.PrevSibling = this.Childs[index - 1];
                    this.Childs[index - 1].NextSibling = newRow;
                }
                index++;
            }
            // The scroll bar is created only when none exists, so repeated calls to Initialize add
            // no further scroll bar controls.
            InitializeScrollBar();
        }

        /// <summary>
        /// Initializes the seperators of the <see cref="Table"/>.
        /// </summary>
        private void InitializeSeperators()
        {
            if (Property.ListMemberPropertyDescriptors != null)
            {
                int propCount = Property.ListMemberPropertyDescriptors.Count;
                if (Seperators != null)
                {
                    Seperators.EndSeperatorMove -= new EventHandler(SeperatorRegion_EndSeperatorMove);
                    Seperators.StartSeperatorMove -= new EventHandler(SeperatorRegion_StartSeperatorMove);
                }
                // The region has one seperator more than there are member descriptors to cover the
                // row description column.
                Seperators = new SeperatorRegion(propCount + 1, this);
                Seperators.SperatorRegionStorage = this.Core.SeperatorRegionStorage;
                Seperators.EndSeperatorMove += new EventHandler(SeperatorRegion_EndSeperatorMove);
                Seperators.StartSeperatorMove += new EventHandler(SeperatorRegion_StartSeperatorMove);
            }
        }
        #endregion

        #region events

        /// <summary>
        /// Handles the RemoveStateChanged event of the Property control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void Property_RemoveStateChanged(object sender, EventArgs e)
        {
            Core.Invalidate(this.Bounds);
        }

        /// <summary>
        /// Handles the StartSeperatorMove event of the seperator region.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        void SeperatorRegion_StartSeperatorMove(object sender, EventArgs e)
        {
            // The width of the first cell of the first row is recorded when a column drag starts;
            // with no rows or no cells it stays unchanged.
            if (this.Childs.Count != 0)
            {
                if ((this.Childs[0] as Row).Cells.Count != 0)
                {
                    m_LastRowWidth = (this.Childs[0] as Row).Cells[0].Bounds.Width;
                }
            }
        }

        /// <summary>
        /// Initializes the horizontal scroll bar.
        /// </summary>
        private void InitializeScrollBar()
        {
            if (this.ScrollBar == null)
            {
                this.ScrollBar = new HScrollBar();
                if (this.ScrollBar != null)
                {
                    this.ScrollBar.Visible = false;
                    this.ScrollBar.ValueChanged += new EventHandler(ScrollBar_Scroll);
                    this.ScrollBar.MouseEnter += new EventHandler(ScrollBar_MouseEnter);
                    this.ScrollBar.MouseLeave += new EventHandler(ScrollBar_MouseLeave);
                    Core.Controls.Add(this.ScrollBar);
                }
            }
        }

        /// <summary>
        /// Handles the ItemCountChanged event of the TablePropertyHolder control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void TablePropertyHolder_ItemCountChanged(object sender, EventArgs e)
        {
            // Changes raised while the table itself rebuilds or writes a value are ignored,
            // otherwise the rebuild would run again from inside itself.
            if (!Property.IgnoreItemCountChangedEvent && !Property.PropertyGridValueChangeLock)
            {
                if (this.OwningItem is GridBaseExpandableItem)
                {
                    ReInitialize();
                }
                Core.UpdateExtent();
                Core.Invalidate();

            }
        }

        /// <summary>
        /// Handles the EndSeperatorMove event of the SeperatorRegion control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void SeperatorRegion_EndSeperatorMove(object sender, EventArgs e)
        {
            if (m_LastRowWidth != 0 && this.Childs.Count != 0)
            {
                {
                    if ((this.Childs[0] as Row).Cells.Count != 0)
                    {
                        int rowWidth = (this.Childs[0] as Row).Cells[0].Bounds.Width;
                    }
                }
            }
            // Assigning Bounds to itself reruns the layout of header cells, rows and scroll bar
            // with the new column widths.
            Bounds = Bounds;
        }

        /// <summary>
        /// Handles the SeperatorChanged event of the SeperatorRegion control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="torneTec.Visualization.PropertyGrid.SperatorChangedEventArgs"/> instance containing the event data.</param>
        private void SeperatorRegion_SeperatorChanged(object sender, SperatorChangedEventArgs e)
        {
            Bounds = this.Bounds;
        }

        /// <summary>
        /// Handles the MouseEnter event of the ScrollBar control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void ScrollBar_MouseEnter(object sender, EventArgs e)
        {
            Core.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Handles the MouseLeave event of the ScrollBar control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void ScrollBar_MouseLeave(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Handles the Scroll event of the ScrollBar control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void ScrollBar_Scroll(object sender, EventArgs e)
        {
            if (ScrollBar != null && m_LastScrollValue != ScrollBar.Value)
            {
                // The active edit control is closed and its data written before the view moves, so
                // the editor does not stay at the old position.
                Core.RemoveControl(true);
                Core.UpdateExtent();
                Core.Invalidate(this.Bounds);
                // The remembered value is 0 while the bar is hidden, matching
                // HorizontalScrollOffset, which also treats a hidden bar as no offset.
                if (ScrollBar.Visible)
                {
                    m_LastScrollValue = ScrollBar.Value;
                }
                else
                {
                    m_LastScrollValue = 0;
                }
            }
        }
        #endregion

        #region internal

        /// <summary>
        /// Gets or sets the index of the selected colummn.
        /// </summary>
        /// <value>The index of the selected colummn.</value>
        internal int SelectedColummIndex
        {
            get { return m_SelectedColummIndex; }
            set
            {
                m_SelectedColummIndex = value;
                // -1 means no column is selected and clears the footer texts; any other value must
                // be a valid cell index of the first row.
                if (value != -1)
                {
                    if (this.Childs.Count != 0 && this.Childs != null && this.Childs.Count != 0 &&
                        (this.Childs[0] as Row) != null && (this.Childs[0] as Row).Cells != null && (this.Childs[0] as Row).Cells.Count != 0)
                    {
                        this.Core.ParentGrid.FooterHeaderText = (this.Childs[0] as Row).Cells[value].Property.DisplayName;
                        this.Core.ParentGrid.FooterText = (this.Childs[0] as Row).Cells[value].Property.Description;
                    }
                }
                else
                {
                    this.Core.ParentGrid.FooterHeaderText = "";
                    this.Core.ParentGrid.FooterText = "";
                }
            }
        }

        /// <summary>
        /// Add a new entry to the <see cref="Table"/>.
        /// </summary>
        internal virtual void AddNewItem()
        {
            Property.AddListItem();
            // The rebuild runs here only when the list change event is not already being
            // suppressed.
            if (!this.Property.IgnoreItemCountChangedEvent && this.OwningItem is GridBaseExpandableItem)
            {
                ReInitialize();
            }
        }

        /// <summary>
        /// Move the item at the specified index one step down.
        /// </summary>
        /// <param name="index">The index of the item to move.</param>
        internal void MoveDown(int index)
        {
            Property.MoveDown(index);
            ReInitialize();
            Core.UpdateExtent();
            // After the move the item sits at index + 1, which is selected when that row exists.
            if (this.Childs.Count > index + 1)
            {
                Core.SelectItem(this.Childs[index + 1]);
            }
            Core.Invalidate();
        }

        /// <summary>
        /// Removes all sperators
        /// </summary>
        internal void RemoveAllSperators()
        {
            if (Seperators != null)
            {
                Core.RemoveSeperatorRegion(Seperators);
            }
        }

        /// <summary>
        /// Removes the active edit control of the grid.
        /// </summary>
        /// <param name="writeData">if set to <c>true</c> [write data].</param>
        internal void RemoveControl(bool writeData)
        {
            Core.RemoveControl(writeData);
        }

        /// <summary>
        /// Move the item at the specified index one step up.
        /// </summary>
        /// <param name="index">The index of the item to move.</param>
        internal void MoveUp(int index)
        {
            Property.MoveUp(index);
            this.ReInitialize();
            Core.UpdateExtent();
            // After the move the item sits at index - 1, which is selected.
            if (this.Childs.Count > index - 1)
            {
                Core.SelectItem(this.Childs[index - 1]);
            }
            Core.Invalidate();
        }

        /// <summary>
        /// Reinitializes the specified table.
        /// </summary>
        internal void ReInitialize()
        {
            // While the table rebuilds, its own handlers are detached and list change events are
            // ignored, so the rebuild does not trigger itself; the order of detach, rebuild and
            // reattach must be kept.
            Core.SuspendLayout();
            if (Seperators != null)
            { 
                Seperators.SeperatorChanged -= new SperatorChangedEventHandler(SeperatorRegion_SeperatorChanged);
            }
            Property.ListChanged -= new EventHandler(TablePropertyHolder_ItemCountChanged);
            Property.RemoveStateChanged -= new EventHandler(Property_RemoveStateChanged);
            Property.IgnoreItemCountChangedEvent = true;
            foreach (GridBaseItem item in Childs)
            {
                item.Dispose();
            }
            // The holder refreshes its rows before Update rebuilds the rows from them.
            Property.Update();
            Core.PropertyIdentifierCollector.FireEndCollecting();
            Update(); 
            Seperators.SeperatorChanged += new SperatorChangedEventHandler(SeperatorRegion_SeperatorChanged);
            Property.ListChanged += new EventHandler(TablePropertyHolder_ItemCountChanged);
            Property.RemoveStateChanged += new EventHandler(Property_RemoveStateChanged);
            Core.ResumeLayout(true);
            // The ignore flag is cleared only after layout resumes and handlers are reattached.
            Property.IgnoreItemCountChangedEvent = false;
            Core.UpdateExtent(); 
            Core.UpdateScrollPosition();

        }

        /// <summary>
        /// Removes the given row after the user confirmed it.
        /// </summary>
        /// <param name="row">The row to be removed.</param>
        protected internal virtual void RemoveItem(Row row)
        {
            // The index is taken before the rebuild, because the row object is disposed by
            // ReInitialize.
            int index = row.Index;
            DialogResult result = MessageBox.Show(Properties.Resources.TABLE_DELETE_ITEM_QUESTION, Properties.Resources.TABLE_DELETE_ITEM_CAPTION, MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            if (result == DialogResult.OK)
            {
                Property.RemoveListItem(row.Index);
                ReInitialize();
            }
            Core.ParentGrid.BringToFront();
            Core.Focus();
            // Selection stays at the same position when a row follows, falls back to the previous
            // row when the last row was removed, and goes to the table itself when no rows remain.
            if (this.Childs.Count > index)
            {
                Core.SelectItem(Childs[index]);
            }
            else if (Childs.Count != 0)
            {
                Core.SelectItem(Childs[index - 1]);
            }
            else
            {
                Core.SelectItem(this);
            }
            Core.UpdateExtent();
            Core.UpdateScrollPosition();
        }
        #endregion

        #region public

        /// <summary>
        /// Gets the <see cref="torneTec.Visualization.PropertyGrid.TablePropertyHolder"/> instance of this <see cref="torneTec.Visualization.PropertyGrid.Table"/>.
        /// </summary>
        /// <value>The <see cref="torneTec.Visualization.PropertyGrid.TablePropertyHolder"/> instance of this <see cref="torneTec.Visualization.PropertyGrid.Table"/>.</value>
        public TablePropertyHolder Property
        {
            get { return m_PropertyHolder; }
        }

        /// <summary>
        /// Gets the header cells that are displayed at the top of the table.
        /// </summary>
        /// <value>The header cells of the table.</value>
        public List<TableHeaderCell> HeaderCells
        {
            get { return m_Headers; }
        }

        /// <summary>
        /// Gets or sets the horizontal scroll bar (If set).
        /// </summary>
        /// <value>The scroll bar.</value>
        public virtual HScrollBar ScrollBar
        {
            get { return m_ScrollBar; }
            set { m_ScrollBar = value; }
        }

        /// <summary>
        /// Gets the offset of the horizontal scroll position.
        /// </summary>
        /// <value>The horizontal scroll offset.</value>
        public virtual int HorizontalScrollOffset
        {
            get
            {
                int offset = 0;
                if (ScrollBar != null && ScrollBar.Visible)
                {
                    offset = ScrollBar.Value;
                }
                // The offset is never negative, so callers can subtract it from x coordinates
                // directly.
                if (offset < 0)
                {
                    offset = 0;
                }
                return offset;
            }
        }

        /// <summary>
        /// Gets or sets the seperator region. Defining positions of column lines within <see cref="torneTec.Visualization.PropertyGrid.Table"/>.
        /// </summary>
        /// <value>The seperator region.</value>
        public SeperatorRegion Seperators
        {
            get { return m_SeperatorRegion; }
            private set { m_SeperatorRegion = value; }
        }
        /// <summary>
        /// Called when drawing the cell borders.
        /// </summary>
        /// <param name="g">The instance of the graphics object used for drawing.</param>
        /// <param name="r">Bounds to be used for drawing.</param>
        public virtual void DrawCellBorder(Graphics g, Rectangle r)
        {
            g.DrawRectangle(Core.ParentGrid.TableBorderPen, r);
        }

        /// <summary>
        /// Called when the item has to be drawn.
        /// </summary>
        /// <param name="e">Arguments of the paint event.</param>
        public override void Draw(PaintEventArgs e)
        {
            Rectangle drawingBounds = this.Bounds;
            if (drawingBounds.IntersectsWith(e.ClipRectangle))
            {
                if (IsExpanded)
                {
                    // Rows are drawn before the header cells, and the first header cell last, so
                    // the header and the fixed description column paint over horizontally scrolled
                    // content.
                    foreach (Row row in Childs)
                    {
                        row.Draw(e);
                    }

                    foreach (TableHeaderCell headerCell in this.HeaderCells)
                    {
                        if (!(headerCell is FirstTableHeaderCell))
                        {
                            headerCell.Draw(e);
                        }
                    }
                    if (HeaderCells.Count != 0)
                    {
                        HeaderCells[0].Draw(e);
                    }
                }
                Rectangle leftBorderBounds = this.Bounds;
                leftBorderBounds.Width = LeftBorderSize - 1;
                leftBorderBounds.X += 1;
                leftBorderBounds.Y += Core.CellHeight;
                leftBorderBounds.Height -= Core.CellHeight;
                XGridRenderer.DrawLeftBorder(e.Graphics, leftBorderBounds);
                HeaderCells[0].Draw(e);
                if (IsExpanded && Childs.Count!=0)
                {
                    Rectangle bounds = Childs[0].Bounds;
                    int right = bounds.Width + Childs[0].Bounds.X;
                    // When the rows end before the client width, the area to their right is filled
                    // with the background colour so no stale pixels remain.
                    if (right < Core.InternalClientRectangle.Width)
                    {
                        Rectangle r = new Rectangle(right + 1, this.Bounds.Y, Core.InternalClientRectangle.Width - 1 - right, this.Bounds.Height);
                        SolidBrush b = new SolidBrush(Core.BackColor);
                        e.Graphics.FillRectangle(b, r);
                        b.Dispose();
                    }
                }
                e.Graphics.DrawRectangle(SystemPens.ActiveBorder, this.Bounds);
                if (IsSelected)
                {
                    Rectangle b = this.Bounds;
                    b.X += 1;
                    b.Width -= 1;
                    b.Y += 1;
                    b.Height -= 1;
                    ControlPaint.DrawBorder(e.Graphics, b, System.Drawing.Color.Black, ButtonBorderStyle.Dashed);
                }
            }
        }

        /// <summary>
        /// Returns the table or one of its child for a given hit point.
        /// </summary>
        /// <param name="x">X coordinate of the hit point.</param>
        /// <param name="y">Y coordinate of the hit point.</param>
        /// <returns>The grid item responsible for the hit point.</returns>
        public override IGridItem QueryHitPoint(int x, int y)
        {
            IGridItem result = null;
            if (this.Bounds.Contains(x, y))
            {
                result = this;
                foreach (TableHeaderCell headerCell in HeaderCells)
                {
                    IGridItem hitItem = headerCell.QueryHitPoint(x, y);
                    if (hitItem != null)
                    {
                        result = hitItem;
                        break;
                    }
                }
                if (result == this)
                {
                    foreach (Row row in Childs)
                    {
                        IGridItem hitItem = row.QueryHitPoint(x, y);
                        if (hitItem != null)
                        {
                            result = hitItem;
                            break;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Called when the item becomes visible or invisible.
        /// </summary>
        /// <param name="sender">SOurce of the event.</param>
        /// <param name="e">Informtion about the newly visible state.</param>
        public override void OnVisibleChanged(object sender, VisibleChangeEventArgs e)
        {
            if (ScrollBar != null)
            {
                // A hidden or collapsed table resets and hides its scroll bar so the control does
                // not float over other items.
                if (!e.IsVisible || !IsExpanded)
                {
                    ScrollBar.Value = 0;
                    ScrollBar.Visible = false;
                }
                base.OnVisibleChanged(sender, e);
            }
        }

        /// <summary>
        /// Calls the when the item shal expand for showning child items.
        /// </summary>
        public override void Expand()
        {
            base.Expand();
            Bounds = this.Bounds;
        }

        /// <summary>
        /// Resets the item.
        /// </summary>
        public override void Update()
        {
            SelectedColummIndex = -1;
            // The current seperator region is kept and restored after Initialize, so column
            // positions survive the rebuild; the region created by InitializeSeperators is
            // discarded, and the move handlers it took off the kept region are put back.
            SeperatorRegion keptSeperators = null;
            if (Seperators != null)
            {
                keptSeperators = Seperators;
            }
            RemoveAllSperators();
            Childs.Clear();
            if (ScrollBar != null)
            {
                Core.Controls.Remove(ScrollBar);
                ScrollBar.Dispose();
                ScrollBar = null;
            }
            InitializeSeperators();
            Initialize();
            if (keptSeperators != null)
            {
                Seperators = keptSeperators;
                Seperators.EndSeperatorMove += new EventHandler(SeperatorRegion_EndSeperatorMove);
                Seperators.StartSeperatorMove += new EventHandler(SeperatorRegion_StartSeperatorMove);
            }
            Core.AddSeperatorRegion(Seperators);
        }

        /// <summary>
        /// Gets or sets the bounds of the table.
        /// </summary>
        /// <value>The bounds of the table.</value>
        public override Rectangle Bounds
        {
            get { return base.Bounds; }
            set
            {
                int horOffset = 0;
                if (ScrollBar != null && ScrollBar.Visible)
                {
                    horOffset = ScrollBar.Value;
                }

                bool updateScroll = false;
                Rectangle r = value;
                // The inner rectangle is shrunk by one pixel on each top and left edge to leave
                // room for the table border.
                r.Y += 1;
                r.Height -= 1;
                r.X += 1;
                r.Width -= 1;
                if (r.Y < 0)
                {
                    r.Y = 0;
                }
                if (IsExpanded)
                {
                    int hIndex = 0;
                    int w = 0;
                    foreach (TableHeaderCell headerCell in HeaderCells)
                    {
                        w = Seperators.GetSeperatorPosition(hIndex);
                        r.Height = Core.CellHeight - 1;
                        r.Width = w;
                        // The first header cell never scrolls horizontally; all other header cells
                        // shift left by the scroll offset.
                        if (headerCell is FirstTableHeaderCell)
                        {
                            // With no member columns the single header cell spans to the right
                            // edge of the client area.
                            if (HeaderCells.Count == 1)
                            {
                                headerCell.Bounds = new Rectangle(r.X, r.Y, Core.InternalClientRectangle.Width - r.X, r.Height);
                            }
                            else
                            {
                                headerCell.Bounds = new Rectangle(r.X, r.Y, r.Width, r.Height);
                            }
                        }
                        else
                        {
                            headerCell.Bounds = new Rectangle(r.X - horOffset, r.Y, r.Width, r.Height);
                        }
                        r.X += w;
                        hIndex++;
                    }
                }
                else if (HeaderCells.Count != 0)
                {
                    HeaderCells[0].Bounds = r;
                }
                Rectangle b = value;
                b.Height = Core.CellHeight;
                Rectangle rowBounds = b;
                if (IsExpanded)
                {
                    rowBounds.Y += Core.CellHeight;
                }
                // Rows start after the left border and, when expanded, below the header row.
                rowBounds.X += LeftBorderSize;
                rowBounds.Width -= LeftBorderSize;
                if (IsExpanded)
                {
                    foreach (GridBaseItem child in Childs)
                    {
                        child.Bounds = new Rectangle(rowBounds.X - horOffset, rowBounds.Y, rowBounds.Width, rowBounds.Height);
                        rowBounds.Y = rowBounds.Y + child.Bounds.Height;
                    }
                }
                

                // Height is the sum of rows plus header; a collapsed table reserves one row, and
                // an editable table reserves one more row for the add line.
                b.Height = rowBounds.Y - value.Y;
                if (!IsExpanded)
                {
                    b.Height += Core.CellHeight;
                }
                if (!Property.IsReadOnly)
                {
                    b.Height += Core.CellHeight;
                }

                if (Childs.Count != 0 && IsExpanded && HeaderCells.Count != 1)
                {
                    Row firstRow = Childs[0] as Row;
                    Rectangle currentBounds = Bounds;
                    if (currentBounds.Width != 0)
                    {
                        Rectangle lastRowBounds = Childs[Childs.Count - 1].Bounds;
                        Rectangle rowDescbounds = firstRow.Description.Bounds;
                        Rectangle firstCellBounds=Rectangle.Empty;
                        if (firstRow.Cells.Count != 0)
                        {
                            firstCellBounds = firstRow.Cells[0].Bounds;
                        }
                        // The gap between the end of the row description and the first cell is
                        // added to the right edge used to decide whether a scroll bar is needed.
                        int descriptionGap = (rowDescbounds.X + rowDescbounds.Width + 1) - (firstCellBounds.X);
                        if (lastRowBounds.Width != 0)
                        {
                            int right = lastRowBounds.Width + lastRowBounds.X + descriptionGap;
                            // Example: with a last row ending at 900, a gap of 1, no offset and a
                            // client width of 800, the right edge 901 exceeds 800 and a scroll bar
                            // row is added.
                            if (right + horOffset > Core.InternalClientRectangle.Width)
                            {
                                if (ScrollBar != null && !ScrollBar.Visible)
                                {
                                    updateScroll = true;
                                }
                                b.Height += Core.CellHeight;
                                Rectangle scrollBarBounds = new Rectangle(b.X + LeftBorderSize + 1,
                                b.Y + b.Height - Core.CellHeight + 1,
                                b.Width - LeftBorderSize - 1, Core.CellHeight - 2);
                                // When the scroll bar row falls below the visible client area
                                // while the table body is still visible, the bar is pinned to the
                                // bottom of the client area.
                                if (Core.ClientRectangle.Height < scrollBarBounds.Y + Core.CellHeight)
                                {
                                    Rectangle testRect = b;
                                    testRect.Y += Core.CellHeight * 2;
                                    testRect.Height -= Core.CellHeight * 2;
                                    if (testRect.IntersectsWith(Core.ClientRectangle))
                                    {
                                        scrollBarBounds.Y = Core.ClientRectangle.Height - scrollBarBounds.Height;
                                    }
                                }
                                if (ScrollBar != null)
                                {
                                    if (scrollBarBounds.IntersectsWith(HeaderCells[0].Bounds))
                                    {
                                        ScrollBar.Visible = false;
                                    }
                                    ScrollBar.Bounds = scrollBarBounds;
                                    if (!ScrollBar.Visible)
                                    {
                                        ScrollBar.Visible = !scrollBarBounds.IntersectsWith(HeaderCells[0].Bounds);
                                        // A bar over the header stays hidden, and setting Visible
                                        // can stay false while the control is not shown, so no
                                        // scroll update is requested in either case.
                                        if (!ScrollBar.Visible)
                                        {
                                            updateScroll = false;
                                        }
                                    }
                                    if (ScrollBar.Maximum != right + horOffset)
                                    {
                                        ScrollBar.Minimum = 0;
                                        ScrollBar.Maximum = right;
                                        ScrollBar.LargeChange = Math.Max(1, Core.InternalClientRectangle.Width);
                                        ScrollBar.SmallChange = 1;
                                        
                                        int visibleRight = horOffset + Core.InternalClientRectangle.Width;
                                        {
                                            // When the content is narrower than the visible area
                                            // at the current offset, the value is pulled back so
                                            // no empty space is scrolled into view, clamped to
                                            // Minimum and Maximum.
                                            if (right < visibleRight - 1)
                                            {
                                                int pulledBackValue = horOffset + (right - (visibleRight));
                                                ScrollBar.Value = Math.Min(ScrollBar.Maximum,
                                                    Math.Max(ScrollBar.Minimum, pulledBackValue));
                                            }
                                        }
                                    }
                                }
                            }
                            else if (ScrollBar.Visible&&ScrollBar!=null)
                            {
                                ScrollBar.Visible = false;
                                updateScroll = true;
                            }
                        }
                    }
                }
                if (!IsExpanded && ScrollBar != null && ScrollBar.Visible)
                {
                    ScrollBar.Visible = false;
                }
                // The base bounds are set before UpdateExtent runs, so the extent is computed from
                // the new height.
                base.Bounds = b;
                if (updateScroll)
                {
                    Core.UpdateExtent();
                    Core.UpdateScrollPosition();
                }
            }
        }

        /// <summary>
        /// Called when the mouse click event occured on this child.
        /// </summary>
        /// <param name="e">Arguments of the mouse event.</param>
        public override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
        }

        /// <summary>
        /// Gets or sets the expand state holder.
        /// </summary>
        /// <value>The expand state holder.</value>
        public override ExpandStateHolder ExpandStateHolder
        {
            get
            {
                return base.ExpandStateHolder;
            }
            set
            {
                base.ExpandStateHolder = value;
                // A holder that reports the expanded state for null expands the table as soon as
                // it is assigned.
                if (value != null && value.GetExpandedState(null))
                {
                    Expand();
                }
            }
        }

        /// <summary>
        /// Called when the mouse is pressed over the table.
        /// </summary>
        /// <param name="e">Arguments of the mouse event.</param>
        public override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            foreach (TableHeaderCell headCell in HeaderCells)
            {
                if (headCell.Bounds.Contains(e.X, e.Y))
                {
                    headCell.OnMouseDown(e);
                }
            }
        }

        /// <summary>
        /// Called if a key is pressed while editing a cell.
        /// </summary>
        /// <param name="e">Arguments for the key event.</param>
        public override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (!Property.IsReadOnlyByDependencies)
            {
                switch (e.KeyCode)
                {
                    case Keys.Insert:
                        if (Property.IsAddPossible)
                        {
                            e.Handled = true;
                            this.AddNewItem();
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Called when the mouse click event is fired over the grid item.
        /// </summary>
        /// <param name="e">MouseEvnetArgs which describe mouse related event arguments.</param>
        public override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            foreach (TableHeaderCell headCell in HeaderCells)
            {
                if (headCell.Bounds.Contains(e.X, e.Y))
                {
                    headCell.OnMouseUp(e);
                }
            }
        }

        /// <summary>
        /// Called when the mouse is moved over the table.
        /// </summary>
        /// <param name="e">Arguments of the mouse event.</param>
        public override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            foreach (TableHeaderCell headCell in HeaderCells)
            {
                if (headCell.Bounds.Contains(e.X, e.Y))
                {
                    headCell.OnMouseMove(e);
                }
            }
        }

        /// <summary>
        /// Called when the mouse leaves the table
        /// </summary>
        /// <param name="e">Arguments for the mouse event.</param>
        public override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
        }

        /// <summary>
        /// Called when the mouse enters the table.
        /// </summary>
        /// <param name="e">Arguments for the mouse event.</param>
        public override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
        }
        #endregion

        public override bool IsExpanded
        {
            get { return base.IsExpanded; }
        }

        #region ContexteMenuSupport

        /// <summary>
        /// Gets The ContextMenu in which the grid shall pass its clientRectangle when the user presses the right mouse button over the grid.
        /// </summary>
        /// <param name="p">Location in the current client rectangle where the user clicked the right mouse button.</param>
        public override ContextMenuStrip GetContexteMenu(System.Drawing.Point p)
        {
            if (Property.IsReadOnlyByDependencies)
            {
                return null;
            }
            ContexteMenuTable menu = new ContexteMenuTable();
            menu.Table = this;
            int index = -1;
            // The last selected row wins; -1 means no row is selected.
            foreach (Row child in Childs)
            {
                if (child.IsSelected)
                {
                    index = child.Index;
                }
            }
            if (!Property.IsAddPossible)
            {
                menu.toolStripMenuItemAdd.Enabled = false;
            }
            if (!Property.IsRemovePossible)
            {
                menu.toolStripMenuItemRemove.Enabled = false;
            }
            if (!Property.SupportsAdd)
            {
                menu.toolStripMenuItemAdd.Enabled = false;
            }
            if (!Property.SupportsRemove || index == -1)
            {
                menu.toolStripMenuItemRemove.Enabled = false;
            }
            // Up needs a row above the selection, Down a row below it; both are disabled for lists
            // that are not sortable.
            if (index < 1 || !Property.MoveUpEnabled)
            {
                menu.toolStripMenuItemUp.Enabled = false;
            }
            if (!(index + 1 < Childs.Count) || !Property.MoveDownEnabled || index == -1)
            {
                menu.toolStripMenuItemDown.Enabled = false;
            }
            if (!Property.IsSortable)
            {
                menu.toolStripMenuItemDown.Enabled = false;
                menu.toolStripMenuItemUp.Enabled = false;
            }
            return menu;
        }

        /// <summary>
        /// Gets The ContextMenu in which the grid shall pass its clientRectangle when the user presses the right mouse button over the grid.
        /// </summary>
        /// <param name="p">Receives the location at which the ContextMenu is shown.</param>
        public override ContextMenuStrip GetContexteMenuAndPosition(out System.Drawing.Point p)
        { 
            p = this.Bounds.Location;
            return GetContexteMenu(p);
        }
        #endregion
        
        /// <summary>
        /// Handlers are detached so the holder, region and scroll bar no longer keep this table
        /// alive; the holder is disposed with the table.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            Property.ListChanged -= new EventHandler(TablePropertyHolder_ItemCountChanged);
            Property.RemoveStateChanged -= new EventHandler(Property_RemoveStateChanged);
            if (Seperators != null)
            {
                Seperators.SeperatorChanged -= new SperatorChangedEventHandler(SeperatorRegion_SeperatorChanged);
                Seperators.EndSeperatorMove -= new EventHandler(SeperatorRegion_EndSeperatorMove);
                Seperators = null;
            }
            
            if (ScrollBar != null)
            {
                ScrollBar.ValueChanged -= new System.EventHandler(ScrollBar_Scroll);
                ScrollBar.MouseEnter -= new EventHandler(ScrollBar_MouseEnter);
                ScrollBar.MouseLeave -= new EventHandler(ScrollBar_MouseLeave);
                Core.Controls.Remove(ScrollBar);
                 
                ScrollBar = null;
            }
            foreach (TableHeaderCell head in this.HeaderCells)
            {
                head.Dispose();
            }
            Property.Dispose();
        }


        BasePropertyHolder ISupportPropertyAccess.Property
        {
            get { return this.Property; }
        }
    }
}
