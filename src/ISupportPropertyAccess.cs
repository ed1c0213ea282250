/*
 * Exposes the property holder behind an item as its base type.
 */
namespace torneTec.Visualization.PropertyGrid
{
    internal interface ISupportPropertyAccess
    {
        BasePropertyHolder Property { get; }

    }
}
