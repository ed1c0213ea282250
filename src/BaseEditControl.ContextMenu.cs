/*
 * Gives edit controls a virtual hook for adding context menu items; by default it adds none.
 */
using System.Windows.Forms;

namespace torneTec.Visualization.PropertyGrid
{
    internal abstract partial class BaseEditControl
    {
        public virtual void AddToContextMenu(ContextMenuStrip contextMenu)
        {
        }
    }
}
