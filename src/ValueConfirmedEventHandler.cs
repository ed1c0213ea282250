namespace torneTec.Visualization.PropertyGrid
{
    /// <summary>
    /// delegate that represents a method for receiving events that indicates that a color value has been confirmed.
    /// </summary>
    /// <param name="value">new color value</param>
    public delegate void ValueConfirmedEventHandler(System.Drawing.Color value);
}
