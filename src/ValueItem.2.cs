using System;
using System.Windows.Forms;

namespace torneTec.Visualization.PropertyGrid
{
    /// <summary>
    /// Cell that shows a property value; the hit test covers only its own bounds.
    /// </summary>
    internal abstract class ValueItem : ValueBaseItem
    {
        private bool m_HasPanel;
        private bool m_IsSubClassed;

        // Methods

        public ValueItem()
        {
        }

        public override IGridItem QueryHitPoint(int x, int y)
        {
            if (this.Bounds.Contains(x, y))
            {
                return this;
            }
            return null;
        }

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
