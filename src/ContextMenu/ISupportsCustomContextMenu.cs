namespace torneTec.Visualization.PropertyGrid.ContextMenu
{
    /// <summary>
    /// Implemented by edited objects that add their own items to a property's context menu.
    /// </summary>
    public interface ISupportsCustomContextMenu
    {
        /// <summary>
        /// Returns the menu items for the property <paramref name="propertyName"/>; an empty name
        /// stands for the object itself, as shown in a table.
        /// </summary>
        ICustomContextMenuItems GetContextMenuItems(string propertyName);
    }
}
