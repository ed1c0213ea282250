namespace torneTec.Visualization.PropertyGrid
{
    /// <summary>
    /// Represenst the method that handles the ValueChanged-Event
    /// </summary>
    public delegate void ValueChangeEventHandler(object sender, ValueChangeEventArgs eventArgs);
}
