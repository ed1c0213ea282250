// Stand-in for the maker's visualization library, written from this project's calls.
using System;

namespace torneTec.Visualization.Common
{
    /// <summary>
    /// Chooses the DisplayFormat of a numeric property.
    /// </summary>
    public class DisplayFormatAttribute : Attribute
    {
        private readonly DisplayFormat m_Format;

        public DisplayFormatAttribute(DisplayFormat format)
        {
            m_Format = format;
        }

        public DisplayFormat Format
        {
            get { return m_Format; }
        }
    }
}
