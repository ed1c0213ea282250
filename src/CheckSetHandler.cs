namespace torneTec.Visualization.PropertyGrid
{
    /// <summary>
    /// Calls a validator named by <see cref="ValidatorSetAttribute"/>.
    /// </summary>
    internal delegate bool CheckSetHandler(object value, out string errorString);
}
