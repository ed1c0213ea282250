// Stand-in for the maker's visualization library, written from this project's calls.

namespace torneTec.Visualization.Common
{
    /// <summary>
    /// Number base in which integer values are shown and typed.
    /// </summary>
    public enum DisplayFormat
    {
        Decimal,
        /// <summary>
        /// The value's own text, which for integers is decimal.
        /// </summary>
        Native = Decimal,
        Hex,
        Binary
    }
}
