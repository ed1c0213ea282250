/*
 * Assembly-internal delegate for handlers receiving WidthChangedEventArgs from a sender.
 */
namespace torneTec.Visualization.PropertyGrid
{
    internal delegate void WidthChangedEventHandler(object sender, WidthChangedEventArgs e);
}
