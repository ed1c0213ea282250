/*
 * Represents one table row in the property grid: a description cell on the left followed by one
 * ValueItem cell for each non-null, browsable child property of the row's holder. Initialize
 * builds the cells through the grid's TypeFactory and hooks their events, so clicking a cell
 * updates the owning table's selected column and the grid footer. The Bounds setter lays out the
 * description and cells from the table's separator positions and scroll value, and Draw paints
 * borders, cells and description in that layout. The selected column index lives on the owning
 * Table and is shared by its rows. Key handlers use it to reorder, insert, remove, navigate,
 * resize columns or forward input to the selected cell.
 */
#region using directives

using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Design;
using System.Collections.Generic;
using System.Drawing.Drawing2D;

#endregion

namespace torneTec.Visualization.PropertyGrid
{
    internal class Row : GridBaseItem, ISupportPropertyAccess, ISupportsChildItems
    {
        #region Fields

        /// <summary>
        /// The constructor's table cast to Table. Initialize and the Bounds setter read Core and
        /// separators through it, while other members go through OwningTable, which casts
        /// OwningItem.
        /// </summary>
        Table m_ParentTable;
        RowPropertyHolder m_RowHolder;
        RowDescription m_Description;
        /// <summary>
        /// The position given at construction. It feeds MoveUp/MoveDown, their bounds checks, and
        /// the SelectionChanged callback.
        /// </summary>
        int m_RowIndex;
        /// <summary>
        /// Holds only the cells that were created, so list positions match
        /// OwningTable.SelectedColummIndex and each cell's Index. They do not match positions in
        /// m_RowHolder.Childs.
        /// </summary>
        List<ValueItem> m_ValueItems = new List<ValueItem>();

        #endregion

        #region Constructors

