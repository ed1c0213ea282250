/*
 * Delegate for handlers receiving PropertyValueChangedEventArgs from a sender.
 */
namespace torneTec.Visualization.PropertyGrid
{
    public delegate void PropertyValueChangedHandler(object sender, PropertyValueChangedEventArgs e);
}
