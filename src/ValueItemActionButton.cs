/*
 * Cell drawn as a push button whose label comes from the property's ActionButtonAttribute. When
 * the value is a bool, a click or a release of Space or Enter flips it. ButtonState records the
 * pointer state, and Draw combines it with the value and with the attribute's Switch or Trigger
 * type to pick the button face. The face is disabled when the property is read-only or has no
 * setter, and the cell never asks for an edit control.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace torneTec.Visualization.PropertyGrid
{
	internal class ValueItemActionButton : ValueItem
	{
		private PushButtonState m_ButtonState = PushButtonState.Normal;
		private ActionButtonAttribute m_ActionButtonAttribte;

		//////////////////////////////////////////////////////////////////////////
		public PushButtonState ButtonState
		{
			get
			{
				return(m_ButtonState);
			}
			set
			{
				m_ButtonState = value;
			}
		}

		//////////////////////////////////////////////////////////////////////////
		public ActionButtonAttribute ActionButton
		{
			get
			{
				return(m_ActionButtonAttribte);
			}
			set
			{
				m_ActionButtonAttribte = value;
			}

		}

		//////////////////////////////////////////////////////////////////////////
		public override void Draw(PaintEventArgs e)
		{
			// A value that is null or not a bool counts as true, so a switch with such a value is
			// drawn pressed.
			bool value = true;
			PushButtonState buttonState = ButtonState;

			if (Property.Value != null && Property.Value is bool)
			{
				value = (bool)Property.Value;
			}
			
			if (Property.IsReadOnly || !Property.HasSet)
			{
				buttonState = PushButtonState.Disabled;
			}
			else
			{
				// A switch shows pressed while its value is true or while the pointer holds it
				// down; a trigger shows pressed only while held. Every other state, Hot included,
				// is drawn as Normal. For example, a false switch under a hovering pointer draws
				// as Normal.
				switch (ActionButton.Type)
				{
					case ActionButtonType.Switch:
					{
						if (value)
						{
							if (buttonState == PushButtonState.Pressed)
							{
								buttonState = PushButtonState.Pressed;
							}
							else
							{
								buttonState = PushButtonState.Pressed;
							}
						}
						else
						{
							if (buttonState == PushButtonState.Pressed)
							{
								buttonState = PushButtonState.Pressed;
							}
							else
							{
								buttonState = PushButtonState.Normal;
							}
						}
						break;
					}
					case ActionButtonType.Trigger:
					{
						if (buttonState == PushButtonState.Pressed)
						{
							buttonState = PushButtonState.Pressed;
						}
						else
						{
							buttonState = PushButtonState.Normal;
						}
						break;
					}
				}
			}
			string displayString = ActionButton.Description;
			ButtonRenderer.DrawButton(e.Graphics, this.Bounds, buttonState);
			// The label colour follows only IsReadOnlyByDependencies, separately from the disabled
			// face chosen above.
			if (Property.IsReadOnlyByDependencies) 
			{
				TextRenderer.DrawText(e.Graphics, displayString, Core.Font, this.Bounds, SystemColors.GrayText);
			}
			else
			{
				TextRenderer.DrawText(e.Graphics, displayString, Core.Font, this.Bounds, SystemColors.ControlText);
			}
		}

		//////////////////////////////////////////////////////////////////////////
		public override bool NeedEditControl
		{
			get
			{
				// Returning false keeps ValueItem.OnKeyDown from asking Core for an editor on Ctrl
				// shortcuts.
				return(false);
			}
		}

		//////////////////////////////////////////////////////////////////////////
		public override void OnMouseUp(MouseEventArgs e)
		{
			// only when bool.
			if (Property.Value is bool &&  !Property.IsReadOnly)
			{
				// Each mouse-up toggles the value, even for a trigger. A read-only or non-settable
				// value, drawn as a disabled button, stays unchanged.
				Property.Value = !(bool)Property.Value;
			}
			// After the toggle, a trigger springs back to Normal, while a switch stays Pressed
			// exactly when the new value is true.
			if (ActionButton.Type == ActionButtonType.Trigger)
			{
				ButtonState = PushButtonState.Normal;
			}
			else
			{
				// A value that is not a bool, or null, leaves the switch released.
				if (Property.Value is bool && (bool)Property.Value)
				{
					ButtonState = PushButtonState.Pressed;
				}
				else
				{
					ButtonState = PushButtonState.Normal;
				}
			}
		}
		//////////////////////////////////////////////////////////////////////////
		public override void OnMouseDown(MouseEventArgs e)
		{
			// The pressed look appears at once; the value changes only on mouse-up.
			ButtonState = PushButtonState.Pressed;
			Core.Invalidate(Bounds);
		}
		//////////////////////////////////////////////////////////////////////////
		public override void OnMouseEnter(EventArgs e)
		{
			// The hover state is set and repainted before the base shows the description tooltip.
			ButtonState = PushButtonState.Hot;
			Core.Invalidate(Bounds);
			base.OnMouseEnter (e);
		}

		//////////////////////////////////////////////////////////////////////////
		public override void OnMouseLeave(EventArgs e)
		{
			// Leaving always releases the button, even one still held down, and the base clears
			// the tooltip.
			ButtonState = PushButtonState.Normal;
			Core.Invalidate(Bounds);
			base.OnMouseLeave (e);
		}

		//////////////////////////////////////////////////////////////////////////
		public override void OnKeyUp(KeyEventArgs e)
		{
			base.OnKeyUp (e);
			
			// only when bool.
			if ((e.KeyCode == Keys.Space || e.KeyCode == Keys.Return) && Property.Value is bool &&  !Property.IsReadOnly)
			{
				// Releasing Space or Enter toggles the value, as the check box does on these keys.
				Property.Value = !(bool)Property.Value;
				Core.Invalidate(Bounds);
			}
		}

		//////////////////////////////////////////////////////////////////////////
		public override BasePropertyHolder Property 
		{
			get 
			{
				return base.Property; 
			}
			set 
			{
				// The base setter subscribes to the holder first, and then the attributes are
				// scanned for the first ActionButtonAttribute. If none is found, the field ends up
				// null. Assigning a null holder keeps the previous attribute. Draw and OnMouseUp
				// read ActionButton.Type, so the holder must carry this attribute.
				base.Property = value;

				if (Property != null) 
				{
					foreach (Attribute attribute in value.Attributes) 
					{
						m_ActionButtonAttribte = attribute as ActionButtonAttribute;

						if (m_ActionButtonAttribte != null) 
						{
							break;
						}
					}
				}
			}
		}
	}
}
