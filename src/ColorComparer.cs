using System.Collections;
using System.Drawing;

namespace torneTec.Visualization.PropertyGrid
{
    /// <summary>
    /// Compares colors by their ARGB value, so a named color and an equal ARGB color count as the
    /// same value.
    /// </summary>
    internal class ColorComparer : IComparer
    {
        /// <summary>
        /// Compares two colors by ARGB. Null sorts first; values that are no colors compare by
        /// the default comparer.
        /// </summary>
        public int Compare(object x, object y)
        {
            if (x is Color && y is Color)
                return ((Color)x).ToArgb().CompareTo(((Color)y).ToArgb());
            return Comparer.Default.Compare(x, y);
        }
    }
}
