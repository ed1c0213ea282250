/*
 * Adds two boolean flags, HasPanel and IsSubClassed, to ValueItem. They are stored and returned
 * exactly as set, and nothing in this part reads them.
 */
using System;
using System.Windows.Forms;

namespace torneTec.Visualization.PropertyGrid
{
    internal abstract partial class ValueItem
    {
        private bool m_HasPanel;
        private bool m_IsSubClassed;

        // Properties

        public bool HasPanel
        {
            get
            {
                return this.m_HasPanel;
            }
            set
            {
                this.m_HasPanel = value;
            }
        }

        public bool IsSubClassed
        {
            get
            {
                return this.m_IsSubClassed;
            }
            set
            {
                this.m_IsSubClassed = value;
            }
        }
    }
}
