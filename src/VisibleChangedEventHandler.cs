/*
 * Delegate for handlers receiving VisibleChangeEventArgs from a sender.
 */
namespace torneTec.Visualization.PropertyGrid
{
    public delegate void VisibleChangedEventHandler(object sender, VisibleChangeEventArgs e);
}
