//===================================== Using directives ==========================================
using System;
using System.Drawing;
using System.Windows.Forms;

namespace torneTec.Visualization.PropertyGrid
{
    /// <summary>
    /// Control to edit values that can be just interpreted as strings
    /// </summary>
    internal class TextFieldEditControl : BaseEditControl
    {
        private const int positionOffset = 2;
        private readonly TextBoxEditControlCell textBox;
        private bool m_ValueChanged;

        /// <summary>
        /// Generic constructor
        /// </summary>
        /// <param name="core">Main grid management</param>
        /// <param name="holder">Property information</param>
        public TextFieldEditControl(Core core, BasePropertyHolder holder):base(core,holder)
        {
            // The textbox must exist before InitializeEditControl, because derived overrides write
            // to it.
            textBox = new TextBoxEditControlCell();
            textBox.BorderStyle = BorderStyle.None;

            InitializeEditControl();

            Controls.Add(textBox);

            textBox.KeyDown += new KeyEventHandler(OnTextBoxKeyDown);
            textBox.LostFocus += new EventHandler(OnTextBoxLostFocus);
            textBox.KeyPress += new KeyPressEventHandler(OnTextBoxKeyPress);
        }

        /// <summary>
        /// Property providing access to the internal TextBox object
        /// </summary>
        public TextBoxEditControlCell TextBox
        {
            get
            {
                return textBox;
            }
        }

        #region EventHandling
        /// <summary>
        /// OnKeyPress Eventhandling
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">event args</param>
        private void OnTextBoxKeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r' || e.KeyChar == (char)Keys.Escape)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Lost focus eventhandling
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">event args</param>
        private void OnTextBoxLostFocus(object sender, EventArgs e)
        {
            if (this.Parent != null && !IgnoreWriteValue)
            {
                WriteValue();
            }
        }

