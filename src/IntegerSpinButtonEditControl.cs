/*
 * Adds a drawn spin button to the integer text editor, placed in the 17-pixel strip at the right
 * edge and created only for writable holders. The constructor sets the spinner's limits from the
 * value's type, starts it at the value parsed from the current text and disables it while the
 * property is dirty. When the spinner changes, the new value is shown in the text box and written
 * with WriteValue, and ProcessingIncrementDecrement gives the spinner the typed number to start
 * stepping from. Mouse events inside the button go to the spinner, other presses focus the text
 * box, and Return, Page Up and Page Down arrive through the base class's text box events.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using torneTec.Visualization.Common;
using torneTec.Visualization.SpinButton;

namespace torneTec.Visualization.PropertyGrid
{
	/// <summary>
	/// Summary description for IntegerSpinButtonEditControl.
	/// </summary>
	internal class IntegerSpinButtonEditControl : IntegerSpinButtonBaseEditControl
	{
        #region Private Member Variables

        /// <summary>
        /// Created only for writable holders; the mouse, paint and resize overrides skip it while
        /// it is null.
        /// </summary>
        private DecimalSpinButton m_NumericUpDown;

        #endregion

        #region Public Methods

        public IntegerSpinButtonEditControl(Core core, BasePropertyHolder holder)
            : base(core, holder)
        {
            if (!this.Property.IsReadOnly)
            {
                // Uses the strip that the base class leaves free beside the text box; OnResize
                // keeps it there.
                m_NumericUpDown = new DecimalSpinButton(new Rectangle((this.Bounds.Width - 18), 0, 17, 16), this);
                m_NumericUpDown.ValueChanged += new DecimalSpinButton.SpinButtonValueChangedEventHandler(m_NumericUpDown_ValueChanged);
                m_NumericUpDown.ProcessingIncrementDecrement += new DecimalSpinButton.SpinButtonProcessIncrementDecrementEventHandler(m_NumericUpDown_ProcessingIncrementDecrement);

                // Limits follow the value's type code; Int32 and other codes have no case and get
                // no limits set here.
                switch (this.TypeCode)
                {
                    case TypeCode.SByte:
                        m_NumericUpDown.MinValue = new Decimal(SByte.MinValue);
                        m_NumericUpDown.MaxValue = new Decimal(SByte.MaxValue);
                        break;
                    case TypeCode.Byte:
                        m_NumericUpDown.MinValue = new Decimal(0);
                        m_NumericUpDown.MaxValue = new Decimal(Byte.MaxValue);
                        break;
                    case TypeCode.Int16:
                        m_NumericUpDown.MinValue = new Decimal(Int16.MinValue);
                        m_NumericUpDown.MaxValue = new Decimal(Int16.MaxValue);
                        break;
                    case TypeCode.UInt16:
                        m_NumericUpDown.MinValue = new Decimal(0);
                        m_NumericUpDown.MaxValue = new Decimal(UInt16.MaxValue);
                        break;
                    case TypeCode.UInt32:
                        m_NumericUpDown.MinValue = new Decimal(0);
                        m_NumericUpDown.MaxValue = new Decimal(UInt32.MaxValue);
                        break;
                    case TypeCode.Int64:
                        m_NumericUpDown.MinValue = new Decimal(Int64.MinValue);
                        m_NumericUpDown.MaxValue = new Decimal(Int64.MaxValue);
                        break;
                    case TypeCode.UInt64:
                        m_NumericUpDown.MinValue = new Decimal(0);
                        m_NumericUpDown.MaxValue = new Decimal(UInt64.MaxValue);
                        break;
                }
                if (this.Text != "")
                {
                    // The text was filled by the base constructor. ParseText reads it in the
                    // display format and converts signed values, so binary "11111111" for an sbyte
                    // starts the spinner at -1.
                    m_NumericUpDown.Value = this.ParseText(this.Text);
                }
                // A dirty property shows a disabled spinner, and MouseIsDown ignores presses on
                // it.
                if (this.Property.IsDirty == true)
                {
                    m_NumericUpDown.SetDisabled(true);
                }
                else
                {
                    m_NumericUpDown.SetDisabled(false);
                }
                // Only KeyDown and LostFocus are acted on; other text box events are ignored.
                ValueBoxFiredEvent += new OnValueBoxEvent(Base_ValueBoxFiredEvent);
            }
        }

        private void m_NumericUpDown_ValueChanged(DecimalSpinButton sender, decimal newValue)
        {
            // Skips the update when the text already equals the decimal string, as it does in
            // decimal format after the value was typed.
            if (newValue.ToString() != this.Text)
            {
                // The decimal is converted to the property's type before it is shown, so
                // FormatText gets a value of the type it switches on; WriteValue then commits it.
                FormatText(PropertyHolder.Converter.ConvertFromString(newValue.ToString()));
                this.WriteValue();
                // When the stored value differs, for example because a range check corrected it,
                // the spinner is moved back to match.
                if (newValue.ToString() != this.Property.Value.ToString())
                {
                    // ParseText reads the text box, which WriteValue has just filled from the stored
                    // value in the display format; if parsing fails the override below returns the
                    // spinner's current value.
                    m_NumericUpDown.Value = ParseText(this.Property.Value.ToString());
                }
            }
        }

        private decimal m_NumericUpDown_ProcessingIncrementDecrement(SpinButtonItem sender)
        {
            // Falls back to the spinner's own value when the typed text cannot be parsed, so
            // stepping starts from the number in the box whenever possible.
            Decimal retValue = m_NumericUpDown.Value;
            try
            {
                retValue = ParseText(this.Text);
            }
            catch
            {
            }
            return retValue;
        }

        private void Base_ValueBoxFiredEvent(TextBoxEvent sender, EventArgs e)
        {
            switch (sender)
            {
                case TextBoxEvent.KeyDown: OnKeyDown(e); break;
                case TextBoxEvent.LostFocus: OnKeyLostFocus(e); break;
            }
        }


         /// <summary>
         /// Return commits the typed text to the spinner and closes the editor; Page Down and Page
         /// Up move the spinner by its small step.
         /// </summary>
         private void OnKeyDown(EventArgs e)
        {
            KeyEventArgs key = e as KeyEventArgs;
            if (key != null)
            {
                switch (key.KeyCode)
                {
                    case Keys.Return:
                        // Clears an earlier Escape so the commit is not skipped.
                        Escaped = false;
                        if (Text != string.Empty)
                        {
                            try
                            {
                                // Forces WriteValue to run even if the text did not change.
                                this.ValueChanged = true;
                                m_NumericUpDown.Value = ParseText(Text);
                            }
                            catch
                            {
                            }
                        }
                        // Closes the editor even when the text is empty or could not be parsed.
                        this.Core.RemoveControl(true);
                        break;
                    case Keys.Next:
                        m_NumericUpDown.PerformDecrementSmall();
                        break;
                    case Keys.Prior:
                        m_NumericUpDown.PerformIncrementSmall();
                        break;
            }
            }


        }

        private void OnKeyLostFocus(EventArgs e)
        {
        }

        #endregion

        #region Public Methods

        public override void MouseIsDown(MouseEventArgs e)
        {
            // Presses inside the button reach it only while the property is not dirty; all other
            // presses focus the text box through the base class.
            if (m_NumericUpDown != null && m_NumericUpDown.Rect.Contains(e.Location) && !this.Property.IsDirty)
            {
                // Capturing the mouse means the release still reaches this control if the pointer
                // leaves the button; the base OnMouseUp releases the capture.
                this.Capture = true;

                if (e.Button == MouseButtons.Left)
                {
                    m_NumericUpDown.OnLButtonDown(e);
                }
                else if (e.Button == MouseButtons.Right)
                {
                    m_NumericUpDown.OnRButtonDown(e);
                }

                Invalidate(m_NumericUpDown.Rect);
            }
            else
            {
                base.MouseIsDown(e);
            }
        }

        #endregion
        #region Protected Methods

        /// <summary>
        /// Converts the result for every signed type: binary "11111111" for an sbyte comes back
        /// from the base as 255 and becomes -1, while values already signed pass unchanged. Text
        /// that cannot be parsed returns the spinner's value instead of throwing.
        /// </summary>
        protected override decimal ParseText(string text)
        {
            try
            {
                decimal value = base.ParseText(text);
                switch (this.TypeCode)
                {
                    case TypeCode.SByte: return UIntToInt(value, 8);
                    case TypeCode.Int16: return UIntToInt(value, 16);
                    case TypeCode.Int32: return UIntToInt(value, 32);
                    case TypeCode.Int64: return UIntToInt(value, 64);
                }
                return value;
            }
            catch (ApplicationException)
            {
                return m_NumericUpDown.Value;
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            if (m_NumericUpDown != null)
            {
                m_NumericUpDown.Rect = new Rectangle((this.Bounds.Width - 18), 0, 17, 16);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // Matches the constructor, which creates the spinner only for writable holders.
            if (!this.Property.IsReadOnly)
            {
                m_NumericUpDown.Draw(e);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // The check runs before base.OnMouseMove records the new position, so repeated events
            // at the same point are not passed to the spinner.
            if (m_NumericUpDown != null && OldLocation != e.Location)
            {
                m_NumericUpDown.OnMouseMove(e);
            }
            base.OnMouseMove(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Presses are routed after the base handling, in the same way as for external
            // MouseIsDown callers.
            MouseIsDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (m_NumericUpDown != null)
            {
                m_NumericUpDown.OnMouseUp(e);
                // The mouse handlers repaint only the button's rectangle after passing the event
                // to it.
                Invalidate(m_NumericUpDown.Rect);
            }
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            if (m_NumericUpDown != null)
            {
                m_NumericUpDown.OnMouseEnter(e);
                Invalidate(m_NumericUpDown.Rect);
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            if (m_NumericUpDown != null)
            {
                m_NumericUpDown.OnMouseLeave(e);
                Invalidate(m_NumericUpDown.Rect);
            }
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);

            // Only double clicks inside the button are passed to it.
            if (m_NumericUpDown != null && m_NumericUpDown.Rect.Contains(e.Location) == true)
            {
                m_NumericUpDown.OnMouseDoubleClick(e);
                Invalidate(m_NumericUpDown.Rect);
            }
        }

        #endregion
	}
}
