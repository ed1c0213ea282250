/*
 * Draws a numeric property cell with a drop-down button at its right edge, and routes keyboard and
 * mouse input to an edit control that Core.AddControl attaches to the view. The button rectangle
 * and its visual state are fields shared between painting and the mouse handlers. Draw and
 * OnSizeChanged recompute the rectangle from Bounds, mouse movement sets Hot or Pressed and
 * repaints just that area, and leaving the cell resets it to Normal. Each key and click handler
 * first asks Core to add the control and then checks EditControl for null, since it may still be
 * absent afterwards.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Drawing;
using System.Globalization;

namespace torneTec.Visualization.PropertyGrid
{
  internal class NumericStandartValuesView : NumericBaseView
  {
    /// <summary>
    /// Button area in the same coordinates as Bounds; it is empty until Draw or OnSizeChanged sets
    /// it, which OnMouseDown checks before hit testing.
    /// </summary>
    private Rectangle comboBoxRectangle;
    private ComboBoxState comboBoxState;

    public NumericStandartValuesView(ElementViewContext context)
      : base(context)
    {
    }

    public override void Draw(PaintEventArgs e)
    {
      base.Draw(e);

      if (Property.IsReadOnly || !Property.HasSet || Property.ObjectCount > 1)
      {
        comboBoxState = ComboBoxState.Disabled;
      }

      // The button is 17 pixels wide, with its left edge 18 pixels in from the right of Bounds;
      // for Bounds at X 100 with width 200 it spans X 282 to 298, leaving one pixel of the cell to
      // its right.
      comboBoxRectangle = new Rectangle(Bounds.X + Bounds.Width - 18, Bounds.Y, 17, Bounds.Height);
      ComboBoxRenderer.DrawDropDownButton(e.Graphics, comboBoxRectangle, comboBoxState);
    }

    public override void OnKeyDown(KeyEventArgs e)
    {
      base.OnKeyDown(e);
      // Values that convert from text and are not enums can be typed: any key except Up, Down or a
      // Ctrl combination moves focus into the editor, and Alt+Enter also opens it. Other values
      // open the editor only with Alt+Enter or Alt+Down.
      if (Property.Converter.CanConvertFrom(typeof(string)) && !Property.IsEnum)
      {
        if (e.KeyCode != Keys.Down && e.KeyCode != Keys.Up && e.Modifiers != Keys.Control)
        {
          Core.AddControl(this);
          if (EditControl != null)
          {
            EditControl.FocusedEditControl();
            e.Handled = true;
          }
        }

        if (e.KeyCode == Keys.Return && e.Modifiers == Keys.Alt && EditControl != null)
        {
          EditControl.ActivateEditControl();
          e.Handled = true;
        }
      }
      else if (e.KeyCode == Keys.Return && e.Modifiers == Keys.Alt || e.KeyCode == Keys.Down && e.Modifiers == Keys.Alt)
      {
        Core.AddControl(this);
        if (EditControl != null)
        {
          EditControl.FocusedEditControl();
          EditControl.ActivateEditControl();
          e.Handled = true;
        }
      }
    }

    public override void OnKeyPress(KeyPressEventArgs e)
    {
      base.OnKeyPress(e);

      // Clearing before the key is resent makes the typed character replace the old value instead
      // of being appended to it.
      if (EditControl != null)
      {
        EditControl.ClearValue();
      }

      if (EditControl != null)
      {
        // The key is sent again so that it arrives in the editor, which was just cleared, as its
        // first character. SendKeys treats some characters as special, so these are wrapped in
        // braces to be sent as literal text.
        string keys = e.KeyChar.ToString(CultureInfo.InvariantCulture);
        if ("+^%~(){}[]".IndexOf(e.KeyChar) >= 0)
        {
          keys = "{" + keys + "}";
        }
        SendKeys.SendWait(keys);
      }
    }

    public override void OnMouseDown(MouseEventArgs e)
    {
      Core.AddControl(this);
      if (EditControl != null)
      {
        EditControl.FocusedEditControl();
      }

      // Only a click inside the button opens the drop-down; a click elsewhere in the cell just
      // focuses the editor.
      if (comboBoxRectangle != Rectangle.Empty && comboBoxRectangle.Contains(e.X, e.Y))
      {
        if (EditControl != null)
        {
          EditControl.ActivateEditControl();
        }
      }
    }

    public override void OnMouseLeave(EventArgs e)
    {
      base.OnMouseLeave(e);
      comboBoxState = ComboBoxState.Normal;
      Core.Invalidate(comboBoxRectangle);
    }

    public override void OnMouseMove(MouseEventArgs e)
    {
      base.OnMouseMove(e);
      if (comboBoxRectangle.Contains(e.X, e.Y))
      {
        // Moving with the left button held shows the button as Pressed, otherwise as Hot.
        comboBoxState = e.Button == MouseButtons.Left ? ComboBoxState.Pressed : ComboBoxState.Hot;
        Core.Invalidate(comboBoxRectangle);
      }
    }

    public override void OnSizeChanged()
    {
      base.OnSizeChanged();
      if (Core != null)
      {
        comboBoxRectangle = new Rectangle(Bounds.X + Bounds.Width - 18, Bounds.Y, 17, Bounds.Height);
        if (Property.IsReadOnly || !Property.HasSet || Property.ObjectCount > 1)
        {
          comboBoxState = ComboBoxState.Disabled;
        }
      }
    }
  }
}
