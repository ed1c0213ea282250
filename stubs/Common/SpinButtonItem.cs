// Stand-in for the maker's visualization library, written from this project's calls.

namespace torneTec.Visualization.Common
{
    /// <summary>
    /// One arrow of a spin button: the one that was pressed when a step is asked for.
    /// </summary>
    public class SpinButtonItem
    {
        private readonly bool m_IsUp;

        public SpinButtonItem(bool isUp)
        {
            m_IsUp = isUp;
        }

        /// <summary>
        /// True for the upper arrow, which increments.
        /// </summary>
        public bool IsUp
        {
            get { return m_IsUp; }
        }
    }
}
