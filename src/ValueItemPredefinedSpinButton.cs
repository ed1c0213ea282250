using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using torneTec.Visualization.PropertyGrid;

namespace torneTec.Visualization.PropertyGrid
{
  /// <summary>
  /// Summary description for ValueItemPredefinedSpinButton.
  /// </summary>
  internal class ValueItemPredefinedSpinButton : ValueItemBaseSpinButton
  {
    /// <summary>
    /// Contains the bounds of the combobox arrow button.
    /// </summary>
    private Rectangle m_ComboBoxRectangle;

    private ComboBoxState m_ComboBoxState;
  
    public override Core Core
    {
      get
      {
        return base.Core;
      }
      set
      {
        base.Core = value;
        // We have to do these things here too,
        // because if we set a new Value for this
        // property while the property is visible
        // the Draw method does not get called at all.
        // The PropertyHolder wasn't NULL either when
        // setting the value the first time (that should cause
        // the Draw method to be called).
        if(this.Core != null)
        {
          // The arrow is a 17-pixel button whose left edge is 18 pixels in from the right edge, so
          // a value cell at X=200, width 100 gives an arrow from 282 to 299.
          this.m_ComboBoxRectangle = new Rectangle(Bounds.X+Bounds.Width-18,Bounds.Y,17,Bounds.Height);

          // Read-only, unset or multi-object properties show a disabled arrow. The state is never
          // set back from Disabled here; only mouse events reassign it.
          if(Property.IsReadOnly || !Property.HasSet || Property.ObjectCount > 1)
          {
            this.m_ComboBoxState = ComboBoxState.Disabled;
          }
        }

      }
    }
    public override void	Draw(PaintEventArgs e)
    {
      base.Draw(e);
      if(Property.IsReadOnly || !Property.HasSet || Property.ObjectCount > 1)
      {
        this.m_ComboBoxState = ComboBoxState.Disabled;
      }
      this.m_ComboBoxRectangle = new Rectangle(Bounds.X+Bounds.Width-18,Bounds.Y,17,Bounds.Height);

      if(ComboBoxRenderer.IsSupported)
        ComboBoxRenderer.DrawDropDownButton(e.Graphics,this.m_ComboBoxRectangle,this.m_ComboBoxState);
      else
        ControlPaint.DrawComboButton(e.Graphics,this.m_ComboBoxRectangle,this.m_ComboBoxState == ComboBoxState.Disabled ? ButtonState.Inactive : ButtonState.Normal);

    }
		
    public override void OnMouseDown(MouseEventArgs e)
    {
      // Any click creates the editor first; the drop-down only opens when the click falls on the
      // arrow.
      this.Core.AddControl(this);
      if(this.EditControl != null)
      {
        this.EditControl.FocusedEditControl();
      }

      if(m_ComboBoxRectangle != Rectangle.Empty && m_ComboBoxRectangle.Contains(e.X,e.Y) && this.EditControl != null)
      {
        this.EditControl.ActivateEditControl();
      }
    }
		
    public override void OnMouseLeave(EventArgs e)
    {
      base.OnMouseLeave(e);
      this.m_ComboBoxState = ComboBoxState.Normal; 
      this.Core.Invalidate(this.m_ComboBoxRectangle);
    }

    public override void OnMouseMove(MouseEventArgs e)
    {
      base.OnMouseMove(e);
      if(this.m_ComboBoxRectangle.Contains(e.X,e.Y))
      {
        if(e.Button==MouseButtons.Left)
        {
          this.m_ComboBoxState = ComboBoxState.Pressed;
        }
        else
        {
          this.m_ComboBoxState = ComboBoxState.Hot;
        }
 
        this.Core.Invalidate(this.m_ComboBoxRectangle);

      }
    }


		public override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);

			// String-convertible, non-enum values get a text editor on typing; other values open
			// only the drop-down.
			if(this.Property.Converter.CanConvertFrom(typeof(string)) && !Property.IsEnum)
			{
				// We are interested for the letter keys or numbers,
				// in order to add a new ValueItemTextBox on top,
				// so if the field is editiable the user can paste
				// a value to the field...
				if(e.KeyCode != Keys.Down && e.KeyCode != Keys.Up && e.Modifiers != Keys.Control)
				{
					this.Core.AddControl(this);
					if(this.EditControl != null)
					{
						this.EditControl.FocusedEditControl();
						e.Handled = true;
					}
				}
        
				// Redirect the Alt + Return to the NumericUpDown control
				// it shows the drop down for Textboxes or URL Values
				if(e.KeyCode == Keys.Return && e.Modifiers == Keys.Alt && this.EditControl != null)
				{
					this.EditControl.ActivateEditControl();			
					e.Handled = true;
					return;
				}
			}
			else
			{
				// Hack we want to show the Dropdown box if its open when 
				// we are dealing with a boolean e.g.
				if(e.KeyCode == Keys.Return && e.Modifiers == Keys.Alt || e.KeyCode == Keys.Down && e.Modifiers == Keys.Alt)
				{
					this.Core.AddControl(this);
					if(this.EditControl != null)
					{
						this.EditControl.FocusedEditControl();
						this.EditControl.ActivateEditControl();			
						e.Handled = true;
					}
				}
			}
		}

		public override void OnKeyPress(KeyPressEventArgs e)
		{
			base.OnKeyPress(e);

      // The editor is cleared first so the typed character replaces the old value instead of
      // appending.
      if(this.EditControl != null)
      {
        this.EditControl.ClearValue();
      }

      if(this.EditControl != null)
      {
        // The character is re-sent as a keystroke so it reaches the editor that now has focus.
        // SendKeys treats some characters as special, so these are wrapped in braces to be sent
        // as literal text.
        string keys = e.KeyChar.ToString();
        if ("+^%~(){}[]".IndexOf(e.KeyChar) >= 0)
        {
          keys = "{" + keys + "}";
        }
        SendKeys.SendWait(keys);
      }
		}
	}
}
