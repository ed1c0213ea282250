/*
 * Holds a list of custom colours and exposes it as 32-bit ARGB integers, so the whole list can be
 * read or replaced at once.
 */
using System.Collections.Generic;
using System.Drawing;

namespace torneTec.Visualization.PropertyGrid
{
    class CustomColorProvider
    {
        List<Color> m_ColorList = new List<Color>();

        public CustomColorProvider()
        {
        }

        public void AddColor(Color color)
        {
            m_ColorList.Add(color);
        }

        public void RemoveColor(Color color)
        {
            // Removes only the first equal entry.
            m_ColorList.Remove(color);
        }

        public int[] Colors
        {
            get
            {               
                int[] ret = new int[m_ColorList.Count];

                for (int i = 0; i < m_ColorList.Count; i++)
                {
                    ret[i] = m_ColorList[i].ToArgb();
                }

                return ret;
            }
            set
            {
                // The setter replaces the whole list, in the order of the given array.
                m_ColorList.Clear();

                foreach (int item in value)
                {
                    m_ColorList.Add(Color.FromArgb(item));
                }
            }
        }
    }
}
