using System.Windows.Forms;

namespace torneTec.Visualization.PropertyGrid.ContextMenu
{
    /// <summary>
    /// Menu items that an object offers for one of its properties.
    /// </summary>
    public interface ICustomContextMenuItems
    {
        /// <summary>
        /// Gets the items to show in the property's context menu.
        /// </summary>
        ToolStripItem[] Items { get; }
    }
}
