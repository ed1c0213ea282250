/*
 * Paints a property-grid value cell as the current value's text next to a drop-down button, and
 * opens an edit control when the cell is clicked or given certain keys. The Property setter builds
 * an EnumCollector for enum properties, which Draw then uses to turn the raw value into its
 * display text. Mouse enter and leave switch the button between hot and normal and repaint only
 * this cell. Mouse-down and key handling ask Core to attach this item's edit control and then
 * activate it.
 */
using System;
using System.Windows.Forms.VisualStyles;
using System.Windows.Forms;
using System.Drawing;

namespace torneTec.Visualization.PropertyGrid
{
    internal class XGridValueItemComboBox : ValueItem
    {
        private ComboBoxState m_ComboBoxState = ComboBoxState.Normal;
        /// <summary>
        /// Assigned only when the property is an enum; while it is null, Draw shows the value's
        /// ToString instead.
        /// </summary>
        private EnumCollector m_EnumCollector;

        private ComboBoxState ComboBoxState
        {
            get
            {
                return m_ComboBoxState;
            }
            set
            {
                m_ComboBoxState = value;
            }
        }

        public override void Draw(PaintEventArgs e)
        {
            this.DrawBackground(e, Bounds);
            var cValue = Property.Value;

            // The button is a 17-pixel strip starting 18 pixels before the right edge, e.g. Bounds
            // X=100, Width=200 gives a button at X=282, Width=17.
            Rectangle rBtn = Bounds;
            rBtn.X += (rBtn.Width - 18);
            rBtn.Width = 17;


            if (cValue != null )
            {
                string sValue = cValue.ToString();
                if (this.m_EnumCollector != null)
                {
                    sValue = this.m_EnumCollector.GetDisplayStringByValue(cValue);
                }

                // The text box is lifted one pixel and narrowed by the button width so the text
                // stops before the button.
                Rectangle rString = Bounds;
                rString.Y -= 1;
                rString.Height -= 1;
                rString.Width -= rBtn.Width;

                // Grey text marks a value that is read-only without a setter, or read-only through
                // dependencies or the parent.
                if ((Property.IsReadOnly && !Property.HasSet) || 
                    Property.IsReadOnlyByDependencies || Property.IsReadOnlyByParent)
                {
                    XGridRenderer.DrawString(e.Graphics, rString, sValue,
                        System.Drawing.SystemColors.GrayText, BackgroundColor, Core.FontPtr);
                }
                else
                {
                    XGridRenderer.DrawString(e.Graphics, rString, sValue, 
                        System.Drawing.SystemColors.ControlText, 
                        BackgroundColor, Core.FontPtr);
                }
            }

            ComboBoxState tmpState = ComboBoxState;
            // The button appears only when HasSet is true and IsReadOnly is false; otherwise only
            // the text is painted.
            if (Property.HasSet)
            {
                
                if (Property.IsReadOnly)
                {
                    tmpState = ComboBoxState.Disabled;
                }
                if (!Property.IsReadOnly)
                {
                    if (Application.RenderWithVisualStyles)
                    {
                        ComboBoxRenderer.DrawDropDownButton(e.Graphics, rBtn, tmpState);
                    }
                    else
                    {
                        // Without visual styles the stored state is mapped onto the two
                        // ButtonState values, with Disabled becoming Inactive.
                        if (ComboBoxState == ComboBoxState.Disabled)
                        {
                            ControlPaint.DrawComboButton(e.Graphics, rBtn, ButtonState.Inactive);
                        }
                        else
                        {
                            ControlPaint.DrawComboButton(e.Graphics, rBtn, ButtonState.Normal);
                        }
                    }
                }
            }
        }

        public override BasePropertyHolder Property
        {
            get
            {
                return base.Property;
            }
            set
            {
                // The collector is created only when the property is an enum with a known type.
                if (value != null && value.PropertyType != null && value.IsEnum)
                {
                    
                    this.m_EnumCollector = new EnumCollector(value);
                }
                base.Property = value;
            }
        }

        public override bool NeedEditControl
        {
            get
            {
                return true;
            }
        }

        public override void OnMouseEnter(EventArgs e)
        {
            ComboBoxState = ComboBoxState.Hot;
            base.OnMouseEnter(e);
            Rectangle rHot = Bounds;
            // Subtracting the scroll offset moves Bounds into visible coordinates, so only this
            // cell is repainted.
            rHot.Y -= Core.VerticalScrollOffset;
            Core.Invalidate(rHot);
        }

        public override void OnMouseLeave(EventArgs e)
        {
            ComboBoxState = ComboBoxState.Normal;
            base.OnMouseLeave(e);
            Rectangle rHot = Bounds;
            rHot.Y -= Core.VerticalScrollOffset;
            Core.Invalidate(rHot);
        }

        public override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // The row is selected and the grid repainted before the edit control is added;
            // EditControl is checked because it can still be null.
            Core.SelectItem(OwningItem);
            Core.Invalidate();
            Core.AddControl(this);

            if (EditControl != null)
            {
                EditControl.ActivateEditControl();
            }
        }

        public override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // Enter, Space or Alt+Down focus and activate the editor, and only these keys are
            // marked handled.
            if (e.KeyCode == Keys.Return || e.KeyCode == Keys.Space 
                || (e.KeyCode == Keys.Down && e.Modifiers == Keys.Alt))
            {
                Core.AddControl(this);
                if (EditControl != null)
                {
                    EditControl.FocusedEditControl();
                    EditControl.ActivateEditControl();
                }
                e.Handled = true;
            }
        }
    }
}
