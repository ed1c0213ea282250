/*
 * Assembly-internal delegate for handlers receiving IncrementInfoEventArgs from a sender.
 */
namespace torneTec.Visualization.PropertyGrid
{
    internal delegate void IncrementInfoEventHandler(object sender, IncrementInfoEventArgs eventArgs);
}
