/*
 * Draws a property's value as plain text. The value comes from the ExpandablePropertyContainer
 * when the property is one, and from Property.Value otherwise. The property's converter turns it
 * into a string, which the renderer draws in the view's bounds with the core's background and
 * font. The text is grey while the property is read-only.
 */
using System.Windows.Forms;
using System;
using System.Drawing;

namespace torneTec.Visualization.PropertyGrid
{
    internal class ExpandableStringView : ValueElementView
    {
        #region Constructors

        public ExpandableStringView(ElementViewContext context)
            : base(context)
        {
        }
        #endregion


        #region Properties
        /// <summary>
        /// Returns true unconditionally, so this view always asks for an edit control.
        /// </summary>
        public override bool NeedEditControl
        {
            get { return true; }
        }

        #endregion

        #region Methods
        public override void Draw(PaintEventArgs e)
        {
            string value;

            if (Property is ExpandablePropertyContainer)
            {
                value = Property.Converter.ConvertToString(((Property as ExpandablePropertyContainer).Value));
            }
            else
            {
                value = Property.Converter.ConvertToString(Property.Value);
            }
            Color color = Property.IsReadOnly ? SystemColors.GrayText : SystemColors.ControlText;
            Renderer.DrawString(e.Graphics, this.Bounds, value, color, this.Core.BackColor, this.Core.FontPtr);

        }
        #endregion
    }
}
