/*
 * Edits enum properties, or properties with standard values, through an owner-drawn dropdown list.
 * For enums, the items come from the EnumCollector's display strings; otherwise they are the
 * ToString text of the holder's StandartValues. On writing, the selected text is mapped back
 * through the collector, and string properties fall back to the raw text. EncapsulateValueWrite
 * blocks writes while the constructor fills and preselects the list. ValueChanged records a user
 * selection, so WriteValue writes only after a real change, and the write is deferred while the
 * list is dropped down. Detaching from the parent closes the list and unhooks the handlers.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace torneTec.Visualization.PropertyGrid
{
    class ComboBoxEditControl : BaseEditControl
    {
        #region constructor

        public ComboBoxEditControl(Core core, BasePropertyHolder holder)
            : base(core, holder)
		{
            // The guard is raised first so that assigning SelectedItem below, after the handlers
            // are attached, does not write back to the holder.
            EncapsulateValueWrite = true;

            m_ComboBox = new ComboBox();

            this.ComboBox.DrawMode = DrawMode.OwnerDrawVariable;
            this.ComboBox.FormattingEnabled = true;
            this.ComboBox.ItemHeight = Core.Font.Height - 1;
            // ItemHeight set here is overwritten by OnResize from the control height.
            this.ComboBox.MaxDropDownItems = 12;

            m_EnumCollector = new EnumCollector(holder);

            ResetValue();

            ComboBox.SelectedValueChanged += new EventHandler(ComboBox_SelectedValueChanged);
            ComboBox.KeyDown += new KeyEventHandler(ComboBox_KeyDown);
            ComboBox.DrawItem += new DrawItemEventHandler(ComboBox_DrawItem);
            ComboBox.MouseEnter += new EventHandler(ComboBox_MouseEnter);

            if (holder.Value != null)
            {
                // The collector's display string is preferred; if none is found, the raw value is
                // tried as the item.
                string displayString = m_EnumCollector.GetDisplayStringByValue(holder.Value);

                if (displayString != null)
                {
                    ComboBox.SelectedItem = displayString;
                }
                else
                {
                    ComboBox.SelectedItem = holder.Value;
                }
            }

            // DropDownList style allows only listed items to be chosen, with no free text.
            ComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.Controls.Add(ComboBox);

            // From here on, selection changes write to the holder.
            EncapsulateValueWrite = false;
		}

        protected override void OnParentChanged(EventArgs e)
        {
            // On detaching, the dropdown is closed and the handlers are removed; Core.RemoveControl
            // then gives the focus back to the grid.
            if (Parent == null)
            {
                if (m_ComboBox != null)
                {
                    m_ComboBox.DroppedDown = false;
                    ComboBox.SelectedValueChanged -= new EventHandler(ComboBox_SelectedValueChanged);
                    ComboBox.KeyDown -= new KeyEventHandler(ComboBox_KeyDown);
                    ComboBox.DrawItem -= new DrawItemEventHandler(ComboBox_DrawItem);
                    ComboBox.MouseEnter -= new EventHandler(ComboBox_MouseEnter);
                }                
            }

            base.OnParentChanged(e);
        }



        #endregion

        #region private member

        /// <summary>
        /// Set by each user selection and cleared after a successful write, so WriteValue does
        /// nothing when the user has not changed anything.
        /// </summary>
        private bool m_ValueChanged = false;

        private bool ValueChanged
        {
            get { return m_ValueChanged; }
            set { m_ValueChanged = value; }
        }

        /// <summary>
        /// While true, both the selection handler and WriteValue return at once.
        /// </summary>
        private bool m_EncapsulateValueWrite;

        private bool EncapsulateValueWrite
        {
            get { return m_EncapsulateValueWrite; }
            set { m_EncapsulateValueWrite = value; }
        }

        private ComboBox m_ComboBox;

        private ComboBox ComboBox
        {
            get { return m_ComboBox; }
            set { m_ComboBox = value; }
        }
        private EnumCollector m_EnumCollector = null;

        #endregion

        #region event

        

        private void ComboBox_MouseEnter(object sender, EventArgs e)
        {
            Cursor = Cursors.Default;
        }

        private void ComboBox_DrawItem(object sender, DrawItemEventArgs e)
        {
            using (SolidBrush foreBrush = new SolidBrush(e.ForeColor))
            {
                using (SolidBrush backBrush = new SolidBrush(e.BackColor))
                {
                    e.Graphics.FillRectangle(backBrush, e.Bounds);
                    if (e.Index >= 0 &&
                        e.Index <= m_ComboBox.Items.Count)
                    {
                        // The text rectangle is moved up one pixel and grown by one pixel.
                        Rectangle rect = e.Bounds;
                        rect.Y -= 1;
                        rect.Height += 1;
                        e.Graphics.DrawString(m_ComboBox.Items[e.Index].ToString(), 
                            e.Font, foreBrush, rect);
                    }
                }
            }
        }
        
        private void ComboBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Routes keys typed in the combo box into this control's own key handling.
            base.OnKeyDown(e);
        }

        private void ComboBox_SelectedValueChanged(object sender, EventArgs e)
        {
            if (EncapsulateValueWrite == true)
                return;

            ValueChanged = true;

            // While the list is open, the write is skipped. ValueChanged stays true, so a later
            // WriteValue call still writes the value.
            if (ComboBox.DroppedDown == false)
            {
                WriteValue();
            }
        }

        #endregion

        #region overrides and methods

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Everything follows the control height. For example, a control 20 high and 100 wide
            // gives an item height of 16 and a box at (-2,-1), 102 wide and 16 high, which puts
            // its right edge at 100.
            ComboBox.ItemHeight = Bounds.Height - 4;
            ComboBox.Bounds = new Rectangle(-2, -1, Bounds.Width + 2, Bounds.Height - 4);
        }

        public override void WriteValue()
        {
            if (EncapsulateValueWrite == true)
                return;

            if (m_ComboBox.SelectedItem != null)
            {
                string displayString = m_ComboBox.SelectedItem.ToString();
                // A null result means the collector knows no value for the text. For string
                // properties the text itself is used as the value.
                object value = m_EnumCollector.GetValueByDisplayString(displayString);
                if (value == null && PropertyHolder.PropertyType == typeof(string))
                {
                    value = m_ComboBox.SelectedItem.ToString();
                }

                // A null value is never written, so an unmatched selection on a non-string
                // property leaves the holder unchanged.
                if (ValueChanged == true && value != null)
                {
                    PropertyHolder.Value = value;
                    ValueChanged = false;
                }
            }
        }

        public override void ActivateEditControl()
        {
            base.ActivateEditControl();
            // Activation opens the list at once.
            ComboBox.DroppedDown = true;
        }

        public override void FocusedEditControl()
        {
            ComboBox.Focus();
        }

        public override void ResetValue()
        {
            if (PropertyHolder.IsEnum == true)
            {
                Array enumValues = Enum.GetValues(PropertyHolder.PropertyType);

                // Enum items are the collector's display strings, which WriteValue maps back
                // through the same collector.
                foreach (string item in m_EnumCollector.DisplayStrings)
                {
                    this.ComboBox.Items.Add(item);
                }
            }
            else
            {
                if (PropertyHolder.StandartValues != null)
                {
                    foreach (object value in PropertyHolder.StandartValues)
                    {
                        // Standard values are added as their ToString text.
                        this.ComboBox.Items.Add(value.ToString());
                    }
                }
            }
        }

        #endregion

        public override bool EditControlHasFocus
        {
            get { return ComboBox.Focused; }
        }
    }
}
