/*
 * Edits a boolean property with one checkbox. The check state and the caption text both mirror the
 * holder's value. Checking or unchecking writes true or false back to the holder and repaints the
 * grid. A null value shows as indeterminate, and read-only properties disable the box.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace torneTec.Visualization.PropertyGrid
{
    class CheckBoxEditControl : BaseEditControl
    {

        private CheckBox m_CheckBox;

        #region constructor


        public CheckBoxEditControl(Core core, BasePropertyHolder holder)
            :base(core, holder)
		{
            m_CheckBox = new CheckBox();

            // The background matches the grid's background colour.
            BackColor = Core.BackColor;

            // The initial state is set before the change handler is attached, so filling the box
            // does not write back to the holder.
            ResetValue();

            if (PropertyHolder.IsReadOnly == true)
                m_CheckBox.Enabled = false;

            m_CheckBox.CheckStateChanged += new EventHandler(m_CheckBox_CheckStateChanged);
            this.Controls.Add(m_CheckBox);
        }

        #endregion

        private void m_CheckBox_CheckStateChanged(object sender, EventArgs e)
        {
            // The Indeterminate state writes nothing, so a null value stays null.
            if (m_CheckBox.CheckState == CheckState.Checked)
                PropertyHolder.Value = true;
            if (m_CheckBox.CheckState == CheckState.Unchecked)
                PropertyHolder.Value = false;

            Core.Invalidate();
            // The box caption mirrors the current value as text; a null value, as in
            // Indeterminate, leaves it unchanged, as ResetValue does.
            if (PropertyHolder.Value != null)
                m_CheckBox.Text = PropertyHolder.Value.ToString();
        }

        #region methods

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // The box keeps a fixed offset and is not resized with the control.
            m_CheckBox.Location = new Point(2, -3);
        }

        /// <summary>
        /// Left empty, so focusing the edit control does not move focus into the checkbox.
        /// </summary>
        public override void FocusedEditControl()
        {
        }

        public override void ResetValue()
        {
            if (this.PropertyHolder.Value == null)
                m_CheckBox.CheckState = CheckState.Indeterminate;
            else
            {
                m_CheckBox.Text = this.PropertyHolder.Value.ToString();
                // The cast requires the value to be a bool; any other non-null type throws
                // InvalidCastException.
                if ((bool)this.PropertyHolder.Value == true)
                    m_CheckBox.CheckState = CheckState.Checked;
                if ((bool)this.PropertyHolder.Value == false)
                    m_CheckBox.CheckState = CheckState.Unchecked;
            }
        }

        #endregion

        public override bool EditControlHasFocus
        {
            get { return m_CheckBox.Focused; }
        }
    }
}
