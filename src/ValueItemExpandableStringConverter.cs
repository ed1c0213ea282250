/*
 * Value cell that shows a property as its TypeConverter's string and opens an edit control on
 * mouse down. Read-only properties draw in gray text on the grid's back colour.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace torneTec.Visualization.PropertyGrid
{
    internal class ValueItemExpandableStringConverter : ValueItem
    {
        // Methods

        public override void Draw(PaintEventArgs e)
        {
            string text;
            if (Property is ExpandablePropertyHolder)
            {
                // For an ExpandablePropertyHolder, the value is read through that type before
                // conversion.
                text = this.Property.Converter.ConvertToString((Property as ExpandablePropertyHolder).Value);
            }
            else
            {
                text = this.Property.Converter.ConvertToString(this.Property.Value);
            }
            if (this.Property.IsReadOnly)
            {
                XGridRenderer.DrawString(e.Graphics, this.Bounds, text, SystemColors.GrayText, this.Core.BackColor, this.Core.FontPtr);
            }
            else
            {
                XGridRenderer.DrawString(e.Graphics, this.Bounds, text, SystemColors.ControlText, this.Core.BackColor, this.Core.FontPtr);
            }
        }

        public override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Focus is passed to EditControl only if one exists after AddControl.
            this.Core.AddControl(this);
            if (this.EditControl != null)
            {
                this.EditControl.FocusedEditControl();
            }
        }

        // Properties

        public override bool NeedEditControl
        {
            get
            {
                return true;
            }
        }
    }
}