        public Row(RowPropertyHolder rowHolder, IGridExpandable table, int index)
            : base(table.Core, table)
        {
            m_RowHolder = rowHolder;
            m_ParentTable = table as Table;
            m_RowIndex = index;

            Initialize();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Called by the constructor. The cell list is not cleared here, so each further call
        /// appends another set of cells and event subscriptions.
        /// </summary>
        public void Initialize()
        {
            m_Description = new RowDescription(m_RowHolder, this, Core);
            m_Description.OwningItem = this;
            // The remove icon appears only when the owning table's property supports removal.
            m_Description.HasRemoveIcon = OwningTable.Property.SupportsRemove;
            m_Description.BackgroundColor = Core.ParentGrid.TableCellBackgroundColor;

            int index = 0;
            foreach (BasePropertyHolder childProperty in m_RowHolder.Childs)
            {
                if (childProperty != null && childProperty.IsBrowsable)
                {
                    // Null and non-browsable children are skipped without using up an index. For
                    // example, children A, B (hidden) and C give cells A with Index 0 and C with
                    // Index 1.
                    ValueItem cell = m_ParentTable.Core.ParentGrid.TypeFactory.GetValueItem(childProperty);
                    cell.BackgroundColor = Core.ParentGrid.TableCellBackgroundColor;
                    cell.Property = childProperty;
                    cell.Core = m_ParentTable.Core;
                    cell.OwningItem = this;
                    // These three subscriptions are detached again in Dispose.
                    cell.ContextMenuRequired += new ContextMenuRequiredHandler(cell_ContextMenuRequired);
                    cell.MouseDown += new MouseEventHandler(cell_MouseDown);
                    cell.MouseUp += new MouseEventHandler(cell_MouseUp);
                    cell.Index = index;
                    m_ValueItems.Add(cell);
                    index++;
                }
            }
        }

        #endregion

        #region Internal Properties

        public int Index
        {
            get
            {
                return m_RowIndex;
            }
        }

        public RowPropertyHolder Property
        {
            get
            {
                return m_RowHolder;
            }
            set
            {
                m_RowHolder = value;
            }
        }

        public RowDescription Description
        {
            get
            {
                return m_Description;
            }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Nothing is drawn unless the clip rectangle meets the row. The description border is
        /// grown 1 px up and left so its edges overlap those of its neighbours. The description
        /// itself is painted last, on top of the cell borders.
        /// </summary>
        public override void Draw(PaintEventArgs e)
        {
            Rectangle rect = e.ClipRectangle;
            if (rect.IntersectsWith(Bounds))
            {
                Rectangle Border = Description.Bounds;
                Border.X -= 1;
                Border.Y -= 1;
                Border.Height += 1;
                Border.Width += 1;
                e.Graphics.DrawRectangle(SystemPens.ActiveBorder, Border);
                

                // Counts every entry, including null ones, so it stays aligned with
                // SelectedColummIndex.
                int index = 0;
                foreach (ValueItem cell in Cells)
                {
                    if (cell != null)
                    {
                        rect = e.ClipRectangle;
                        if (rect.IntersectsWith(cell.Bounds))
                        {
                            Border = cell.Bounds;
                            Border.Y -= 1;
                            Border.Height += 1;
                            e.Graphics.DrawRectangle(SystemPens.ActiveBorder, Border);

                            if (cell.Property != null && cell.Property.IsValid)
                            {
                                // Cells are painted only when their property is valid. The clip is
                                // narrowed to the cell, and the saved graphics state is restored
                                // afterwards, so a cell cannot paint outside its bounds or leave
                                // its clip behind.
                                GraphicsState state = e.Graphics.Save();
                                e.Graphics.SetClip(cell.Bounds);
                                cell.Draw(e);
                                e.Graphics.Restore(state);
                            }

                            if (IsSelected && index == OwningTable.SelectedColummIndex)
                            {
                                ControlPaint.DrawBorder(e.Graphics, cell.Bounds, SystemColors.ControlText,
                                    ButtonBorderStyle.Dashed);
                            }
                        }
                    }

                    index++;
                }

                if (e.ClipRectangle.IntersectsWith(Description.Bounds))
                {
                    m_Description.Draw(e);
                }
            }
        }

        #endregion

        #region Properties

        public Table OwningTable
        {
            get
            {
                return OwningItem as Table;
            }
        }

        public List<ValueItem> Cells
        {
            get
            {
                return m_ValueItems;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Scrolls the owning table so the selected cell is visible. This happens only when a
        /// column is selected and the scrollbar is shown. The -1 check matters because Left can
        /// move the index to -1.
        /// </summary>
        private void SetCellPosition()
        {

            if (OwningTable.SelectedColummIndex != -1 && OwningTable.ScrollBar.Visible)
            {
                ValueItem cell = Cells[OwningTable.SelectedColummIndex];

                if (!Core.InternalClientRectangle.Contains(cell.Bounds))
                {
                    // Scrolls right by the amount the cell sticks out past the client width. For
                    // example, a cell at X 300 with width 80 in a 350 px client area gives +30.
                    OwningTable.ScrollBar.Value +=
                        Math.Max(0, cell.Bounds.X + cell.Bounds.Width -
                        Core.InternalClientRectangle.Width);
                }

                // The overlap between the description's right edge and the cell's left edge. A
                // positive overlap means the cell is hidden under the description, so the table
                // scrolls back by that amount plus 1.
                int outside = (Description.Bounds.X + Description.Bounds.Width) -
                    cell.Bounds.X;

                if (outside > 0)
                {
                    OwningTable.ScrollBar.Value -= outside + 1;
                }
            }
        }

        #endregion

        #region Event Handler

        /// <summary>
        /// Shows the released cell's property name and description in the grid footer.
        /// </summary>
        void cell_MouseUp(object sender, MouseEventArgs e)
        {
            foreach (ValueItem item in Cells)
            {
                if (item == sender)
                {
                    Core.ParentGrid.FooterHeaderText = item.Property.DisplayName;
                    Core.ParentGrid.FooterText = item.Property.Description;
                }
            }
        }

        /// <summary>
        /// Makes the pressed cell the selected column of the owning table, counting positions in
        /// Cells, and updates the footer.
        /// </summary>
        void cell_MouseDown(object sender, MouseEventArgs e)
        {
            int index = 0;
            foreach (ValueItem item in Cells)
            {
                if (item == sender)
                {
                    OwningTable.SelectedColummIndex = index;
                    Core.ParentGrid.FooterHeaderText = item.Property.DisplayName;
                    Core.ParentGrid.FooterText = item.Property.Description;                    
                }

                index++;
            }
        }

        /// <summary>
        /// Selects this row and repaints everything before handing back the table's context menu
        /// for the requested point.
        /// </summary>
        ContextMenuStrip cell_ContextMenuRequired(object sender, ContextMenuRequiredEventArgs args)
        {
            Core.SelectItem(this);
            Core.Invalidate();
            return OwningTable.GetContexteMenu(args.Point);
        }
        
        #endregion

        #region Overrides

        /// <summary>
        /// The table's SelectionChanged callback fires only on a real change, and only if the table
        /// supports it. Selecting passes this row's Index, and deselecting passes an empty array.
        /// The base value is always stored.
        /// </summary>
        public override bool IsSelected
        {
            get
            {
                return base.IsSelected;
            }
            set
            {
                if (base.IsSelected != value)
                {
                    if (OwningTable.Property.SupportsSelectionCallBack)
                    {
                        if (value)
                        {
                            OwningTable.Property.SelectionChanged(new int[] { Index });
                        }
                        else
                        {
                            OwningTable.Property.SelectionChanged(new int[] { });
                        }
                    }
                }
                base.IsSelected = value;
            }
        }


        /// <summary>
        /// Lays out the description and cells from the table's separators. For example, with
        /// value.X 0, separator 0 at 120, LeftBorderSize 10 and no scroll, the description is at X
        /// 1 with width 110. If separator 1 returns 80, the first cell is at X 112 with width 79,
        /// and the row width becomes 191.
        /// </summary>
        public override Rectangle Bounds
        {
            get
            {
                return base.Bounds;
            }
            set
            {
                Rectangle r = value;

                // Moves the row's content 1 px in from the top and left, so it does not cover the
                // grid lines drawn by Draw.
                r.Y += 1;
                r.Height -= 1;
                r.X += 1;
                r.Width -= 1;

                r.Width = m_ParentTable.Seperators.GetSeperatorPosition(0);
                r.Width -= m_ParentTable.LeftBorderSize;

                int offset = 0;

                if (OwningTable.ScrollBar != null)
                {
                    if (OwningTable.ScrollBar.Visible)
                    {
                        offset = OwningTable.ScrollBar.Value;
                    }
                }

                // A row without cells lets the description stretch to the right edge of the client
                // area.
                if (Cells.Count == 0)
                {
                    Description.Bounds = new Rectangle(r.X + offset, 
                        r.Y, Core.InternalClientRectangle.Width - (r.X + offset), r.Height);
                }
                else
                {
                    Description.Bounds = new Rectangle(r.X + offset, r.Y, r.Width, r.Height);
                }

                // The scroll value is added to the description's X and then taken away again here.
                // As a result the cells' positions do not depend on the scroll value, while the
                // description is shifted by it.
                r.X = Description.Bounds.X + Description.Bounds.Width - offset;

                int index = 1;
                foreach (ValueItem cell in Cells)
                {
                    // The value returned for the cell's separator, minus 1, is used as the cell
                    // width. Each cell starts 1 px after the previous cell's right edge and is 1
                    // px shorter than Core.CellHeight.
                    cell.Bounds = new Rectangle(r.X + 1, r.Y, 
                        m_ParentTable.Seperators.GetSeperatorPosition(index) - 1, Core.CellHeight - 1);
                    r.X = cell.Bounds.X + cell.Bounds.Width;
                    index++;
                }

                // The row's stored width runs from its original X to the right edge of the last
                // cell. The stored Y and height are the unadjusted values.
                value.Width = r.X - value.X;
                base.Bounds = value;
            }
        }

        /// <summary>
        /// Each cell's handlers are detached before the cell is disposed, and the row's property
        /// holder is disposed last.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            foreach (ValueItem item in Cells)
            {
                item.ContextMenuRequired -= new ContextMenuRequiredHandler(cell_ContextMenuRequired);
                item.MouseDown -= new MouseEventHandler(cell_MouseDown);
                item.MouseUp -= new MouseEventHandler(cell_MouseUp);
                item.Dispose();
            }
            Property.Dispose();
        }

        /// <summary>
        /// Navigation and editing keys are marked handled on key-up and are not forwarded. Every
        /// other key goes to the selected cell when the index is in range.
        /// </summary>
        public override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);

            switch (e.KeyCode)
            {
                case Keys.ControlKey:
                case Keys.Down:
                case Keys.Insert:
                case Keys.Delete:
                case Keys.Left:
                case Keys.Right:
                case Keys.Up:
                    e.Handled = true;
                    break;
                default:
                    if (OwningTable.SelectedColummIndex >= 0 && Cells.Count > OwningTable.SelectedColummIndex)
                    {
                        Cells[OwningTable.SelectedColummIndex].OnKeyUp(e);
                    }
                    break;
            }
        }

        /// <summary>
        /// Does nothing once an earlier handler has marked the key handled, or when the row's
        /// holder is read-only because of its dependencies.
        /// </summary>
        public override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            if (!e.Handled && !Property.IsReadOnlyByDependencies)
            {
                switch (e.KeyCode)
                {

                    case Keys.Down:
                        // Ctrl+Down moves the row down in a sortable table unless it is already
                        // the last child. Alt+Down is passed on to the selected cell.
                        if (OwningTable.Property.IsSortable && e.Modifiers == Keys.Control)
                        {
                            e.Handled = true;
                            if (Index + 1 < OwningTable.Childs.Count)
                            {
                                OwningTable.MoveDown(Index);
                                Core.Invalidate(OwningTable.Bounds);
                            }
                        }
                        if (e.Modifiers == Keys.Alt && OwningTable.SelectedColummIndex >= 0 && 
                            Cells.Count > OwningTable.SelectedColummIndex)
                        {
                            Cells[OwningTable.SelectedColummIndex].OnKeyDown(e);
                       }
                        break;
                    case Keys.Up:
                        if (OwningTable.Property.IsSortable && e.Modifiers == Keys.Control)
                        {
                            e.Handled = true;
                            if (Index != 0)
                            {
                                OwningTable.MoveUp(Index);
                                Core.Invalidate(OwningTable.Bounds);
                            }
                        }
                        break;
                    // Delete is always consumed, but the row is removed only when the table both
                    // supports removal and currently allows it.
                    case Keys.Delete:
                        {
                            e.Handled = true;
                            if (OwningTable.Property.SupportsRemove && OwningTable.Property.IsRemovePossible)
                            {
                                OwningTable.RemoveItem(this);
                            }
                        }
                        break;
                    case Keys.Insert:
                        {
                            e.Handled = true;
                            // Index is captured before AddNewItem and Expand, and the child at
                            // that position is selected afterwards if it exists.
                            int index = Index;
                            if (OwningTable.Property.IsAddPossible)
                            {
                                OwningTable.AddNewItem();
                                OwningTable.Expand();
                                if (OwningTable.Childs.Count > index)
                                {
                                    Core.SelectItem(OwningTable.Childs[index]);
                                }
                            }
                        }
                        break;
                    // Any open edit control is closed first. Ctrl+Left moves the selected column's
                    // separator 2 px to the left; separator 0 belongs to the description, hence
                    // the +1. Plain Left moves the selection left, possibly down to -1.
                    case Keys.Left:
                        {
                            e.Handled = true;
                            Core.RemoveControl(true);
                            if (e.Modifiers == Keys.Control)
                            {
                                int pos = OwningTable.Seperators.GetSeperatorPosition(OwningTable.SelectedColummIndex + 1);
                                OwningTable.Seperators.SetSeperatorPositionRelative(OwningTable.SelectedColummIndex + 1, pos - 2);
                                Core.UpdateExtent();
                                Core.Invalidate(OwningTable.Bounds);
                            }
                            else if (OwningTable.SelectedColummIndex > -1)
                            {
                                OwningTable.SelectedColummIndex--;
                                SetCellPosition();
                                Core.Invalidate(Bounds);
                            }
                        }
                        break;
                    // Mirrors Left: Ctrl+Right moves the separator 2 px to the right, and plain
                    // Right stops at the last cell.
                    case Keys.Right:
                        {
                            e.Handled = true;
                            Core.RemoveControl(true);
                            if (e.Modifiers == Keys.Control)
                            {
                                int pos = OwningTable.Seperators.GetSeperatorPosition(OwningTable.SelectedColummIndex + 1);
                                OwningTable.Seperators.SetSeperatorPositionRelative(OwningTable.SelectedColummIndex + 1, pos + 2);
                                Core.UpdateExtent();
                                Core.Invalidate(OwningTable.Bounds);
                            }
                            else if (OwningTable.SelectedColummIndex < Cells.Count - 1)
                            {
                                OwningTable.SelectedColummIndex++;
                                SetCellPosition();
                                Core.Invalidate(Bounds);
                            }
                        }
                        break;
                    case Keys.Tab:
                        {
                            // Tab wraps from the last column back to column 0.
                            if (OwningTable.SelectedColummIndex < Cells.Count - 1)
                            {
                                OwningTable.SelectedColummIndex++;
                                SetCellPosition();
                                Core.Invalidate(Bounds);
                            }
                            else
                            {
                                OwningTable.SelectedColummIndex = 0;
                                SetCellPosition();
                                Core.Invalidate(Bounds);
                            }

                            e.Handled = true;
                        }
                        break;
                    // Opens the selected cell's edit control when the cell needs one and gives it
                    // focus. A control that is not editable is also activated.
                    case Keys.Return:
                        if (OwningTable.SelectedColummIndex != -1 && Cells.Count > OwningTable.SelectedColummIndex)
                        {
                            ValueItem cell = Cells[OwningTable.SelectedColummIndex];

                            if (cell.NeedEditControl)
                            {
                                Core.AddControl(cell);

                                if (cell.EditControl != null)
                                {
                                    cell.EditControl.FocusedEditControl();

                                    if (!cell.EditControl.EditableEditControl)
                                    {
                                        cell.EditControl.ActivateEditControl();
                                    }
                                }
                            }
                        }
                        break;
                    default:
                        {
                            if (OwningTable.SelectedColummIndex >= 0 && Cells.Count > OwningTable.SelectedColummIndex)
                            {
                                Cells[OwningTable.SelectedColummIndex].OnKeyDown(e);
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Unlike OnKeyDown, this forwards without checking Handled or the read-only state.
        /// </summary>
        public override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);

            if (OwningTable.SelectedColummIndex != -1 && Cells.Count > OwningTable.SelectedColummIndex)
            {
                ValueItem cell = Cells[OwningTable.SelectedColummIndex];
                if (cell != null)
                {
                    cell.OnKeyPress(e);
                }
            }
        }

        #region GetContexteMenu

        public override ContextMenuStrip GetContexteMenu(Point p)
        {
            return OwningTable.GetContexteMenu(p);
        }

        /// <summary>
        /// The menu is anchored at the row's top-left corner.
        /// </summary>
        public override ContextMenuStrip GetContexteMenuAndPosition(out Point p)
        {
            p = Bounds.Location;
            return OwningTable.GetContexteMenu(p);
        }

        #endregion

        /// <summary>
        /// The description is hit-tested first and then the cells in order. The first item that
        /// reports a hit is returned, and null means nothing was hit.
        /// </summary>
        public override IGridItem QueryHitPoint(int x, int y)
        {
            IGridItem item = Description.QueryHitPoint(x, y);

            if (item == null)
            {
                foreach (ValueItem cell in m_ValueItems)
                {
                    item = cell.QueryHitPoint(x, y);
                    if (item != null)
                    {
                        break;
                    }
                }
            }
            return item;
        }

        #endregion

        #region Interface Implementations

        BasePropertyHolder ISupportPropertyAccess.Property
        {
            get
            {
                return Property;
            }
        }

        /// <summary>
        /// Null when there is no owning table, no column is selected, or the index is past the last
        /// cell.
        /// </summary>
        IGridItem ISupportsChildItems.SelectedItem
        {
            get 
            {
                IGridItem item = null;
                if (OwningTable != null &&
                    OwningTable.SelectedColummIndex != -1 &&
                    Cells.Count > OwningTable.SelectedColummIndex)
                {
                    item = Cells[OwningTable.SelectedColummIndex];
                }

                return item;
            }
        }

        IGridItem[] ISupportsChildItems.Childs
        {
            // Returns a new array on each call, so changes to it do not affect Cells.
            get { return Cells.ToArray(); }
        }

        #endregion
    }
}