        /// <summary>
        /// Key down eventhandling - marks the value as changed
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">event args</param>
        private void OnTextBoxKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.A && e.Control)
            {
                textBox.SelectAll();
            }
            // Every key, navigation included, marks the text dirty, so leaving the cell writes it
            // back.
            ValueChanged = true;
            // The grid sees the key only after the dirty flag is set.
            base.OnKeyDown(e);
        }
        #endregion
        #region Value Management

        /// <summary>
        /// Provides information about changed value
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

        /// <summary>
        /// Set the textbox value depending on the PropertyHolder's value
        /// </summary>
        public virtual void InitializeEditControl()
        {
            if (PropertyHolder != null)
            {
                BasePropertyHolder holder = PropertyHolder;
                if (holder.PropertyType == typeof(String))
                {
                    // A null value, of a string or of any other type, gives empty text.
                    textBox.Text = (string)holder.Value;
                }
                else
                {
                    textBox.Text = Convert.ToString(holder.Value);
                }
            }
        }
        #endregion

        /// <summary>
        /// Ensures the edit control will have the focus (and will be handling the
        /// keyboard)
        /// </summary>
        public override void FocusedEditControl()
        {
            textBox.Focus();
            textBox.DeselectAll();
            int pos = 0;
            if (textBox.Text != null)
            {
                pos = Math.Max(0, textBox.Text.Length);
            }
            textBox.Select(pos, 0);
        }

        /// <summary>
        /// Focus the control and position the caret wherby the point is
        /// </summary>
        /// <param name="point">position</param>
        public override void FocusEditControlAtPosition(Point point)
        {
            textBox.Focus();
            textBox.DeselectAll();
            int pos = textBox.GetCharIndexFromPosition(point);
            // A click beyond the last character maps to the last index, so the caret moves to the
            // end.
            if (pos == (textBox.Text.Length - 1) )
            {
                pos++;
            }
            textBox.Select(pos, 0);
        }

        /// <summary>
        /// OnResize eventhandling
        /// </summary>
        /// <param name="e">event args</param>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Text starts at the grid's left margin and 2px down; the width is reduced by the same
            // amounts.
            textBox.Bounds = new Rectangle(this.Core.LeftCellMargin,
                                            positionOffset,
                                            this.Size.Width - positionOffset - this.Core.LeftCellMargin,
                                            this.Size.Height);
        }
        /// <summary>
        /// Write the value of the textbox back into the underlying PropertyHolder
        /// </summary>
        public override void WriteValue()
        {
            if (ValueChanged)
            {
                // The raw text is assigned with no conversion, so this only fits string
                // properties.
                PropertyHolder.Value = textBox.Text;
            }
        }

        /// <summary>
        /// Reset value to its default
        /// </summary>
        public override void ResetValue()
        {
            if (PropertyHolder.Converter.CanConvertTo(typeof(string)))
            {
                textBox.Text = PropertyHolder.Converter.ConvertToString(PropertyHolder.Value);
            }
            else
            {
                textBox.Text = PropertyHolder.Value.ToString();
            }
        }

        /// <summary>
        /// Method for ResetAll context menu entry
        /// </summary>
        public override void ClearValue()
        {
            textBox.Text = String.Empty;
        }
        #region CommandServices
        /// <summary>
        /// Method for command propagation in main context menu
        /// </summary>
        public override void SelectAll()
        {
            if (textBox != null)
            {
                textBox.SelectAll();
            }
        }

        /// <summary>
        /// Method for command propagation in main context menu
        /// </summary>
        public override void CutAll()
        {
            if (textBox != null)
            {
                textBox.SelectAll();
                textBox.Cut();
                // A cut from the menu has no key event, so the change is marked here.
                ValueChanged = true;
            }
        }

        /// <summary>
        /// Method for command propagation in main context menu
        /// </summary>
        public override void CopyAll()
        {
            if (textBox != null)
            {
                textBox.SelectAll();
                textBox.Copy();
            }
        }

        /// <summary>
        /// Method for command propagation in main context menu
        /// </summary>
        public override void PasteAll()
        {
            if (textBox != null)
            {
                textBox.SelectAll();
                textBox.Paste();
                // A paste has no key event, so the change is marked here.
                ValueChanged = true;
            }
        }
        #endregion

        #region FocusFlagGet

        /// <summary>
        /// Implementation of abstract property EditControlHasFocus
        /// </summary>
        public override bool EditControlHasFocus
        {
            get
            {
                return textBox.Focused;
            }
        }
        #endregion
    }
    /// <summary>
    /// Specialised version of <see cref="TextFieldEditControl"/>, this is used
    /// if the underlying value is of type expandableStringConverter
    /// (like the frequency format)
    /// </summary>
    internal class ExpandableStringConverterEditControl : TextFieldEditControl
    {
        public ExpandableStringConverterEditControl(Core core, BasePropertyHolder holder) : base(core, holder)
        {
            
        }

        /// <summary>
        /// Specialised method to create a semantically correct presentation of the value that
        /// is stored in the underlying object - this method is used only if the value
        /// is ment to be shown in an edit control (like TextFieldEditControl) that provides
        /// editing functionality
        /// </summary>
        public override void WriteValue()
        {
            
            // Invalid text is discarded and the old value kept; a null conversion result is still
            // assigned.
            if (ValueChanged)
            {
                if (PropertyHolder.Converter.CanConvertFrom(typeof(string)))
                {
                    try
                    {
                        PropertyHolder.Value = PropertyHolder.Converter.ConvertFromString(this.TextBox.Text);
                        // An expandable row builds its child rows again, over the new value.
                        ExpandableItem item = OwningValueItem.OwningItem as ExpandableItem;
                        if (item != null)
                        {
                            item.Update();
                        }
                    }
                    catch 
                    {

                    }
                }
            }
            
        }

        /// <summary>
        /// Specialised method to create a user presentation of the value that
        /// is stored in the underlying object.
        /// THes method is used only if the value
        /// is ment to be shown in an edit control (like TextFieldEditControl) that provides
        /// ediding functionality
        /// </summary>
        public override void InitializeEditControl()
        {
            // Uses the converter's string form instead of ToString, so it can be parsed back by
            // WriteValue.
            this.TextBox.Text = PropertyHolder.Converter.ConvertToString(PropertyHolder.Value);
        }
    }
}
