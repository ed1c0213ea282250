using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace torneTec.Visualization.PropertyGrid.ContextMenu
{
    /// <summary>
    /// Builds one context menu from the menu items of several edited objects.
    /// </summary>
    public static class CustomContextMenuMerger
    {
        /// <summary>
        /// Returns a menu with the items of a single object, or, for several objects, the items
        /// (matched by text) that every object offers: a merged item is enabled only when it is
        /// on every object, and a click performs the click of every object's item.
        /// Returns null when no item remains.
        /// </summary>
        public static ContextMenuStrip Merge(ICustomContextMenuItems[] menuItems)
        {
            if (menuItems == null || menuItems.Length == 0)
                return null;

            ToolStripItem[][] itemLists = new ToolStripItem[menuItems.Length][];
            for (int i = 0; i < menuItems.Length; i++)
            {
                if (menuItems[i] == null || menuItems[i].Items == null)
                    return null;
                itemLists[i] = menuItems[i].Items;
            }

            List<ToolStripItem> items = itemLists.Length == 1
                ? new List<ToolStripItem>(itemLists[0])
                : MergeItems(itemLists);
            if (items.Count == 0)
                return null;

            ContextMenuStrip menu = new ContextMenuStrip();
            menu.Items.AddRange(items.ToArray());
            return menu;
        }

        private static List<ToolStripItem> MergeItems(ToolStripItem[][] itemLists)
        {
            List<ToolStripItem> result = new List<ToolStripItem>();
            foreach (ToolStripItem first in itemLists[0])
            {
                ToolStripItem[] matches = new ToolStripItem[itemLists.Length];
                matches[0] = first;
                bool common = true;
                for (int i = 1; i < itemLists.Length && common; i++)
                {
                    matches[i] = FindByText(itemLists[i], first.Text);
                    common = matches[i] != null;
                }
                if (common)
                    result.Add(CreateMergedItem(matches));
            }
            return result;
        }

        private static ToolStripItem FindByText(ToolStripItem[] items, string text)
        {
            foreach (ToolStripItem item in items)
            {
                if (item.Text == text)
                    return item;
            }
            return null;
        }

        private static ToolStripMenuItem CreateMergedItem(ToolStripItem[] matches)
        {
            ToolStripMenuItem merged = new ToolStripMenuItem(matches[0].Text, matches[0].Image);
            merged.ToolTipText = matches[0].ToolTipText;
            foreach (ToolStripItem item in matches)
                merged.Enabled &= item.Enabled;
            merged.Tag = matches;
            merged.Click += new EventHandler(MergedItem_Click);
            return merged;
        }

        private static void MergedItem_Click(object sender, EventArgs e)
        {
            foreach (ToolStripItem item in (ToolStripItem[])((ToolStripItem)sender).Tag)
                item.PerformClick();
        }
    }
}
