/*
 * Delegate for handlers receiving SperatorChangedEventArgs from a sender.
 */
namespace torneTec.Visualization.PropertyGrid
{
    public delegate void SperatorChangedEventHandler(object sender, SperatorChangedEventArgs e);
}
