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
        /// (matched by text) that every object offers: a merged item is enabled or checked only
        /// when it is on every object, and a click performs the click of every object's item.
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
                if (first is ToolStripSeparator)
                {
                    // No leading or doubled separators.
                    if (result.Count > 0 && !(result[result.Count - 1] is ToolStripSeparator))
                        result.Add(new ToolStripSeparator());
                    continue;
                }

                ToolStripItem[] matches = new ToolStripItem[itemLists.Length];
                matches[0] = first;
                bool common = true;
                for (int i = 1; i < itemLists.Length && common; i++)
                {
                    matches[i] = Array.Find(itemLists[i], item => !(item is ToolStripSeparator) && item.Text == first.Text);
                    common = matches[i] != null;
                }
                if (common)
                    result.Add(CreateMergedItem(matches));
            }
            if (result.Count > 0 && result[result.Count - 1] is ToolStripSeparator)
                result.RemoveAt(result.Count - 1);
            return result;
        }

        private static ToolStripMenuItem CreateMergedItem(ToolStripItem[] matches)
        {
            ToolStripMenuItem merged = new ToolStripMenuItem(matches[0].Text, matches[0].Image);
            merged.ToolTipText = matches[0].ToolTipText;
            merged.Enabled = true;
            bool isChecked = true;
            bool hasDropDown = true;
            foreach (ToolStripItem item in matches)
            {
                merged.Enabled &= item.Enabled;
                ToolStripMenuItem menuItem = item as ToolStripMenuItem;
                isChecked &= menuItem != null && menuItem.Checked;
                hasDropDown &= menuItem != null && menuItem.HasDropDownItems;
            }
            merged.Checked = isChecked;

            if (hasDropDown)
            {
                ToolStripItem[][] subLists = new ToolStripItem[matches.Length][];
                for (int i = 0; i < matches.Length; i++)
                {
                    ToolStripItemCollection subItems = ((ToolStripMenuItem)matches[i]).DropDownItems;
                    subLists[i] = new ToolStripItem[subItems.Count];
                    subItems.CopyTo(subLists[i], 0);
                }
                merged.DropDownItems.AddRange(MergeItems(subLists).ToArray());
            }
            else
            {
                merged.Click += delegate
                {
                    foreach (ToolStripItem item in matches)
                        item.PerformClick();
                };
            }
            return merged;
        }
    }
}
