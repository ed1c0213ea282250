// Stand-in for the maker's visualization library, written from this project's calls.
using System;

namespace torneTec.Visualization
{
    /// <summary>
    /// Help topic of a property, handed on with the grid's help request.
    /// </summary>
    public class HelpIDAttribute : Attribute
    {
        private readonly int m_HelpID;

        public HelpIDAttribute(int helpID)
        {
            m_HelpID = helpID;
        }

        /// <summary>
        /// The help topic number; 0 means none.
        /// </summary>
        public int HelpID
        {
            get { return m_HelpID; }
        }
    }
}
