using System;
using System.Windows.Forms;
using torneTec.Visualization.PropertyGrid.Properties;

namespace torneTec.Visualization.PropertyGrid.ContextMenu
{
    /// <summary>
    /// Context menu of a <see cref="PropertyGrid.Table"/>: add an item, remove the selected row,
    /// move the selected row up or down. The table disables the entries that do not apply.
    /// </summary>
    internal class ContexteMenuTable : ContextMenuStrip
    {
        public ToolStripMenuItem toolStripMenuItemAdd;
        public ToolStripMenuItem toolStripMenuItemRemove;
        public ToolStripMenuItem toolStripMenuItemUp;
        public ToolStripMenuItem toolStripMenuItemDown;

        private Table m_Table;

        /// <summary>
        /// Initializes a new instance of the <see cref="ContexteMenuTable"/> class.
        /// </summary>
        public ContexteMenuTable()
        {
            toolStripMenuItemAdd = new ToolStripMenuItem(Resources.DESCRIPTION_ADD_BUTTON, Resources.NewItem, toolStripMenuItemAdd_Click);
            toolStripMenuItemRemove = new ToolStripMenuItem(Resources.TABLE_DELETE_ITEM_CAPTION, Resources.RemoveItem, toolStripMenuItemRemove_Click);
            toolStripMenuItemUp = new ToolStripMenuItem(Resources.DESCRIPTION_MOVE_UP, Resources.MoveUp, toolStripMenuItemUp_Click);
            toolStripMenuItemDown = new ToolStripMenuItem(Resources.DESCRIPTION_MOVE_DOWN, Resources.MoveDown, toolStripMenuItemDown_Click);
            Items.AddRange(new ToolStripItem[] { toolStripMenuItemAdd, toolStripMenuItemRemove, toolStripMenuItemUp, toolStripMenuItemDown });
        }

        /// <summary>
        /// Sets the table the menu acts on.
        /// </summary>
        public Table Table
        {
            set { m_Table = value; }
        }

        /// <summary>
        /// Returns the selected row of the table, or null.
        /// </summary>
        private Row SelectedRow
        {
            get
            {
                Row selected = null;
                // The last selected row wins, as the table decides the enabled entries.
                foreach (GridBaseItem child in m_Table.Childs)
                {
                    Row row = child as Row;
                    if (row != null && row.IsSelected)
                        selected = row;
                }
                return selected;
            }
        }

        private void toolStripMenuItemAdd_Click(object sender, EventArgs e)
        {
            m_Table.AddNewItem();
            // The new item is appended, so the last row is selected.
            if (m_Table.Childs.Count > 0)
                m_Table.Core.SelectItem(m_Table.Childs[m_Table.Childs.Count - 1]);
            m_Table.Core.Invalidate();
        }

        private void toolStripMenuItemRemove_Click(object sender, EventArgs e)
        {
            Row row = SelectedRow;
            if (row != null)
                m_Table.RemoveItem(row);
        }

        private void toolStripMenuItemUp_Click(object sender, EventArgs e)
        {
            Row row = SelectedRow;
            if (row != null)
                m_Table.MoveUp(row.Index);
        }

        private void toolStripMenuItemDown_Click(object sender, EventArgs e)
        {
            Row row = SelectedRow;
            if (row != null)
                m_Table.MoveDown(row.Index);
        }
    }
}
