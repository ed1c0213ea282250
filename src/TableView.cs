/*
 * Lays out, paints and routes input for a property shown as a table: a row of header cells, one
 * RowElementView per list item, a left border strip and a horizontal scroll bar added to the
 * core's controls. Construction creates the separator region first, then headers and rows, then
 * subscribes to separator, list and remove-state events. Column widths come from the
 * SeperatorRegion, and the Bounds setter places headers, rows and the scroll bar from them, so
 * callers rerun layout with Bounds = Bounds. Adding, removing or moving items changes the property
 * container and then calls ReInitialize, which detaches handlers, rebuilds every view and
 * reattaches them.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using torneTec.Visualization.PropertyGrid.ContextMenu;
using System.Collections.Generic;

namespace torneTec.Visualization.PropertyGrid {
    /// <summary>
    /// A Visualization object which visualizes <see cref="TablePropertyContainer"/> instances.
    /// </summary>
    [CLSCompliant(false)]
    internal class TableView : ElementsView {
        /// <summary>
        /// Kept in display order after sorting. CompareTo puts larger SortOrderID values first, so
        /// the name header, given Int32.MaxValue, normally lands at index 0. Positive IDs follow in
        /// descending order, then headers without an ID by text, then zero or negative IDs.
        /// Separator index i matches HeaderCells[i].
        /// </summary>
        List<TableHeaderElementView> headerElements;
        /// <summary>
        /// Last scroll value acted on by ScrollBar_Scroll. Starting at -1 makes the first
        /// ValueChanged differ and be handled.
        /// </summary>
        int lastScrollValue = -1;
        /// <summary>
        /// -1 means no column is selected; the property setter keeps the core's help text in step.
        /// </summary>
        int selectedColummIndex = -1;

        /// <summary>
        /// Creates a new instance.
        /// </summary>
        /// <param name="context">Information about the environment of the object.</param>
        public TableView(ElementViewContext context) :
            base(context) {
            
            // Initialize sets separator positions, so the separators must exist before it runs.
            // The subscriptions come last, in the same order ReInitialize uses to restore them.
            InitializeSeperators();
            Initialize();

            Seperators.SeperatorChanged += SeperatorRegion_SeperatorChanged;
            Property.ListChanged += TablePropertyHolder_ItemCountChanged;
            Property.RemoveStateChanged += Property_RemoveStateChanged;
        }

        public override Rectangle Bounds {
            get {
                return base.Bounds;
            }
            // The whole layout happens here. Header cells go along the separator widths, rows are
            // stacked below the header line, and the scroll bar is placed or hidden. Only after
            // that is this view's own height stored.
            set {
                // Read only while the bar is visible. Column headers and rows are shifted left by
                // it, but the name header is not.
                int horizontalScrollOffset = 0;
                if(ScrollBar != null && ScrollBar.Visible)
                    horizontalScrollOffset = ScrollBar.Value;

                bool scrollBarRepaintNeeded = false;

                // The header area is inset one pixel at top and left so the outline drawn in Draw
                // stays visible. Y is clamped at zero.
                Rectangle headerBounds = value;
                headerBounds.Y += 1;
                headerBounds.Height -= 1;

                headerBounds.X += 1;
                headerBounds.Width -= 1;

                if (headerBounds.Y < 0)
                    headerBounds.Y = 0;

                if (IsExpanded) {
                    int columnIndex = 0;
                    int width;
                    foreach (TableHeaderElementView cell in HeaderCells) {
                        // The separator value for each column index is used as that column's
                        // width, and X advances by it. Example with value.X 0 and widths 120 and
                        // 80: columns start at X 1, 121 and 201.
                        width = Seperators.GetSeperatorPosition(columnIndex);

                        headerBounds.Height = Core.CellHeight - 1;
                        headerBounds.Width = width;

                        if (cell is FirstTableHeaderElementView) {
                            // With no visible member columns, the lone name header stretches to
                            // the right edge of the visible area.
                            if (HeaderCells.Count == 1) {
                                cell.Bounds = new Rectangle(headerBounds.X, headerBounds.Y, Core.VisibleBounds.Width - headerBounds.X, headerBounds.Height);
                            } else {
                                cell.Bounds = new Rectangle(headerBounds.X, headerBounds.Y, headerBounds.Width, headerBounds.Height);
                            }
                        }
                        else {
                            // Column headers scroll with the rows, while the name header above
                            // stays fixed.
                            cell.Bounds = new Rectangle(headerBounds.X - horizontalScrollOffset, headerBounds.Y, headerBounds.Width, headerBounds.Height);
                        }
                        headerBounds.X += width;
                        ++columnIndex;
                    }
                } else if (HeaderCells.Count > 0) {
                    // When collapsed, only the name header is placed, over the whole inset area.
                    HeaderCells[0].Bounds = headerBounds;
                }

                Rectangle newBounds = value;
                // The height starts at one cell line. When expanded, rows are stacked from the
                // second line, and the height becomes the stacked extent. Example with CellHeight
                // 20, value.Y 100 and three 20-pixel rows: the last Y is 180, so the height is 80,
                // plus 20 if the table is not read-only.
                newBounds.Height = Core.CellHeight;
                Rectangle childsBounds = newBounds;

                if (IsExpanded)
                    childsBounds.Y += Core.CellHeight;
                // Rows start right of the left border strip that Draw paints.
                childsBounds.X += LeftBorderSize;
                childsBounds.Width -= LeftBorderSize;

                if (IsExpanded) {
                    foreach (ElementView childView in Childs) {
                        childView.Bounds = new Rectangle(childsBounds.X - horizontalScrollOffset, childsBounds.Y, childsBounds.Width, childsBounds.Height);
                        // Advances by the height the row reports after being given its bounds, not
                        // by the height assigned.
                        childsBounds.Y += childView.Bounds.Height;
                    }
                }

                newBounds.Height = childsBounds.Y - value.Y;

                // When collapsed, the stacked height is zero, so one line is added for the header.
                // A table that is not read-only always gets one more line.
                if (!IsExpanded)
                    newBounds.Height += Core.CellHeight;
                if (!Property.IsReadOnly)
                    newBounds.Height += Core.CellHeight;

                int wholewidth;
                Rectangle lastRowBounds;

                // Horizontal scrolling is only evaluated for an expanded table with rows and at
                // least one member column, and once this view already has a width.
                if (Childs.Count > 0 && IsExpanded && HeaderCells.Count != 1) {
                    if (Bounds.Width != 0) {
                        lastRowBounds = Childs[Childs.Count - 1].Bounds;
                        Rectangle descriptionBounds = ((RowElementView)Childs[0]).Description.Bounds;
                        Rectangle firstCellBounds = Rectangle.Empty;
                        if (((RowElementView)Childs[0]).Cells.Count > 0)
                            firstCellBounds = ((RowElementView)Childs[0]).Cells[0].Bounds;
                        // The gap between the right edge of the first row's description and its
                        // first cell. Added to the last row's right edge, it gives the total
                        // content width.
                        int additionalwidth = descriptionBounds.X + descriptionBounds.Width + 1 - firstCellBounds.X;
                        if (lastRowBounds.Width != 0) {
                            wholewidth = lastRowBounds.Width + lastRowBounds.X + additionalwidth;
                            // Content wider than the visible area, counting what is already
                            // scrolled off, needs the bar. One more cell line is then added to the
                            // height to hold it.
                            if (wholewidth + horizontalScrollOffset > Core.VisibleBounds.Width) {
                                if (ScrollBar != null && !ScrollBar.Visible)
                                    scrollBarRepaintNeeded = true;

                                newBounds.Height += Core.CellHeight;
                                // The bar fills that last cell line, inside the left border, with
                                // one pixel trimmed at each edge.
                                Rectangle barrect = new Rectangle(
                                    newBounds.X + LeftBorderSize + 1,
                                    newBounds.Y + newBounds.Height - Core.CellHeight + 1,
                                    newBounds.Width - LeftBorderSize - 1,
                                    Core.CellHeight - 2);

                                // If the bar would fall below the client area while the table body
                                // is still on screen, it is pinned to the client area's bottom
                                // edge.
                                if (Core.ClientRectangle.Height < barrect.Y + Core.CellHeight) {
                                    Rectangle bodyBounds = newBounds;
                                    bodyBounds.Y += (Core.CellHeight * 2);
                                    bodyBounds.Height -= (Core.CellHeight * 2);

                                    if (bodyBounds.IntersectsWith(Core.ClientRectangle)) {
                                        barrect.Y = Core.ClientRectangle.Height - barrect.Height;
                                    }
                                }
                                if (ScrollBar != null) {
                                    // A bar that would overlap the name header is hidden.
                                    if (barrect.IntersectsWith(HeaderCells[0].Bounds))
                                        ScrollBar.Visible = false;
                                    ScrollBar.Bounds = barrect;
                                    if (!ScrollBar.Visible) {
                                        ScrollBar.Visible = !barrect.IntersectsWith(HeaderCells[0].Bounds);
                                        // A bar over the header stays hidden, and setting Visible
                                        // can fail to stick, for example while the parent is
                                        // hidden; then no repaint is requested.
                                        if (!ScrollBar.Visible)
                                            scrollBarRepaintNeeded = false;
                                    }
                                    // The range is reset only when the maximum differs. Maximum is
                                    // the content width, and LargeChange is the visible width,
                                    // kept at 1 or more.
                                    if (ScrollBar.Maximum != wholewidth + horizontalScrollOffset) {
                                        ScrollBar.Minimum = 0;
                                        ScrollBar.Maximum = wholewidth;
                                        ScrollBar.LargeChange = Math.Max(1, Core.VisibleBounds.Width);
                                        ScrollBar.SmallChange = 1;

                                        int visibleEnd = horizontalScrollOffset + Core.VisibleBounds.Width;
                                        // If the visible span now ends past the content, the value
                                        // is pulled back so the content end meets the visible
                                        // edge, clamped to the range. Example: offset 300, visible
                                        // width 400, content 600 gives visibleEnd 700 and a new
                                        // value of 300 + (600 − 700) = 200.
                                        if (wholewidth < visibleEnd - 1) {
                                            int newValue = horizontalScrollOffset + (wholewidth - visibleEnd);
                                            ScrollBar.Value = Math.Min(ScrollBar.Maximum, Math.Max(ScrollBar.Minimum, newValue));
                                        }
                                    }
                                }
                            } else if (ScrollBar.Visible) {
                                // The content fits again, so the bar is hidden and the changed
                                // height triggers a core relayout below.
                                ScrollBar.Visible = false;
                                scrollBarRepaintNeeded = true;
                            }
                        }
                    }
                }

                // A collapsed table never shows the bar.
                if (!IsExpanded && ScrollBar != null && ScrollBar.Visible)
                    ScrollBar.Visible = false;

                // Stored last because the height depends on the children and the bar placed above.
                base.Bounds = newBounds;

                // Showing or hiding the bar changes this table's height, so the core recomputes
                // its internal layout.
                if (scrollBarRepaintNeeded) {
                    Core.UpdateInternalBounds();
                }
            }
        }

        public override ExpandStateHolder ExpandStateHolder {
            get {
                return base.ExpandStateHolder;
            }
            set {
                base.ExpandStateHolder = value;
                // Restores a saved expanded state, queried with a null argument, by expanding at
                // once, which also reruns the layout.
                if (value != null && value.GetExpandedState(null))
                    Expand();
            }
        }

        public List<TableHeaderElementView> HeaderCells {
            get {
                return headerElements;
            }
        }

        /// <summary>
        /// Zero when the bar is absent or hidden, and never negative; the same offset the Bounds
        /// setter applies.
        /// </summary>
        public virtual int HorizontalScrollOffset {
            get {
                int retVal = 0;
                if (ScrollBar != null && ScrollBar.Visible) {
                    retVal = ScrollBar.Value;
                }

                if (retVal < 0)
                    retVal = 0;

                return retVal;
            }
        }

        /// <summary>
        /// Created in InitializeScrollBar and hosted in the core's Controls. Update and Dispose
        /// remove it from there.
        /// </summary>
        public virtual HScrollBar ScrollBar {
            get;
            private set;
        }

        public SeperatorRegion Seperators { get; private set; }

        /// <summary>
        /// Null when there is no context or the context's property is not a TablePropertyContainer.
        /// </summary>
        internal TablePropertyContainer Property {
            get {
                if (Context == null) return null;
                return Context.Property as TablePropertyContainer;
            }
        }

        internal int SelectedColummIndex {
            get {
                return selectedColummIndex;
            }
            // Any index other than -1 shows the display name and description of that cell of the
            // first row in the core's help area. -1 clears both.
            set {
                selectedColummIndex = value;
                if (value != -1) {
                    if (Childs.Count > 0 && Childs != null && Childs.Count > 0) {
                        RowElementView firstRow = Childs[0] as RowElementView;
                        if (firstRow != null && firstRow.Cells != null && firstRow.Cells.Count > 0) {
                            Core.HelpText = firstRow.Cells[value].Property.DisplayName;
                            Core.HelpDescription = firstRow.Cells[value].Property.Description;
                        }
                    }
                } else
                {
                    Core.HelpText = string.Empty;
                    Core.HelpDescription = string.Empty;
                }
            }
        }

        /// <summary>
        /// Detaches what the constructor, InitializeSeperators and InitializeScrollBar attached. It
        /// then removes the bar from the core's controls, disposes the header cells and finally the
        /// table's property container.
        /// </summary>
        public override void Dispose() {
            base.Dispose();
            Property.ListChanged -= TablePropertyHolder_ItemCountChanged;
            Property.RemoveStateChanged -= Property_RemoveStateChanged;
            if (Seperators != null) {
                Seperators.SeperatorChanged -= SeperatorRegion_SeperatorChanged;
                Seperators.EndSeperatorMove -= SeperatorRegion_EndSeperatorMove;
                Seperators = null;
            }
            if (ScrollBar != null) {
                ScrollBar.ValueChanged -= ScrollBar_Scroll;
                ScrollBar.MouseEnter -= ScrollBar_MouseEnter;
                ScrollBar.MouseLeave -= ScrollBar_MouseLeave;
                Core.Controls.Remove(ScrollBar);
                ScrollBar = null;
            }
            foreach (TableHeaderElementView cell in HeaderCells) {
                cell.Dispose();
            }
            Property.Dispose();
        }

        /// <summary>
        /// Paints the table including its header and childs.
        /// </summary>
        /// <param name="e">The event arguments based on which the table view should be drawn.</param>
        public override void Draw(PaintEventArgs e) {
            // Nothing is painted when the table lies outside the clip region.
            if (!Bounds.IntersectsWith(e.ClipRectangle))
                return;
            if (IsExpanded) {
                // Rows are drawn first, then the column headers, then the name header. Drawing the
                // name header last lets it cover column headers scrolled beneath it.
                foreach (RowElementView row in Childs) {
                    row.Draw(e);
                }
                foreach (TableHeaderElementView cell in HeaderCells) {
                    if (!(cell is FirstTableHeaderElementView))
                        cell.Draw(e);
                }
                if (HeaderCells.Count > 0)
                    HeaderCells[0].Draw(e);
            }

            // The left border strip spans the table below the first cell line.
            Rectangle rleft = Bounds;
            rleft.Width = LeftBorderSize - 1;
            rleft.X += 1;
            rleft.Y += Core.CellHeight;
            rleft.Height -= Core.CellHeight;

            Renderer.DrawLeftBorder(e.Graphics, rleft);

            // Drawn in both states, so a collapsed table still shows its title.
            HeaderCells[0].Draw(e);

            if (IsExpanded && Childs.Count > 0) {
                Rectangle firstRowBounds = Childs[0].Bounds;
                int rowsRight = firstRowBounds.Width + Childs[0].Bounds.X;
                // When the rows end before the visible right edge, the area to their right is
                // filled with the core's background colour.
                if (rowsRight < Core.VisibleBounds.Width) {
                    Rectangle rightArea = new Rectangle(rowsRight + 1, Bounds.Y, Core.VisibleBounds.Width - 1 - rowsRight, Bounds.Height);
                    SolidBrush brush = new SolidBrush(Core.BackColor);
                    e.Graphics.FillRectangle(brush, rightArea);
                    brush.Dispose();
                }
            }
            e.Graphics.DrawRectangle(SystemPens.Control, Bounds);
            // Selection shows as a dashed black border inset by one pixel.
            if (IsSelected) {
                Rectangle r = Bounds;
                r.X += 1;
                r.Width -= 1;
                r.Y += 1;
                r.Height -= 1;
                ControlPaint.DrawBorder(e.Graphics, r, Color.Black, ButtonBorderStyle.Dashed);
            }
        }

        public virtual void DrawCellBorder(Graphics g, Rectangle bounds) {
            g.DrawRectangle(SystemPens.Control, bounds);
        }

        public override void Expand() {
            base.Expand();

            // Reassigning Bounds reruns the setter's layout for the now expanded state.
            Bounds = Bounds;
        }

        /// <summary>
        /// Creates a instance of a context menu which is associated with this element.
        /// </summary>
        /// <param name="p">Reserved for future implementation.</param>
        /// <returns>Returns an instance of ContextMenuStrip or null if the element has no context menu.</returns>
        public override ContextMenuStrip GetContexteMenu(Point p) {
            // No menu while the table is read-only through its dependencies.
            if (Property.IsReadOnlyByDependencies)
                return null;

            ContexteMenuTable contexteMenuTable = new ContexteMenuTable
                                                      {
                                                          Table = this
                                                      };

            // Index of the selected row, or -1 if none; if several are selected, the last one
            // wins.
            int index = -1;
            foreach (RowElementView row in Childs)
                if (row.IsSelected)
                    index = row.Index;

            // enable or disable the menu fields

            if (!Property.IsAddPossible)
                contexteMenuTable.toolStripMenuItemAdd.Enabled = false;

            if (!Property.IsRemovePossible)
                contexteMenuTable.toolStripMenuItemRemove.Enabled = false;

            if (!Property.SupportsAdd)
                contexteMenuTable.toolStripMenuItemAdd.Enabled = false;

            if (!Property.SupportsRemove || index == -1)
                contexteMenuTable.toolStripMenuItemRemove.Enabled = false;

            // Up needs a selected row after the first; Down needs one before the last. Both are
            // disabled when the list is not sortable.
            if (index < 1 || !Property.MoveUpEnabled)
                contexteMenuTable.toolStripMenuItemUp.Enabled = false;

            if (index + 1 >= Childs.Count || !Property.MoveDownEnabled || index == -1)
                contexteMenuTable.toolStripMenuItemDown.Enabled = false;

            if(!Property.IsSortable) {
                contexteMenuTable.toolStripMenuItemDown.Enabled = false;
                contexteMenuTable.toolStripMenuItemUp.Enabled = false;
            }
            return contexteMenuTable;
        }

        public override ContextMenuStrip GetContexteMenuAndPosition(out Point p) {
            // The menu is anchored at the table's top-left corner.
            p = Bounds.Location;
            return GetContexteMenu(p);
        }

        public override void OnKeyDown(KeyEventArgs e) {
            base.OnKeyDown(e);
            if(!Property.IsReadOnlyByDependencies) {
                // Only Insert is handled here, and only when adding is possible; other keys fall
                // through unhandled.
                switch (e.KeyCode) {
                    case Keys.Insert:
                        if (Property.IsAddPossible) {
                            e.Handled = true;
                            AddNewItem();
                        }
                        break;
                }
            }
        }

        public override void OnMouseDown(MouseEventArgs e) {
            base.OnMouseDown(e);
            // Mouse-down is forwarded to every header cell under the pointer.
            foreach (TableHeaderElementView cell in HeaderCells) {
                if (cell.Bounds.Contains(e.X, e.Y)) {
                    cell.OnMouseDown(e);
                }
            }
        }

        public override void OnMouseMove(MouseEventArgs e) {
            base.OnMouseMove(e);
            // Mouse-move stops at the first header cell under the pointer.
            foreach (TableHeaderElementView cell in HeaderCells) {
                if (cell.Bounds.Contains(e.X, e.Y)) {
                    cell.OnMouseMove(e);
                    return;
                }
            }
        }

        public override void OnMouseUp(MouseEventArgs e) {
            base.OnMouseUp(e);
            // Mouse-up is forwarded like mouse-down.
            foreach (TableHeaderElementView cell in HeaderCells) {
                if (cell.Bounds.Contains(e.X, e.Y)) {
                    cell.OnMouseUp(e);
                }
            }
        }

        public override void OnVisibleChanged(object sender, VisibleChangeEventArgs e) {
            if (ScrollBar != null) {
                // Hiding or collapsing resets the scroll to zero and hides the bar, so it never
                // stays visible over an absent table.
                if (!e.IsVisible || !IsExpanded) {
                    ScrollBar.Value = 0;
                    ScrollBar.Visible = false;
                }
                base.OnVisibleChanged(sender, e);
            }
        }

        /// <summary>
        /// Header cells are tested first, then rows. A point inside the table but on neither
        /// returns the table itself; a point outside returns null.
        /// </summary>
        public override ElementView QueryHitPoint(int x, int y) {
            ElementView me = null;

            if (Bounds.Contains(x, y)) {
                me = this;

                ElementView headerHit;

                foreach (TableHeaderElementView cell in HeaderCells) {
                    headerHit = cell.QueryHitPoint(x, y);
                    if (headerHit != null) {
                        me = headerHit;
                        break;
                    }
                }

                if ((Object)me == this) {
                    ElementView rowHit;

                    foreach (RowElementView row in Childs) {
                        rowHit = row.QueryHitPoint(x, y);
                        if (rowHit != null) {
                            me = rowHit;
                            break;
                        }
                    }
                }
            }
            return me;
        }

        public override void Update() {
            // Clears the column selection and help text. Row views are dropped without disposal
            // here; ReInitialize disposes them beforehand.
            SelectedColummIndex = -1;
            Childs.Clear();

            // The old bar is removed and disposed so Initialize creates a fresh one.
            if (ScrollBar != null) {
                Core.Controls.Remove(ScrollBar);
                ScrollBar.Dispose();
                ScrollBar = null;
            }

            InitializeSeperators();
            Initialize();
        }

        /// <summary>
        /// Views are rebuilt here only when item-count events are not ignored and the table sits
        /// inside an ElementsView.
        /// </summary>
        internal virtual void AddNewItem() {
            Property.AddListItem();
            if (!Property.IgnoreItemCountChangedEvent && Parent is ElementsView) {
                ReInitialize();
            }
        }

        /// <summary>
        /// The item is moved in the data, all rows are rebuilt, and the row now one below is
        /// selected.
        /// </summary>
        internal void MoveDown(int index) {
            Property.MoveDown(index);
            ReInitialize();
            Core.UpdateInternalBounds();  
            if (Childs.Count > index + 1)
                Core.SelectItem(Childs[index + 1]);
        }

        /// <summary>
        /// Same as MoveDown, selecting the row now one above.
        /// </summary>
        internal void MoveUp(int index) {
            Property.MoveUp(index);
            ReInitialize();
            Core.UpdateInternalBounds();
            if (Childs.Count > index - 1)
                Core.SelectItem(Childs[index - 1]);
        }

        /// <summary>
        /// Handlers are detached and IgnoreItemCountChangedEvent is set while children are disposed
        /// and rebuilt. This way changes from UpdateChildren do not re-enter through
        /// TablePropertyHolder_ItemCountChanged. Layout stays suspended for the whole rebuild.
        /// </summary>
        internal void ReInitialize() {
            Core.SuspendLayout();
            if (Seperators != null) {
                Seperators.SeperatorChanged -= SeperatorRegion_SeperatorChanged;
            }
            Property.ListChanged -= TablePropertyHolder_ItemCountChanged;
            Property.RemoveStateChanged -= Property_RemoveStateChanged;
            Property.IgnoreItemCountChangedEvent = true;
            foreach (ElementView child in Childs) {
                child.Dispose();
            }
            Property.UpdateChildren();
            // Raises the collector's end-of-collecting notification once the children are
            // regenerated.
            Core.PropertyIdentifierCollector.FireEndCollecting();

            // Update recreates the separator region, so the SeperatorChanged handler is attached
            // to the new one.
            Update();
            Seperators.SeperatorChanged += SeperatorRegion_SeperatorChanged;
            Property.ListChanged += TablePropertyHolder_ItemCountChanged;
            Property.RemoveStateChanged += Property_RemoveStateChanged;
            Core.ResumeLayout(true);
            Property.IgnoreItemCountChangedEvent = false;

            Core.UpdateInternalBounds();
        }

        internal void RemoveControl(bool writeData) {
            Core.RemoveControl(writeData);
        }

        /// <summary>
        /// The index is read before removal because rebuilding replaces every row view. Afterwards
        /// the row now at that index is selected, else the previous one, else the table itself.
        /// </summary>
        protected internal virtual void RemoveItem(RowElementView row) {
            int index = row.Index;
            Property.RemoveListItem(row.Index);
            ReInitialize();
            Core.Focus();
            if (Childs.Count > index) {
                Core.SelectItem(Childs[index]);
            }
            else {
                Core.SelectItem(Childs.Count > 0 ? Childs[index - 1] : this as ElementView);
            }
            Core.UpdateInternalBounds();
        }

        /// <summary>
        /// Disposes any old headers and builds new ones: the name header plus one per visible list
        /// member, sorted. It then sets the separator widths, creates one RowElementView per row
        /// with sibling links, and ensures the scroll bar exists.
        /// </summary>
        void Initialize() {
            if (headerElements != null) {
                foreach (TableHeaderElementView element in headerElements) {
                    element.Dispose();
                }
            }
            headerElements = new List<TableHeaderElementView>();

            ElementViewContext context = new ElementViewContext(
                Core,
                this,
                Property);

            FirstTableHeaderElementView tableDisplayNameHeaderElement = new FirstTableHeaderElementView(
                context,
                Property.TableDisplayName) {
                    SortOrderID = Int32.MaxValue,
                };
            HeaderCells.Add(tableDisplayNameHeaderElement);

            Size nameSize = TextRenderer.MeasureText(Property.DisplayName, Core.Font);
            int width = 0;

            // The name column's width is the configured description width, or the measured display
            // name, plus 60 pixels. A width stored for this list type and column 0 may replace it.
            if (Property.RowDescriptionDefaultWidth != 0)
                width = Property.RowDescriptionDefaultWidth + 60;
            else
                width = nameSize.Width + 60;

            Core.SeperatorRegionStorage.TryGetInfo(Property.ListItemType, 0, ref width);
            Seperators.SetSeperatorPositionRelative(0, width);

            int columnIndex = 1;
            PropertyDescriptor propertyDescriptor;
            int? sortOrderID;
            string headerString;
            ElementViewContext headerContext;
            TableHeaderElementView headerView;

            for (int i = 0; i < Property.ListMemberPropertyDescriptors.Count; i++) {
                propertyDescriptor = Property.ListMemberPropertyDescriptors[i];

                // Only members listed in VisibleProperties get a header, and columnIndex counts
                // only those.
                if (Property.VisibleProperties.ContainsKey(propertyDescriptor.Name)) {
                    sortOrderID = Property.GetSortOrderByPropertyName(propertyDescriptor.Name);
                    headerString = propertyDescriptor.Name;
                    // Header text starts as the member name. A HeaderText entry overrides it, and
                    // a non-empty DisplayName that differs from the name overrides both.
                    if (Property.HeaderText.ContainsKey(propertyDescriptor.Name)) {
                        headerString = Property.HeaderText[propertyDescriptor.Name];
                    }
                    if (propertyDescriptor.DisplayName != null && propertyDescriptor.DisplayName != propertyDescriptor.Name && propertyDescriptor.DisplayName != string.Empty) {
                        headerString = propertyDescriptor.DisplayName;
                    }
                    headerContext = new ElementViewContext(
                        Core,
                        this,
                        Property);
                    headerView = new TableHeaderElementView(
                        headerContext,
                        headerString,
                        columnIndex) {
                            Description = propertyDescriptor.Description,
                            SortOrderID = sortOrderID,
                        };

                    HeaderCells.Add(headerView);

                    Size displayNameSize = TextRenderer.MeasureText(propertyDescriptor.DisplayName, Core.Font);
                    int defaultwidth = Property.GetDefaultWidth(propertyDescriptor.Name);

                    // -1 from GetDefaultWidth means no default, so the measured display name plus
                    // 4 pixels is used.
                    if (defaultwidth == -1) {
                        defaultwidth = displayNameSize.Width + 4;
                    }
                    headerView.DefaultWidth = defaultwidth;
                    ++columnIndex;
                }
            }

            // Sorting reorders the headers by CompareTo. The widths below are assigned by sorted
            // position, not by the columnIndex each header was built with.
            HeaderCells.Sort();

            columnIndex = 0;
            foreach (TableHeaderElementView header in HeaderCells) {
                // Index 0 is skipped because the name column's width was already set above. A
                // stored width per list type and position may replace each header's default.
                if (columnIndex != 0) {
                    width = header.DefaultWidth;
                    Core.SeperatorRegionStorage.TryGetInfo(Property.ListItemType, columnIndex, ref width);
                    Seperators.SetSeperatorPositionRelative(columnIndex, width);
                }

                ++columnIndex;
            }

            RowElementView row;
            int index = 0;
            foreach (RowPropertyContainer rowProperty in Property.Rows) {
                context = new ElementViewContext(
                    Core,
                    this,
                    rowProperty);
                // A row's index equals its position in Childs, which RemoveItem, MoveUp and
                // MoveDown rely on.
                row = new RowElementView(context, index);
                Childs.Add(row);
                // Rows form a doubly linked sibling chain; the first has no previous sibling.
                if (index == 0) {
                    row.PrevSibling = null;
                }
                else {
                    row.PrevSibling = Childs[index - 1];
                    Childs[index - 1].NextSibling = row;
                }
                ++index;
            }
            InitializeScrollBar();
        }
                                                
        /// <summary>
        /// Created once, hidden until the Bounds setter finds the content wider than the visible
        /// area.
        /// </summary>
        void InitializeScrollBar() {
            if (ScrollBar == null) {
                ScrollBar = new HScrollBar();
                if (ScrollBar != null) {
                    ScrollBar.Visible = false;
                    ScrollBar.ValueChanged += ScrollBar_Scroll;
                    ScrollBar.MouseEnter += ScrollBar_MouseEnter;
                    ScrollBar.MouseLeave += ScrollBar_MouseLeave;
                    Core.Controls.Add(ScrollBar);
                }
            }
        }

        /// <summary>
        /// One separator per list member plus one for the name column, counting hidden members too.
        /// The end-of-move handler moves from any previous region to the new one.
        /// </summary>
        void InitializeSeperators() {
            if (Property.ListMemberPropertyDescriptors != null) {
                int cellcount = Property.ListMemberPropertyDescriptors.Count;
                if (Seperators != null)
                    Seperators.EndSeperatorMove -= SeperatorRegion_EndSeperatorMove;
                Seperators = new SeperatorRegion(cellcount + 1, this) {
                    SperatorRegionStorage = Core.SeperatorRegionStorage
                };
                Seperators.EndSeperatorMove += SeperatorRegion_EndSeperatorMove;
            }
        }

        void Property_RemoveStateChanged(object sender, EventArgs e) {
            // Repaints only this table's area.
            Core.Invalidate(Bounds);
        }

        void ScrollBar_MouseEnter(object sender, EventArgs e) {
            // Restores the default cursor while the pointer is over the bar.
            Core.Cursor = Cursors.Default;
        }

        void ScrollBar_MouseLeave(object sender, EventArgs e) {
        }

        void ScrollBar_Scroll(object sender, EventArgs e) {
            // Acts only on real value changes. The core removes its active control with writeData
            // true and relays out, so rows follow the new offset.
            if (ScrollBar != null && lastScrollValue != ScrollBar.Value) {
                Core ownerCore = Core;
                if (ownerCore != null) {
                    ownerCore.RemoveControl(true);
                    ownerCore.UpdateInternalBounds();
                }
                // A hidden bar is recorded as 0, matching HorizontalScrollOffset.
                lastScrollValue = ScrollBar.Visible ? ScrollBar.Value : 0;
            }
        }

        /// <summary>
        /// Finishing a separator drag reruns the layout with the final column widths.
        /// </summary>
        void SeperatorRegion_EndSeperatorMove(object sender, EventArgs e) {
            Bounds = Bounds;
        }

        /// <summary>
        /// Each separator change reruns the layout with the new column widths.
        /// </summary>
        void SeperatorRegion_SeperatorChanged(object sender, SperatorChangedEventArgs e) {
            Bounds = Bounds;  
        }

        void TablePropertyHolder_ItemCountChanged(object sender, EventArgs e) {
            // Ignored while ReInitialize is running or a value is changing. Otherwise the views
            // are rebuilt when inside an ElementsView, and the core relays out.
            if (!Property.IgnoreItemCountChangedEvent && !Property.IsValueChanging) {
                if (Parent is ElementsView) {
                    ReInitialize();
                }
                Core ownerCore = Core;
                if (ownerCore != null) {
                    ownerCore.UpdateInternalBounds();
                }
            }
        }
    }
}
