namespace torneTec.Visualization.PropertyGrid
{
    /// <summary>
    /// Represents method that will handle event when expand state is changed
    /// </summary>
    public delegate void ExpandStateChangedEventHandler(object sender, ExpandStateChangedEventArgs e);
}
