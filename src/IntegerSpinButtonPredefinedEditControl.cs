/*
 * Hosts an integer spin-button editor in the property grid and adds a drop-down button at its
 * right edge that opens a list of predefined values. The values come from the property's
 * PredefinedValuesAttribute. The list opens on activation, on Alt+Down or Alt+Return in the value
 * box, or on a click on the button. The mouse handlers keep the button's visual state and repaint.
 * A mouse-up over the button only sets Core.CallPopUpContainer, and the next capture change opens
 * the list and clears that flag. CallUITypeEditor fills a PredefinedValuesUITypeEditor, shows it
 * through Core only when no popup container is open, writes the chosen value back and refreshes
 * the text.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Design;
using System;

namespace torneTec.Visualization.PropertyGrid
{
	/// <summary>
	/// Summary description for IntegerSpinButtonPredefinedEditControl.
	/// </summary>
	internal class IntegerSpinButtonPredefinedEditControl : IntegerSpinButtonBaseEditControl
	{
		#region constructor
		public IntegerSpinButtonPredefinedEditControl(Core core, BasePropertyHolder holder):
			base(core, holder)
		{
			// For read-only properties m_PredefinedValues stays null, so CallUITypeEditor then
			// shows an editor with no entries.
			if (!Property.IsReadOnly)			
				m_PredefinedValues = Property.Attributes[typeof(PredefinedValuesAttribute )] as PredefinedValuesAttribute;

			// Routes keystrokes from the inherited value box to Base_ValueBoxFiredEvent, so the
			// Alt shortcuts can open the list while the text box has focus.
			ValueBoxFiredEvent += new OnValueBoxEvent(Base_ValueBoxFiredEvent);
		}
		#endregion //constructor

		#region Public Member Function

        #region ActivateEditControl
        public override void ActivateEditControl()
        {
            base.ActivateEditControl();

            CallUITypeEditor();
        }
        #endregion // ActivateEditControl

		#region Methods
		/// <summary>
		/// Lets a caller pass a mouse-up into the control, so a release over the button still marks
		/// the list as pending.
		/// </summary>
		public void MouseIsUp(MouseEventArgs e)
		{
			OnMouseUp(e);
		}

		#endregion

		#endregion // Public Member Function

		#region Eventhandler
		
		#region protected Member Function
		#region OnMouseDown
		protected override void OnMouseDown(MouseEventArgs e)
		{
			// Only a press inside the button rectangle changes the state, and the repaint is
			// skipped when the button is already Pressed.
			if (m_ComboBoxRectangle.Contains(e.X, e.Y))
			{
				if (m_ComboBoxState != System.Windows.Forms.VisualStyles.ComboBoxState.Pressed)
				{			
					m_ComboBoxState = System.Windows.Forms.VisualStyles.ComboBoxState.Pressed;
					Invalidate();			
				}
			
			}
		}
		#endregion
		#region OnMouseEnter
		protected override void OnMouseEnter(EventArgs e)
		{
			m_ComboBoxState = System.Windows.Forms.VisualStyles.ComboBoxState.Normal;
			Invalidate();
		}
		#endregion
		#region OnMouseLeave
		protected override void OnMouseLeave(EventArgs e)
		{
			m_ComboBoxState = System.Windows.Forms.VisualStyles.ComboBoxState.Normal;
			Invalidate();

		}
		#endregion
		#region OnMouseMove
		/// <summary>
		/// Inside the button with the left button held gives Pressed, inside with no button gives
		/// Hot, and outside gives Normal; each branch repaints only when the state actually
		/// changes.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (m_ComboBoxRectangle.Contains(e.X, e.Y))
			{
				if (e.Button == MouseButtons.Left)
				{
					if (m_ComboBoxState != System.Windows.Forms.VisualStyles.ComboBoxState.Pressed)
					{			
						m_ComboBoxState = System.Windows.Forms.VisualStyles.ComboBoxState.Pressed;
						Invalidate();			
					}
				}
				else
				{
					if (m_ComboBoxState != System.Windows.Forms.VisualStyles.ComboBoxState.Hot)
					{
						m_ComboBoxState = System.Windows.Forms.VisualStyles.ComboBoxState.Hot;
						Invalidate();
					}
				}
			}
			else
			{ 
				if (m_ComboBoxState != System.Windows.Forms.VisualStyles.ComboBoxState.Normal)
				{		
					m_ComboBoxState = System.Windows.Forms.VisualStyles.ComboBoxState.Normal;
					Invalidate();			
				}
			}
		}
		#endregion		
		#region OnMouseUp
		/// <summary>
		/// The list is not opened here; the flag is picked up by OnMouseCaptureChanged once the
		/// mouse capture is released.
		/// </summary>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (m_ComboBoxRectangle.Contains(e.X, e.Y))
				Core.CallPopUpContainer = true;
		}
		#endregion
		#endregion //protected Member Function
		#region OnMouseCaptureChanged
		protected override void OnMouseCaptureChanged(EventArgs e)
		{
			// The flag is cleared after the editor returns, so a later capture change does not
			// reopen the list.
			if (Core.CallPopUpContainer)
			{
				CallUITypeEditor();
				Core.CallPopUpContainer = false;
			}

			base.OnMouseCaptureChanged (e);
		}
		#endregion // OnMouseCaptureChanged
		#region OnPaint

		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
			base.OnPaint (e);
			// The classic fallback knows only Disabled (drawn Inactive) and everything else (drawn
			// Normal); hot and pressed looks need visual styles.
			if (ComboBoxRenderer.IsSupported)
				ComboBoxRenderer.DrawDropDownButton(e.Graphics, m_ComboBoxRectangle,m_ComboBoxState);
			else
				ControlPaint.DrawComboButton(e.Graphics, m_ComboBoxRectangle, m_ComboBoxState == System.Windows.Forms.VisualStyles.ComboBoxState.Disabled ? ButtonState.Inactive : ButtonState.Normal);
			Rectangle rec = new Rectangle(0, 0, this.ClientRectangle.Width, this.ClientRectangle.Height);
			ControlPaint.DrawBorder(e.Graphics, rec, SystemColors.ControlText, ButtonBorderStyle.Dashed);
		}
		#endregion // OnPaint
		#region OnResize
		protected override void OnResize(EventArgs e)
		{
			base.OnResize (e);
			// The button is 17 px wide and ends one pixel before the right edge; for a width of
			// 100 it spans X 82 to 98. Until the first resize the rectangle is empty and no hit
			// test succeeds.
			m_ComboBoxRectangle = new Rectangle(this.Bounds.Width - 18, 0, 17, this.Bounds.Height);
		}

		#endregion // OnResize
		#endregion // EventHandler
        #region Private Member Function

        #region Base_ValueBoxFiredEvent
		private void Base_ValueBoxFiredEvent(TextBoxEvent sender, EventArgs e)
		{
            //Bug # 507
			if  ( sender == TextBoxEvent.KeyDown)
			{
				// Modifiers must equal Alt exactly, so Shift+Alt+Down does not open the list.
				KeyEventArgs k = e as KeyEventArgs;
				if (
					((k.KeyCode == Keys.Down) && (k.Modifiers == Keys.Alt )) ||
					((k.KeyCode == Keys.Return) && (k.Modifiers == Keys.Alt))
					)
				{
					CallUITypeEditor();
					// Clears any pending flag so a capture change right after the keyboard-opened
					// list does not open it a second time.
					Core.CallPopUpContainer = false;
				}
			}

		}
        #endregion // Base_ValueBoxFiredEvent

        #region CallUITypeEditor
		private void CallUITypeEditor()
		{
			// The editor is rebuilt on every call, so entries that depend on the parent's current
			// value are read fresh.
			PredefinedValuesUITypeEditor predefinedValuesEditor = new PredefinedValuesUITypeEditor();
			if (m_PredefinedValues != null)
			{
				for (int i = 0; i < m_PredefinedValues.Count; i++)
				{
					// Top-level properties pass a null context to the attribute.
					object context = null;
					if (Property.Parent!=null)
						context = Property.Parent.Value;
					// The type test compares exact runtime types, so a value of a derived or
					// merely convertible type is skipped.
					object value = m_PredefinedValues.Value(context, i);
					// Only values with the right value type are taken.
					if (Property.PropertyDescriptor.PropertyType == value.GetType())
					{
						predefinedValuesEditor.Add(new WrappedPredefinedValue(value, m_PredefinedValues.DisplayString(context, i)));				
					}
				}
			}

			// Re-entry guard: while a popup container is set, nothing is shown; it is reset to
			// null only at the end of this method.
			if (Core.PopUpContainer == null) 
			{
				Core.ActiveUITypeEditor = predefinedValuesEditor;
				Core.PopUpContainer = new PopUpContainer(this);
				if (Core.ActiveUITypeEditor != null)
				{
					object result = null;
					if (ServiceProvider is ExtendetServiceProvider)
					{
						// IsDialogShownUp is true only for the duration of EditValue.
						Core.IsDialogShownUp = true;
						result = predefinedValuesEditor.EditValue(ServiceProvider, PropertyHolder.Value);
						Core.IsDialogShownUp = false;
					}
					else
					{
						Core.IsDialogShownUp = true;
						result = predefinedValuesEditor.EditValue(ServiceProvider, PropertyHolder.Value);
						Core.IsDialogShownUp = false;
					}

					// A null result writes nothing back, but UpdateValue still refreshes the text
					// below.
					if (result != null)
					{
						if (PropertyHolder.Converter.CanConvertTo(typeof(string)))				
						{
							if (Text != null)
							{					
								Text = PropertyHolder.Converter.ConvertTo(result, typeof(string)) as string;
							}				
						}

                        try
                        {
                            // Bug ID 557
                            if (result is WrappedPredefinedValue)
                            {
                                // A wrapped entry is unwrapped before assignment, and unchanged
                                // values are not written; exceptions from the assignment are
                                // discarded, and UpdateValue then shows the holder's actual value.
                                if (!result.Equals(PropertyHolder.Value))
                                    PropertyHolder.Value = (result as WrappedPredefinedValue).Value;
                            }
                            else
                            {
                                if (!result.Equals(PropertyHolder.Value))
                                    PropertyHolder.Value = result;
                            }
                        }
                        catch
                        {
                        }
					}
					UpdateValue();
					Core.ActiveUITypeEditor = null;
					Core.ActiveUITypeEditorCell = null;
				}
				Core.PopUpContainer = null;
			}

		}
        #endregion // CallUITypeEditor

        #region UpdateValue

        #region UpdateValue()
		/// <summary>
		/// Reformats Text from Property.Value through the converter, then repaints this control and
		/// the whole grid.
		/// </summary>
		private void UpdateValue()		
		{
			if (PropertyHolder.Converter.CanConvertTo(typeof(string)))				
			{
				if (Text != null)
				{
					Text = PropertyHolder.Converter.ConvertTo(Property.Value, typeof(string)) as string;										
				}				
			}
			Invalidate();
			Core.Invalidate();
		}
		#endregion //UpdateValue
        #endregion // UpdateValue

        #region ServiceProvider
		/// <summary>
		/// For the standard grid the service provider is Core itself; for the extended grid a
		/// single ExtendetPopUpContainer is created lazily on Core and wrapped in a new
		/// ExtendetServiceProvider on each read.
		/// </summary>
		private IServiceProvider ServiceProvider
		{
			get
			{
				if (!PropertyHolder.UseExtendedPropertyGrid)
				{
					return Core;
				}
				else
				{
					if (Core.ExtendetPopUpContainer == null)
					{
						Core.ExtendetPopUpContainer = new PopUpContainer(this);
					}
					return new ExtendetServiceProvider(Core.ExtendetPopUpContainer, this);
				}
			}
		}
	#endregion // ServiceProvider
		#region Private Data
		/// <summary>
		/// Null when the property is read-only or carries no PredefinedValuesAttribute.
		/// </summary>
		private PredefinedValuesAttribute m_PredefinedValues;
		private Rectangle m_ComboBoxRectangle;
		private System.Windows.Forms.VisualStyles.ComboBoxState m_ComboBoxState;

		#endregion

        #endregion // PrivateMember Function
    }
	

}
