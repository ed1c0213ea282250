/*
 * Boolean value cell drawn as a check box and toggled in place, with no edit control. The mouse
 * and key handlers keep hot and pressed flags, toggle the property value on mouse up or on Enter
 * or Space, and then request a repaint. Draw reads those flags, the value and the read-only state
 * to pick a themed check box element, or a ControlPaint check box when visual styles are off.
 * True, false and null values draw as checked, unchecked and mixed boxes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace torneTec.Visualization.PropertyGrid
{
    internal class ValueItemCheckBox : ValueItem
    {
        /// <summary>
        /// Side length, in pixels, of the drawn check box.
        /// </summary>
        private int m_DefaultCheckBoxSize = 14;
        private bool m_IsHot = false;
        private bool m_IsPressed = false;

        // Methods

        public override void Draw(PaintEventArgs e)
        {
            this.DrawBackground(e, this.Bounds);
            object value = base.Property.Value;
            bool isReadOnly = base.Property.IsReadOnly;
            Rectangle checkBoxBounds = Rectangle.Empty;
            // The box sits 2 pixels in from the left and is centred vertically plus one pixel. A
            // 20-pixel row gives Y + (20 - 14) / 2 + 1 = Y + 4.
            if (this.Bounds.Height != this.m_DefaultCheckBoxSize)
            {
                checkBoxBounds = new Rectangle(this.Bounds.X + 2, this.Bounds.Y + ((this.Bounds.Height - this.m_DefaultCheckBoxSize) / 2) + 1, this.m_DefaultCheckBoxSize, this.m_DefaultCheckBoxSize);
            }
            // Nothing is drawn when the cell is narrower than the box plus 2 pixels.
            if (this.Bounds.Width >= (checkBoxBounds.Width + 2))
            {
                // A dirty property first gets an inactive box, drawn underneath the box for the
                // value.
                if (base.Property.IsDirty)
                {
                    ControlPaint.DrawCheckBox(e.Graphics, checkBoxBounds, ButtonState.Inactive);
                }
                if (value != null)
                {
                    if (((bool)value) == true)
                    {
                        if (Application.RenderWithVisualStyles)
                        {
                            VisualStyleRenderer renderer;
                            // Read-only takes precedence over pressed, and pressed over hot.
                            if (isReadOnly)
                            {
                                renderer = new VisualStyleRenderer(VisualStyleElement.Button.CheckBox.CheckedDisabled);
                            }
                            else if (this.IsPressed)
                            {
                                renderer = new VisualStyleRenderer(VisualStyleElement.Button.CheckBox.CheckedPressed);
                            }
                            else if (this.IsHot)
                            {
                                renderer = new VisualStyleRenderer(VisualStyleElement.Button.CheckBox.CheckedHot);
                            }
                            else
                            {
                                renderer = new VisualStyleRenderer(VisualStyleElement.Button.CheckBox.CheckedNormal);
                            }
                            renderer.DrawBackground(e.Graphics, checkBoxBounds);
                        }
                        else if (base.Property.IsReadOnly)
                        {
                            ControlPaint.DrawCheckBox(e.Graphics, checkBoxBounds, ButtonState.Checked | ButtonState.Inactive);
                        }
                        else
                        {
                            if (this.IsPressed)
                            {
                                ControlPaint.DrawCheckBox(e.Graphics, checkBoxBounds, ButtonState.Checked | ButtonState.Pushed);
                            }
                            else
                            {
                                ControlPaint.DrawCheckBox(e.Graphics, checkBoxBounds, ButtonState.Checked);
                            }
                        }
                    }
                    if (((bool)value) == false)
                    {
                        if (Application.RenderWithVisualStyles)
                        {
                            VisualStyleRenderer renderer;
                            if (base.Property.IsReadOnly)
                            {
                                renderer = new VisualStyleRenderer(VisualStyleElement.Button.CheckBox.UncheckedDisabled);
                            }
                            else if (this.IsPressed)
                            {
                                renderer = new VisualStyleRenderer(VisualStyleElement.Button.CheckBox.UncheckedPressed);
                            }
                            else if (this.IsHot)
                            {
                                renderer = new VisualStyleRenderer(VisualStyleElement.Button.CheckBox.UncheckedHot);
                            }
                            else
                            {
                                renderer = new VisualStyleRenderer(VisualStyleElement.Button.CheckBox.UncheckedNormal);
                            }
                            renderer.DrawBackground(e.Graphics, checkBoxBounds);
                        }
                        else if (base.Property.IsReadOnly)
                        {
                            ControlPaint.DrawCheckBox(e.Graphics, checkBoxBounds, ButtonState.Inactive);
                        }
                        else if (this.IsPressed)
                        {
                            ControlPaint.DrawCheckBox(e.Graphics, checkBoxBounds, ButtonState.Pushed);
                        }
                        else
                        {
                            ControlPaint.DrawCheckBox(e.Graphics, checkBoxBounds, ButtonState.Normal);
                        }
                    }
                    return;
                }
                // A null value reaches this point and is shown in the mixed state; the themed path
                // has no hot variant for it.
                if (Application.RenderWithVisualStyles)
                {
                    VisualStyleRenderer renderer;
                    if (base.Property.IsReadOnly)
                    {
                        renderer = new VisualStyleRenderer(VisualStyleElement.Button.CheckBox.MixedDisabled);
                    }
                    else if (this.IsPressed)
                    {
                        renderer = new VisualStyleRenderer(VisualStyleElement.Button.CheckBox.MixedPressed);
                    }
                    else
                    {
                        renderer = new VisualStyleRenderer(VisualStyleElement.Button.CheckBox.MixedNormal);
                    }
                    renderer.DrawBackground(e.Graphics, checkBoxBounds);
                }
                else if (base.Property.IsReadOnly)
                {
                    ControlPaint.DrawCheckBox(e.Graphics, checkBoxBounds, ButtonState.Inactive);
                }
                else
                {
                    ControlPaint.DrawCheckBox(e.Graphics, checkBoxBounds, ButtonState.Inactive);
                }
            }
        }

        public override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // Toggling happens on key down; key up only repaints.
            if ((e.KeyCode == Keys.Return) || (e.KeyCode == Keys.Space))
            {
                this.ToggleValue();
                this.Core.Invalidate();
            }
        }

        public override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            if ((e.KeyCode == Keys.Return) || (e.KeyCode == Keys.Space))
            {
                this.Core.Invalidate();
            }
        }

        public override void OnMouseDown(MouseEventArgs e)
        {
            this.IsPressed = true;
            base.OnMouseDown(e);
            this.Core.Invalidate(this.Bounds);
        }

        public override void OnMouseEnter(EventArgs e)
        {
            // Entering resets the pressed flag, so a press that left the cell does not show when
            // the pointer returns.
            this.IsPressed = false;
            this.IsHot = true;
            base.OnMouseEnter(e);
            this.Core.Invalidate(this.Bounds);
        }

        public override void OnMouseLeave(EventArgs e)
        {
            this.IsHot = false;
            this.IsPressed = false;
            base.OnMouseLeave(e);
            this.Core.Invalidate(this.Bounds);
        }

        public override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            this.IsPressed = false;
            // Every mouse up delivered to the item toggles the value.
            this.ToggleValue();
            // After a toggle, the whole grid is repainted rather than only Bounds.
            this.Core.Invalidate();
        }

        private void ToggleValue()
        {
            // Read-only properties are left unchanged. A null value becomes true, so the sequence
            // from mixed is null, true, false, true.
            if (!base.Property.IsReadOnly)
            {
                if (base.Property.Value == null)
                {
                    base.Property.Value = true;
                }
                else
                {
                    base.Property.Value = !((bool)base.Property.Value);
                }
            }
        }

        // Properties

        public bool IsHot
        {
            get
            {
                return this.m_IsHot;
            }
            set
            {
                this.m_IsHot = value;
            }
        }

        public bool IsPressed
        {
            get
            {
                return this.m_IsPressed;
            }
            set
            {
                this.m_IsPressed = value;
            }
        }

        public override bool NeedEditControl
        {
            get
            {
                // No edit control is created; the value is edited directly through the handlers
                // above.
                return false;
            }
        }
    }
}
