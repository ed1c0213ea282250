/*
 * Plain text value cell. It draws the result of FormatText, the virtual hook that derived cells
 * override. It opens the grid's edit control on mouse down or on a typing key, and then passes the
 * typed character on to that control.
 */
using System.Windows.Forms;
using System.Drawing;

namespace torneTec.Visualization.PropertyGrid
{
    internal class ValueItemText : ValueItem
    {
        public ValueItemText()
        {
        }

        // Methods

        public override void Draw(PaintEventArgs e)
        {
            string text = this.FormatText();
            Color backColor = this.Core.BackColor;
            // Cells that are read-only through dependencies or parent use the item's
            // BackgroundColor instead of the grid's back colour.
            if (Property.IsReadOnlyByDependencies || Property.IsReadOnlyByParent)
            {
                backColor = this.BackgroundColor;
            }
            using (SolidBrush brush = new SolidBrush(backColor))
            {
                e.Graphics.FillRectangle(brush, Bounds);
            }

            Rectangle r = this.Bounds;
            // Leaves a 5-pixel right margin so the text stops short of the cell edge.
            r.Width -= 5;

            if (Property.IsReadOnlyByDependencies || Property.IsReadOnlyByParent ||
                !Property.HasSet)
            {
                XGridRenderer.DrawString(e.Graphics, r, text, SystemColors.GrayText, backColor, this.Core.FontPtr);
            }
            else
            {
                XGridRenderer.DrawString(e.Graphics, r, text, SystemColors.ControlText, backColor, this.Core.FontPtr);
            }
        }

        public override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // Up, Down, Escape, Shift, Enter and keys with exactly Ctrl or Alt held do not start
            // editing. A Ctrl+Shift combination does not equal either and still starts it.
            if (!e.Handled && e.KeyCode != Keys.Down && e.KeyCode != Keys.Up &&
                e.KeyCode != Keys.Escape && e.KeyCode != Keys.ShiftKey &&
                e.KeyCode != Keys.Return && e.Modifiers != Keys.Control &&
                e.Modifiers != Keys.Alt)
            {
                this.Core.AddControl(this);

                if (this.EditControl != null)
                {
                    this.EditControl.FocusedEditControl();
                }
            }
        }

        public override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            if (this.EditControl != null)
            {
                this.EditControl.ClearValue();
            }
            if (this.EditControl != null)
            {
                // Replays the character into the editor that OnKeyDown focused, after clearing it,
                // so the first key replaces the old value. SendKeys treats + ^ % ~ and brackets as
                // syntax, so those are wrapped in braces; for example, + is sent as {+}.
                string keys = e.KeyChar.ToString();
                if ("+^%~(){}[]".IndexOf(e.KeyChar) >= 0)
                {
                    keys = "{" + keys + "}";
                }
                SendKeys.SendWait(keys);
            }
        }

        public override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            this.Core.AddControl(this);
            if (this.EditControl != null)
            {
                this.EditControl.FocusedEditControl();
            }
        }

        protected virtual string FormatText()
        {
            if (this.Property.Value != null)
            {
                return this.Property.Value.ToString();
            }
            return string.Empty;
        }
    }
}
