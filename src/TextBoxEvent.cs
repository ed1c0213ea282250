/*
 * Assembly-internal enumeration identifying one of four text box events by name.
 */
namespace torneTec.Visualization.PropertyGrid
{
    internal enum TextBoxEvent
    {
        KeyDown,
        KeyPress,
        LostFocus,
        TextChanged,
    }
}
