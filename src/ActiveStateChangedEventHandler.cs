namespace torneTec.Visualization.PropertyGrid
{
    /// <summary>
    /// Handles notification that the active state of an object has changed.
    /// </summary>
    public delegate void ActiveStateChangedEventHandler(object sender, ActiveStateChangedEventArgs e);
}
