/*
 * A value cell for expandable properties that only fills its background and never asks for an edit
 * control, so its value area stays blank and cannot be edited in place.
 */
using System.Drawing;
using System.Windows.Forms;

namespace torneTec.Visualization.PropertyGrid
{
	internal class ValueItemExpandableDefault: ValueItem
	{
        #region overrides

        public override void Draw(PaintEventArgs e)
        {
            using (SolidBrush brush = new SolidBrush(BackgroundColor))
            {
                e.Graphics.FillRectangle(brush, Bounds);
            }
        }

        public override bool NeedEditControl
        {
            get
            {
                return false;
            }
        }

        #endregion
    }
}
