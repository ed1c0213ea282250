/*
 * Edits an integer property through a borderless, upper-cased text box that shows the value as
 * decimal, hex or binary, as chosen by the holder's DisplayFormatAttribute. The constructor
 * records the value's TypeCode and the format, then FormatText fills the box. Typing is checked
 * key by key in KeyDown, and KeyPress drops any character that was rejected. Losing focus calls
 * WriteValue, which reads the text with ParseText, turns unsigned readings of signed types back
 * into two's complement values with UIntToInt, converts the result to the property's type, applies
 * any range check and stores it. Text box events are passed on through ValueBoxFiredEvent so a
 * derived editor can react, and IParentWindow lets drawn child parts use this control's capture,
 * cursor and repainting.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Drawing;

using torneTec.Visualization.Common;

namespace torneTec.Visualization.PropertyGrid
{
    /// <summary>
    /// Summary description for IntegerSpinButtonBaseEditControl.
    /// </summary>
    internal class IntegerSpinButtonBaseEditControl : BaseEditControl, IParentWindow
    {
        // Member variables

        #region Protected Types

        protected delegate void OnValueBoxEvent(TextBoxEvent sender, EventArgs e);

        #endregion

        #region Private Member Variables

        /// <summary>
        /// Created only for writable holders; read-only holders leave this null, so members that
        /// touch it without a null check must not run for them. Clicks and resizing check it.
        /// </summary>
        private TextBox m_ValueBox;
        /// <summary>
        /// Set by text changes after construction and by mouse-up; WriteValue does nothing while it
        /// is false.
        /// </summary>
        private bool m_ValueChanged = false;

        private BasePropertyHolder m_Holder = null;
        /// <summary>
        /// Decides which keys are accepted, how FormatText shows the value and how ParseText reads
        /// it. Without the attribute the value is shown and parsed as decimal.
        /// </summary>
        private DisplayFormat m_CustomDisplayFormat = DisplayFormat.Decimal;
        /// <summary>
        /// Stays Int32 when the holder's value is not IConvertible, for example when it is null.
        /// FormatText, ParseText and WriteValue all switch on it.
        /// </summary>
        private TypeCode m_TypeCode = TypeCode.Int32;

        /// <summary>
        /// Last mouse position seen by OnMouseMove, so a derived control can ignore move events
        /// that did not actually move.
        /// </summary>
        private Point m_OldLocation;
        /// <summary>
        /// Set by Escape so that the LostFocus handler skips WriteValue and the edit is discarded.
        /// </summary>
        private bool m_Escaped = false;
        /// <summary>
        /// True only while the constructor runs, so the text set by its FormatText call does not
        /// count as a user change.
        /// </summary>
        private bool m_Initialize = true;
        /// <summary>
        /// Set in KeyDown and read by the KeyPress that follows for the same key.
        /// </summary>
        private bool m_InvalidCharEntered = false;

        #endregion

        #region Protected Events

        // sends the events of our TextBox to the derived editor, so each edit control can react on the relevant events
        protected event OnValueBoxEvent ValueBoxFiredEvent;

        #endregion

        // Methods

        #region Public Methods

        public IntegerSpinButtonBaseEditControl(Core core, BasePropertyHolder holder)
            : base(core, holder)
        {
            // Only writable holders get a text box; for read-only ones the fields below keep their
            // defaults and nothing is shown here.
            m_Holder = holder;
            // The control itself does not take focus; MouseIsDown and FocusedEditControl hand it
            // to m_ValueBox instead.
            SetStyle(ControlStyles.Selectable, false);
            if (m_Holder.IsReadOnly == false)
            {
                m_ValueBox = new TextBoxEditControlCell();
                m_ValueBox.BorderStyle = BorderStyle.None;
                // The width leaves a 20-pixel strip at the right edge, where the derived spin
                // editor draws its 17-pixel button.
                m_ValueBox.Bounds = new Rectangle(Core.LeftCellMargin, 2, this.Bounds.Width - 20, 16);
                // Upper casing makes hex letters typed as a–f appear as A–F, matching the "{0:X}"
                // output of FormatText.
                m_ValueBox.CharacterCasing = CharacterCasing.Upper;

                m_ValueBox.TextChanged += new EventHandler(m_ValueBox_TextChanged);
                m_ValueBox.KeyDown += new KeyEventHandler(m_ValueBox_KeyDown);
                m_ValueBox.LostFocus += new EventHandler(m_ValueBox_LostFocus);
                m_ValueBox.KeyPress += new KeyPressEventHandler(m_ValueBox_KeyPress);

                this.Controls.Add(m_ValueBox);

                // The type code comes from the current value, so a holder whose value is null
                // keeps the Int32 default.
                IConvertible convertibleValue = holder.Value as IConvertible;
                if (convertibleValue != null)
                {
                    m_TypeCode = convertibleValue.GetTypeCode();
                }

                DisplayFormatAttribute attrib = holder.Attributes[typeof(DisplayFormatAttribute)] as DisplayFormatAttribute;
                if (attrib != null)
                {
                    m_CustomDisplayFormat = attrib.Format;
                }


                if (holder.Value != null)
                {
                    // Runs while m_Initialize is still true, so TextChanged does not mark the
                    // value as changed.
                    FormatText(holder.Value);
                }
            }

            m_Initialize = false;
        }

        private void m_ValueBox_TextChanged(object sender, EventArgs e)
        {
            // After construction, any text change marks the value for WriteValue, whether it was
            // typed or set by FormatText.
            if (!m_Initialize) ValueChanged = true;

            if (this.ValueBoxFiredEvent != null)
            {
                this.ValueBoxFiredEvent(TextBoxEvent.TextChanged, e);
            }
        }

        private void m_ValueBox_LostFocus(object sender, EventArgs e)
        {
            // Empty text is neither written nor reported to the derived editor, but the editor is
            // still removed below.
            if (m_ValueBox.Text != "")
            {
                // Exceptions from the derived handler or from WriteValue are swallowed, so leaving
                // the box with text that cannot be parsed keeps the old property value.
                try
                {
                    // The derived editor sees LostFocus before the value is written.
                    if (this.ValueBoxFiredEvent != null)
                    {
                        this.ValueBoxFiredEvent(TextBoxEvent.LostFocus, e);
                    }
                    if (m_Escaped == false)
                    {
                        this.WriteValue();
                    }
                }
                catch
                {
                }
            }
            // Runs in every case, including after Escape, so losing focus always closes the
            // editor.
            Core.RemoveControl(true);
        }

        private void m_ValueBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Reset for each key, so one rejected key does not block the next.
            m_InvalidCharEntered = false;

            if (e.KeyCode == Keys.Escape)
            {
                // Marks the edit as abandoned before the editor is removed, so a LostFocus raised
                // afterwards skips WriteValue.
                m_Escaped = true;
                Core.RemoveControl(false);
            }
            else if (e.KeyCode == Keys.C && e.Control)
            {
                m_ValueBox.Copy();
            }
            else if (e.KeyCode == Keys.A && e.Control)
            {
                m_ValueBox.SelectAll();
            }
            else if (e.KeyCode == Keys.X && e.Control)
            {
                m_ValueBox.Cut();
            }
            else if (e.KeyCode == Keys.V && e.Control)
            {
            }
            else
            {
                // A key outside the set allowed for the current format sets the flag, and KeyPress
                // then drops its character. Keys that raise no KeyPress, such as arrows or Delete,
                // are flagged but still work. A format with no case here flags nothing.
                switch (m_CustomDisplayFormat)
                        {
                            case DisplayFormat.Binary:
                                // Binary accepts only 0 and 1 from either row of digit keys, plus
                                // Backspace.
                                if (!((Keys.D0 <= e.KeyCode && Keys.D1 >= e.KeyCode) || (Keys.NumPad0 <= e.KeyCode && Keys.NumPad1 >= e.KeyCode) || (Keys.Back == e.KeyCode)))
                                {
                                    m_InvalidCharEntered = true;
                                }
                        break;
                            case DisplayFormat.Hex:
                                // Hex also accepts the letter keys A to F.
                                if (!((Keys.D0 <= e.KeyCode && Keys.D9 >= e.KeyCode) || (Keys.A <= e.KeyCode && Keys.F >= e.KeyCode) || (Keys.NumPad0 <= e.KeyCode && Keys.NumPad9 >= e.KeyCode) || (Keys.Back == e.KeyCode)))
                                {
                                    m_InvalidCharEntered = true;
                                }
                        break;
                            case DisplayFormat.Decimal:
                                // Decimal also accepts either minus key, so negative values can be
                                // typed.
                                if (!((Keys.D0 <= e.KeyCode && Keys.D9 >= e.KeyCode) || (Keys.NumPad0 <= e.KeyCode && Keys.NumPad9 >= e.KeyCode) || (Keys.Back == e.KeyCode) || (Keys.OemMinus == e.KeyCode) || (Keys.Subtract == e.KeyCode)))
                                {
                                    m_InvalidCharEntered = true;
                                }
                        break;
                    }
            }

            // Raised for every key, allowed or not, after the flag has been set.
            if (ValueBoxFiredEvent != null)
            {
                this.ValueBoxFiredEvent(TextBoxEvent.KeyDown, e);
            }
        }



        private void m_ValueBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Marking the character as handled stops the text box from inserting it, and the
            // derived editor is not told about it.
            if (m_InvalidCharEntered == true)
            {
                e.Handled = true;
                return;
            }

            if (this.ValueBoxFiredEvent != null)
            {
                this.ValueBoxFiredEvent(TextBoxEvent.KeyPress, e);
            }
        }

        /// <summary>
        /// Focuses the text box and puts the caret after the last character. Read-only editors have
        /// no box and ignore the click.
        /// </summary>
        public virtual void MouseIsDown(MouseEventArgs e)
        {
            if (m_ValueBox != null)
            {
                m_ValueBox.Focus();
                m_ValueBox.SelectionStart = m_ValueBox.Text.Length;
            }
        }
        #endregion
        #region Protected Methods
        /// <summary>
        /// Shows the value in the box in the current format; decimal uses value.ToString(). For
        /// signed types shown in binary, the value is first printed as hex, which gives its two's
        /// complement bits, and then read back as the unsigned type of the same width. Any
        /// exception leaves the text unchanged, and type codes with no case here are not shown in
        /// hex or binary.
        /// </summary>
        protected void FormatText(object value)                                         // int can be int8,16,32,64 uint8/16/32/64
        {
            if (value != null)
            {
                    if (m_CustomDisplayFormat != DisplayFormat.Decimal)
                    {
                        try
                        {
                            switch (m_TypeCode)
                            {
                                case TypeCode.Byte:
                                case TypeCode.UInt16:
                                case TypeCode.UInt32:
                                case TypeCode.UInt64:
                                {
                                    switch (m_CustomDisplayFormat)
                                    {
                                        case DisplayFormat.Binary:     
                                            // Unsigned values of every width go through ulong: 10
                                            // shows as "1010" in binary, and 255 shows as "FF" in
                                            // hex.
                                            m_ValueBox.Text =  ConvertUIntToBinaryString(ulong.Parse(value.ToString()));
                                            break;
                                        case DisplayFormat.Hex:
                                            m_ValueBox.Text = String.Format("{0:X}", ulong.Parse(value.ToString()));
                                            break;
                                    }
                                    break;
                                }
                                case TypeCode.SByte:
                                {
                                    switch (m_CustomDisplayFormat)
                                    {
                                        case DisplayFormat.Binary:
                                            // For example, sbyte -56 prints as "C8", reads back as
                                            // 200 and shows as "11001000".
                                            byte tmpVal = byte.Parse(String.Format("{0:X}", value), System.Globalization.NumberStyles.AllowHexSpecifier);
                                            m_ValueBox.Text = ConvertUIntToBinaryString(tmpVal);
                                            break;
                                        case DisplayFormat.Hex:
                                            // Hex of a signed value already shows its two's
                                            // complement bits, for example sbyte -1 as "FF", so no
                                            // conversion is needed.
                                            m_ValueBox.Text = String.Format("{0:X}", sbyte.Parse(value.ToString()));
                                            break;
                                    }
                                    break;
                                }
                                case TypeCode.Int16:
                                {
                                    switch (m_CustomDisplayFormat)
                                    {
                                        case DisplayFormat.Binary:
                                            UInt16 tmpVal = UInt16.Parse(String.Format("{0:X}", value), System.Globalization.NumberStyles.AllowHexSpecifier);
                                            m_ValueBox.Text = ConvertUIntToBinaryString(tmpVal);
                                            break;
                                        case DisplayFormat.Hex:
                                            m_ValueBox.Text = String.Format("{0:X}", Int16.Parse(value.ToString()));
                                            break;
                                    }
                                    break;
                                }
                                case TypeCode.Int32:
                                {
                                    switch (m_CustomDisplayFormat)
                                    {
                                        case DisplayFormat.Binary:
                                            // Convert.ToString with base 2 already gives the
                                            // 32-bit two's complement form of a negative number,
                                            // so -1 shows as 32 ones. The cast unboxes value as
                                            // int, and any exception is swallowed below.
                                            m_ValueBox.Text = Convert.ToString((int)value, 2);
                                            break;
                                        case DisplayFormat.Hex:
                                            m_ValueBox.Text = String.Format("{0:X}", Int32.Parse(value.ToString()));
                                            break;
                                    }
                                    break;
                                }
                                case TypeCode.Int64:
                                    switch (m_CustomDisplayFormat)
                                    {
                                        case DisplayFormat.Binary:
                                            // Uses the 64-bit unsigned type, so -1 prints as
                                            // sixteen F's and shows as 64 ones.
                                            UInt64 tmpVal = UInt64.Parse(String.Format("{0:X}", value), System.Globalization.NumberStyles.AllowHexSpecifier);
                                            m_ValueBox.Text = ConvertUIntToBinaryString(tmpVal);
                                            break;
                                        case DisplayFormat.Hex:
                                            m_ValueBox.Text = String.Format("{0:X}", Int64.Parse(value.ToString()));
                                            break;
                                    }
                                    break;
                            }
                        }
                        catch
                        {
                        }
                    }
                    else
                    {
                        m_ValueBox.Text = value.ToString();
                    }
            }
        }

        /// <summary>
        /// Reads m_ValueBox.Text, not the text argument. Binary text gives the unsigned reading, so
        /// "11111111" is 255 even for an sbyte and callers apply UIntToInt. Hex is parsed as the
        /// value's own type, so "FF" is -1 for an sbyte. Every failure ends in the
        /// ApplicationException below, including a type code with no hex case.
        /// </summary>
        protected virtual decimal ParseText(string text)
        {
            try
            {
                switch (m_CustomDisplayFormat)
                {
                    case DisplayFormat.Binary:
                        return BinaryStringToDecimal(m_ValueBox.Text);
                    case DisplayFormat.Hex:
                        switch (m_TypeCode)
                        {
                            case TypeCode.SByte: return (decimal)sbyte.Parse(m_ValueBox.Text, System.Globalization.NumberStyles.AllowHexSpecifier);
                            case TypeCode.Byte: return (decimal)byte.Parse(m_ValueBox.Text, System.Globalization.NumberStyles.AllowHexSpecifier);
                            case TypeCode.Int16: return (decimal)short.Parse(m_ValueBox.Text, System.Globalization.NumberStyles.AllowHexSpecifier);
                            case TypeCode.UInt16: return (decimal)ushort.Parse(m_ValueBox.Text, System.Globalization.NumberStyles.AllowHexSpecifier);
                            case TypeCode.Int32: return (decimal)int.Parse(m_ValueBox.Text, System.Globalization.NumberStyles.AllowHexSpecifier);
                            case TypeCode.UInt32: return (decimal)uint.Parse(m_ValueBox.Text, System.Globalization.NumberStyles.AllowHexSpecifier);
                            case TypeCode.Int64: return (decimal)long.Parse(m_ValueBox.Text, System.Globalization.NumberStyles.AllowHexSpecifier);
                            case TypeCode.UInt64: return (decimal)ulong.Parse(m_ValueBox.Text, System.Globalization.NumberStyles.AllowHexSpecifier);
                        }
                        break;
                    case DisplayFormat.Decimal:
                        // Decimal text is converted to the property's type and back to a string
                        // first, so text the converter rejects also fails here.
                        return decimal.Parse(PropertyHolder.Converter.ConvertFromString(m_ValueBox.Text).ToString());
                }
            }
            catch
            {
            }
            // Reached after any swallowed parse error or a type code with no case; the derived
            // ParseText catches this exception type.
            throw new ApplicationException("Could not parse text");
        }

        /// <summary>
        /// Reads an unsigned value as a signed numBits-wide two's complement value. With numBits 8,
        /// halfRange is 128 and the threshold is 127, so 200 becomes 200 - 256 = -56, while 100 and
        /// negative inputs are returned unchanged. For 64 bits the shift is 1UL &lt;&lt; 63, which
        /// still fits in ulong.
        /// </summary>
        public long UIntToInt(decimal data, int numBits)
        {
            decimal signedData = data;

            decimal halfRange = (decimal)(1UL << (numBits - 1));
            decimal signBitThreshold = halfRange - 1;

            // Only values above the largest positive numBits-wide value have the sign bit set.
            if (data > signBitThreshold)
            {
                signedData = signedData - 2 * halfRange;
            }

            return Convert.ToInt64(signedData);
        }

        /// <summary>
        /// Reads a string of 0s and 1s as an unsigned number, most significant bit first: "101"
        /// adds 2^2 and 2^0, giving 5.
        /// </summary>
        private decimal BinaryStringToDecimal(string binString)
        {
            int len = binString.Length;
            decimal val = new decimal(0);
            // The pattern requires exactly len characters, all 0 or 1, so any other character
            // throws. An empty string passes and gives 0.
            if (!System.Text.RegularExpressions.Regex.IsMatch(binString, "^[01]{" + len + "}$"))
            {
                throw new Exception("Invalid string");
            }
            for (int i = 0; i < len; i++)
            {
                // Check whether the bit is ON (1) or OFF (0)
                if (binString[i] == '1')
                {
                    // Calculate the power
                    val = val + (ulong) Math.Pow(2, (len - 1) - i);
                }
            }
            return val;
        }

        public static string ConvertUIntToBinaryString(ulong value)
        {
            // Without this check, zero would skip the loop and return an empty string.
            if (value == 0)
            {
                return "0";
            }

            string result = String.Empty;

            while (value > 0)
            {
                // Remainders come out least significant digit first: 6 gives 0, 1, 1, which
                // collects as "011".
                result = result + (value % 2);     //modulas finds the remainder
                value = value / 2;
            }

            // Have to reverse because written results are backwards
            char[] array = result.ToCharArray();
            // Reversing puts the most significant digit first, so "011" becomes "110".
            Array.Reverse(array);
            result = new string(array);

            return result;
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            if (m_ValueBox != null)
            {
                // Keeps the 20-pixel strip on the right free as the control is resized.
                m_ValueBox.Bounds = new Rectangle(Core.LeftCellMargin, 2, this.Bounds.Width - 20, 16);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // Recorded after the base handling, so a derived override can compare the new position
            // with the previous one before it calls this method.
            OldLocation = e.Location;
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            // Releases any mouse capture taken by a press, and marks the value as changed so the
            // next WriteValue commits a value set with the mouse.
            this.Capture = false;
            ValueChanged = true;
        }

        #endregion
        #region IEditControl Members

        #region Public Methods

        /// <summary>
        /// Writes the text to the property only when ValueChanged is set and the control still has
        /// a parent. Every exception is swallowed, so text that cannot be parsed leaves the
        /// property as it was.
        /// </summary>
        public override void WriteValue()
        {
            if (ValueChanged == true && this.Parent != null)
            {
                try
                {
                    // Empty text is never written.
                    if (m_ValueBox.Text != string.Empty)
                    {
                        decimal valueDecVal = ParseText(m_ValueBox.Text);                                        // converts strings of either type into a decimal if possible
                        // ParseText can return the unsigned reading of binary text, so signed
                        // types are converted back: Int16 binary "1111111111111111" reads as 65535
                        // and becomes -1. Values already within the signed range pass unchanged.
                        switch (m_TypeCode)
                        {
                            case TypeCode.SByte: valueDecVal = (decimal)UIntToInt(valueDecVal, 8); break;
                            case TypeCode.Int16: valueDecVal = (decimal)UIntToInt(valueDecVal, 16); break;
                            case TypeCode.Int32: valueDecVal = (decimal)UIntToInt(valueDecVal, 32); break;
                            case TypeCode.Int64: valueDecVal = (decimal)UIntToInt(valueDecVal, 64); break;
                        }

                        // The decimal is turned back into text and converted by the holder's
                        // converter into the property's own type, for example "-1" into a short.
                        object objectToSet = PropertyHolder.Converter.ConvertFromString(valueDecVal.ToString()); // now the text values are converted to a string object which in turn is converted to the correct data type
            
                        // An equal value is not written again, so an unchanged edit does not set
                        // the property.
                        if (objectToSet.Equals(PropertyHolder.Value) == false)
                        {
                            if (PropertyHolder.RangeCheck != null)
                            {
                                int correctedValue = 0;
                                // A range result that parses as int is stored in the property's own
                                // type, as CheckRange returns it.
                                if (int.TryParse(PropertyHolder.CheckRange(objectToSet).ToString(), out correctedValue))
                                {
                                    PropertyHolder.Value = PropertyHolder.CheckRange(objectToSet);
                                }
                                else
                                {
                                    PropertyHolder.Value = objectToSet;
                                }
                            }
                            else
                            {
                                PropertyHolder.Value = objectToSet;
                            }
                        }

                        // != on object compares references, so this holds whenever the holder
                        // keeps a different object than objectToSet, for example a range-corrected
                        // value. The text is then shown again from the stored value.
                        if (PropertyHolder.Value != objectToSet)
                        {
                            FormatText(PropertyHolder.Value);
                            ValueChanged = true;
                        }
                    }
                }
                catch
                {
                }
            }
        }

        #endregion

        #region Public Properties

        public override bool EditControlHasFocus
        {
            get
            {
                // Reports focus in every state, whatever the text box is doing.
                return true;
            }
        }

        #endregion
        #region Public Methods

        /// <summary>
        /// Focuses the box, puts the caret at the end with nothing selected, and then shows the
        /// stored value in the display format again.
        /// </summary>
        public override void FocusedEditControl()
        {
            m_ValueBox.Focus();

            m_ValueBox.SelectionStart = m_ValueBox.Text.Length;                      // Caret ends up after the number, pressing delete (this would delete the whole number anyway) results in an exception
                m_ValueBox.DeselectAll();

            if (PropertyHolder.Value != null)
            {
                FormatText(PropertyHolder.Value);
            }
        }

        public override void ResetValue()
        {
        }

        public override void ClearValue()
        {
            // Empty text makes WriteValue and the LostFocus handler skip writing.
            m_ValueBox.Text = string.Empty;
        }

        public override void SelectAll()
        {
            if (m_ValueBox != null)
            {
                m_ValueBox.SelectAll();
            }

        }

        /// <summary>
        /// Cut, copy and paste all select the whole text first, so they act on the entire value.
        /// </summary>
        public override void CutAll()
        {
            if (m_ValueBox != null)
            {
                m_ValueBox.SelectAll();
                m_ValueBox.Cut();
            }

        }

        public override void CopyAll()
        {
            if (m_ValueBox != null)
            {
                m_ValueBox.SelectAll();
                m_ValueBox.Copy();
            }
        }

        public override void PasteAll()
        {
            if (m_ValueBox != null)
            {
                m_ValueBox.SelectAll();
                // Selecting first makes the pasted text replace the whole value.
                m_ValueBox.Paste();
            }
        }

        #endregion
        #endregion


        #region Public Properties

        /// <summary>
        /// WriteValue uses this as its gate; it is set by text changes, by mouse-up and by derived
        /// editors.
        /// </summary>
        public bool ValueChanged
        {
            get
            {
                return m_ValueChanged;
            }
            set
            {
                m_ValueChanged = value;
            }
        }

        #endregion

        #region Protected Properties

        /// <summary>
        /// Lets a derived editor clear an earlier Escape before it commits a value.
        /// </summary>
        protected bool Escaped
        {
            get
            {
                return m_Escaped;
            }
            set
            {
                m_Escaped = value;
            }
        }

        protected Point OldLocation
        {
            get
            {
                return m_OldLocation;
            }
            set
            {
                m_OldLocation = value;
            }
        }

        protected BasePropertyHolder Property
        {
            get
            {
                return m_Holder;
            }
        }

        /// <summary>
        /// The value's type code, fixed at construction and Int32 when it cannot be found.
        /// </summary>
        protected TypeCode TypeCode
        {
            get
            {
                return m_TypeCode;
            }
        }


        /// <summary>
        /// Hides Control.Text so derived code reads and writes the text box. It needs a writable
        /// holder, since the box exists only then.
        /// </summary>
        protected new string Text
        {
            get
            {
                return m_ValueBox.Text;
            }
            set
            {
                m_ValueBox.Text = value;
            }
        }

        #endregion

        #region IParentWindow Members

        /// <summary>
        /// Lets drawn parts that take this control as their IParentWindow capture the mouse, change
        /// the cursor and repaint areas of it.
        /// </summary>
        bool IParentWindow.Capture
        {
            get
            {
                return this.Capture;
            }
            set
            {
                this.Capture = value;
            }
        }

        Cursor IParentWindow.Cursor
        {
            get
            {
                return this.Cursor;
            }
            set
            {
                this.Cursor = value;
            }
        }

        void IParentWindow.Invalidate(Rectangle rect)
        {
            Invalidate(rect);
        }

        /// <summary>
        /// Returns Core, not the Windows Forms parent of this control.
        /// </summary>
        Control IParentWindow.Parent
        {
            get { return this.Core; }
        }

        #endregion
    }
}
