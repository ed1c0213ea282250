namespace torneTec.Visualization.PropertyGrid
{
    /// <summary>
    /// Calls a validator named by <see cref="ValidatorGetAttribute"/>.
    /// </summary>
    internal delegate bool CheckGetHandler();
}
