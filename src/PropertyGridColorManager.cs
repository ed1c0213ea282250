/*
 * Keeps one process-wide ProfessionalColorTable that any code can read or replace through a static
 * property.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using torneTec.Visualization.PropertyGrid.ContextMenu;

namespace torneTec.Visualization.PropertyGrid
{
    static public class PropertyGridColorManager
    {
        static public ProfessionalColorTable ColorTable
        {
            get
            {
                return m_ColorTable;
            }
            set
            {
                // Stores the value with no check, so null is kept as given and every later read
                // sees the new table.
                m_ColorTable = value;
            }
        }

        /// <summary>
        /// Starts as a new table with the default colours, since the empty initializer sets no
        /// property.
        /// </summary>
        private static ProfessionalColorTable m_ColorTable = new ProfessionalColorTable
                                                                 {
                                                                 };
    }
}
