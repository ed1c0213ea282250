namespace torneTec.Visualization.PropertyGrid
{
    /// <summary>
    /// View modes for <see cref="torneTec.Visualization.PropertyGrid.CustomPropertyGrid"/> and <seealso cref="torneTec.Visualization.PropertyGrid.CustomPropertyGridWithTopLevelOnlyMode{T}"/>.
    /// </summary>
    public enum ViewMode
    {
        /// <summary>
        /// Show only properties which are selected in QuickAccess mode.
        /// </summary>
        QuickAccessOnly = 0,

        /// <summary>
        /// Show only top-level properties.
        /// </summary>
        TopLevelOnly = 1,

        /// <summary>
        /// Show all properties and their subproperties.
        /// </summary>
        ExpandAll = 2,

        /// <summary>
        /// Show all properties, but do not expand them.
        /// </summary>
        CollapseAll = 3,
    }
}
