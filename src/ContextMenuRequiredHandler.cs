/*
 * Delegate whose handlers take a sender and ContextMenuRequiredEventArgs and return a
 * ContextMenuStrip.
 */
using System.Windows.Forms;

namespace torneTec.Visualization.PropertyGrid
{
    public delegate ContextMenuStrip ContextMenuRequiredHandler(object sender, ContextMenuRequiredEventArgs args);
}
