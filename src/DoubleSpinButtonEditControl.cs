using System;
using System.Windows.Forms;
using System.Drawing;
using torneTec.Visualization.Common;
using torneTec.Common.Utilities;

namespace torneTec.Visualization.PropertyGrid
{
	/// <summary>
	/// Edit control for double values with a spin button.
	/// </summary>
	internal class DoubleSpinButtonEditControl : BaseEditControl, IParentWindow
	{
		//Sub Controls
		private torneTec.Visualization.SpinButton.DoubleSpinButton m_NumericUpDown;
		private TextBox m_ValueBox;
		private bool m_ValueChanged;
		private BasePropertyHolder m_Holder;
		private bool m_Escaped;
		private object m_LastConvertedValue = 0;
		private bool changing;

		/// <summary>
		/// Constructor
		/// </summary>
		public DoubleSpinButtonEditControl(Core core, BasePropertyHolder holder) : base( core, holder )
		{
			m_Holder = holder;
			SetStyle(ControlStyles.Selectable, false);
			if(holder.IncrementInfo != null)
			{
				holder.IncrementInfo.IncrementInfoChanged += new IncrementInfoEventHandler(IncrementInfo_IncrementInfoChanged);
				holder.IncrementInfo.DirtyStateChange += new DirtyStateEventHandler(IncrementInfo_DirtyStateChange);
			}

			//Create a static textbox
			m_ValueBox = new TextBoxEditControlCell();
			m_ValueBox.BorderStyle = BorderStyle.None;
			// The width of 20 leaves room for the spin button, which is 17 wide and placed 18 from
			// the right edge.
			m_ValueBox.Bounds      = new System.Drawing.Rectangle(this.Core.LeftCellMargin, 2, Bounds.Width - 20, 16);				
			
			//When you create a new field, it should be initialized with the current value.  Otherwise it will the reset to its default value.
			if(holder.Value != null)
				m_ValueBox.Text = holder.Value.ToString();
			m_ValueBox.KeyDown            += new System.Windows.Forms.KeyEventHandler(this.m_ValueBox_KeyDown);
			m_ValueBox.KeyPress           += new KeyPressEventHandler(this.m_ValueBox_KeyPress);
			m_ValueBox.LostFocus          += new System.EventHandler(this.m_ValueBox_LostFocus);
			Controls.Add(m_ValueBox);
			
			//Create the Double spinButton
			m_NumericUpDown = new Visualization.SpinButton.DoubleSpinButton(new System.Drawing.Rectangle(Bounds.Width - 18, 0, 17, 16), this);
			
			//If this is read only, disable the numericUpDown and textbox.
			if(!holder.IsReadOnly)
			{
				//Check to see if we should show the numericUpDown control (check to make sure the property has good info for the control like upper/lower Bounds
				//and increment steps.
				if(holder.IncrementInfo != null)
				{
					//We have to load up the data here, since the info is not set when the EditControl object gets created.
					m_NumericUpDown.SetDisabled(false);
					m_NumericUpDown.IsInvisible  = false;
					m_ValueBox.Width = Bounds.Width - m_NumericUpDown.Rect.Width;
					// A dirty increment info leaves the range and step fields unset and shows the
					// spinner disabled until DirtyStateChange clears it.
					if(!holder.IncrementInfo.IsDirty)
					{
						//Set the parameters for the numericUpDown base upon the Property's Propreties
						if(holder.IncrementInfo.Max != null)
						m_NumericUpDown.RangeMax   = (double) holder.IncrementInfo.Max;
					if(holder.IncrementInfo.Min != null)
						m_NumericUpDown.RangeMin   = (double) holder.IncrementInfo.Min;
					if(holder.IncrementInfo.UpperBounds != null)
						m_NumericUpDown.UpperBound = (double) holder.IncrementInfo.UpperBounds;
					if(holder.IncrementInfo.LowerBounds != null)
						m_NumericUpDown.LowerBound = (double) holder.IncrementInfo.LowerBounds;
						
						//Print the Value to the page.
						if(holder.Value != null)
							m_NumericUpDown.Value = double.Parse(holder.Value.ToString());
					}
					else
					{
						//Show a dirty control
						m_NumericUpDown.SetDisabled(true);
					}
				}
				else
				{
					//bThis instance has no information, so disable both the spinbutton and the numeric up and down
					m_NumericUpDown.SetDisabled(true);
					m_NumericUpDown.IsInvisible = true;
					m_ValueBox.Width = Bounds.Width;
				}
			}

			//Create Events
			m_NumericUpDown.ValueChanged += new SpinButton.DoubleSpinButton.SpinButtonValueChangedEventHandler(m_NumericUpDown_ValueChanged);
			m_NumericUpDown.ProcessingIncrementDecrement += new SpinButton.DoubleSpinButton.SpinButtonProcessIncrementDecrementEventHandler(m_NumericUpDown_ProcessingIncrementDecrement);
		}

		/// <summary>
		/// Called when a ValueChanged event occures on the NumericUpDown Control.  Causes the Value in the textBox to reflect the new data from the spinner.
		/// </summary>
		private void m_NumericUpDown_ValueChanged(SpinButton.DoubleSpinButton sender, double newValue)
		{
			//Updated the static ValueBox and update the PropertyGridProperties, and then set it back to false.
			if(newValue.ToString() != m_ValueBox.Text)
			{
				//Value Changed
				m_ValueBox.Text = newValue.ToString();
				// WriteValue only writes while ValueChanged is true, so it is raised just for this
				// write and lowered again after it.
				ValueChanged = true;
				WriteValue();
				ValueChanged = false;
			}
		}

		/// <summary>
		/// Called to get a new increment or decrement value.  The problem is that we need to take the current value in the text box, and use that as the increment
		/// or decrement value.
		/// </summary>
		private double m_NumericUpDown_ProcessingIncrementDecrement(SpinButtonItem sender)
		{
			// Falls back to the spinner's own value when the text box text cannot be converted, so
			// a step always has a base value.
			double returnValue = m_NumericUpDown.Value;
			try
			{
				//get the current value in the textbox
				returnValue = Convert.ToDouble(m_ValueBox.Text);
			}
			catch
			{
				//Parsing error using the current value in the text box.  Just return the current value over the control.
			}
			return returnValue;
		}

		/// <summary>
		/// Called On a Key press on the ValueEdit box.
		/// </summary>
		private void m_ValueBox_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Marking Enter and Escape handled stops the text box from beeping; KeyDown does the
			// commit or cancel.
			if(e.KeyChar == (char)Keys.Return || e.KeyChar == (char)Keys.Escape)
				e.Handled = true;

			//Peform a check to see if we can enter this character.
			if(!char.IsNumber(e.KeyChar) && !char.IsPunctuation(e.KeyChar) && !char.IsControl(e.KeyChar) && e.KeyChar != 'e' && e.KeyChar != 'E')
			{
				//Something else is entered, we don't want it.
				e.Handled = true;
			return;
			}
			
			//its a good value
			ValueChanged = true;	
		}

		private void m_ValueBox_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
            switch (e.KeyCode)
            {
                case Keys.Escape:
                    {
                        //The escape key was pressed.  Lets cancel the edit
                        m_Escaped = true;

                        //Notify that Editing is done, and put the control back
                        Core.RemoveControl(false);                        
                    }
                    break;

                case Keys.A:
                    {
                        if (e.Control)
                        {
                            // Select all text.
                            m_ValueBox.SelectAll();
                        }
                    }
                    break;

                case Keys.PageUp:
                    // Increment
                    m_NumericUpDown.PerformIncrementSmall();
                    break;

                case Keys.PageDown:
                    // Decrement
                    m_NumericUpDown.PerformDecrementSmall();
                    break;

                case Keys.Return:
                    {
                        // Kept so the spinner can be put back if setting the converted value
                        // throws.
                        double oldValue = m_NumericUpDown.Value;
                        m_Escaped = false;

                        try
                        {
                            ValueChanged = true;

                            //Ensure only a correct string goes to the propertyGridProperty
                            if (m_ValueBox != null && !String.IsNullOrEmpty(m_ValueBox.Text))
                            {
                                try
                                {
                                    // Using a converter which allows other numbers than decimal for input (e.g. 0x0A, OxA for hexadecimal)
                                    object value = StringToNumberConverter.Convert(m_ValueBox.Text);

                                    if (value != null)
                                    {
                                        // The converter may return a number for hex text; the cast
                                        // expects a double, and any failure is swallowed by the
                                        // inner catch.
                                        m_NumericUpDown.Value = (double)value;
                                    }
                                }
                                catch (System.Exception)
                                {
                                    // In case of catched exception here do nothing and just use the original m_ValueBox text.
                                }
                            }
                        }
                        catch
                        {
                            m_NumericUpDown.Value = oldValue;
                        }

                        //Notify that Editing is done, and put the control back
                        Core.RemoveControl(true);
                    }
                    break;
            }
		}

		/// <summary>
		/// Called when the control loses focus.
		/// </summary>
		private void m_ValueBox_LostFocus(object sender, System.EventArgs e)
		{
			double oldValue = m_NumericUpDown.Value;

			try
			{
				// Empty text is left alone and the stored value is not cleared.
				if (m_ValueBox.Text != "")
				{
					try
					{
						// Using a converter which allows other numbers than decimal for input (e.g. 0x0A, OxA for hexadecimal) 
						object value = StringToNumberConverter.Convert(m_ValueBox.Text);

						//Only send the new value to the PropertyGridProperty if the string is parsed correctly.
						if (value != null)
						{
							m_NumericUpDown.Value = (double) value;
						}
						// After Escape, or once the control is detached from its parent, the
						// spinner may move but nothing is written to the holder.
						if (!m_Escaped && Parent != null)
						{
							WriteValue();
						}
					}
					catch (System.Exception)
					{
						// In case of catched exception here do nothing and just use the original m_ValueBox text.
					}
				}
			}
			catch
			{
				m_NumericUpDown.Value = oldValue;
			}

			//Notify that Editing is done, and put the control back
			Core.RemoveControl(true);
		}

		/// <summary>
		/// Notification that the IncrementInfo has changed the DirtyState.
		/// </summary>
		private void IncrementInfo_DirtyStateChange(object sender, DirtyStateEventArgs eventArgs)
		{
			if(m_NumericUpDown != null)
			{
				if(eventArgs.IsDirty)
					m_NumericUpDown.SetDisabled(true);
				else
					m_NumericUpDown.SetDisabled(false);
			}
		}

		/// <summary>
		/// Notification that the IncrementInfo has changed the availability of the IncrementInfo.
		/// </summary>
		private void IncrementInfo_IncrementInfoChanged(object sender, IncrementInfoEventArgs eventArgs)
		{
			if(m_NumericUpDown != null)
			{
				if(m_Holder.IncrementInfo != null)
					m_NumericUpDown.SetDisabled(false);
				else
					m_NumericUpDown.SetDisabled(true);
			}
		}

		/// <summary>
		/// Handle Spin Button Mouse messages.
		/// </summary>
		public void MouseIsDown(MouseEventArgs e)
		{
			// Mouse capture keeps spin button messages coming while the button is held outside the
			// control; OnMouseUp releases it.
			this.Capture = true;         
			if(m_NumericUpDown.Rect.Contains(e.Location))
			{
				if(e.Button == MouseButtons.Left)
					m_NumericUpDown.OnLButtonDown(e);
				else if(e.Button == MouseButtons.Right)
					m_NumericUpDown.OnRButtonDown(e);

				// With spin buttons shown, focus stays put, since moving it to the text box would
				// raise LostFocus and end the edit.
				if (m_NumericUpDown.IsInvisible)
					// Without Spin Buttons, setting focus back to m_ValueBox (for input) is allowed here
					m_ValueBox.Focus();

				this.Invalidate(m_NumericUpDown.Rect);
			}
			else
			{
				//Focus the edit for data input
				m_ValueBox.Focus();
				m_ValueBox.SelectionStart = m_ValueBox.Text.Length;
			}
		}

		protected override void OnResize(System.EventArgs e)
		{
			base.OnResize(e);
			if(m_NumericUpDown.IsInvisible == false)
				m_ValueBox.Bounds      = new System.Drawing.Rectangle(this.Core.LeftCellMargin, 2, Bounds.Width - 20, 16);
			else 
				m_ValueBox.Bounds      = new System.Drawing.Rectangle(this.Core.LeftCellMargin, 2, Bounds.Width, 16);
			
			m_NumericUpDown.Rect = new System.Drawing.Rectangle(Bounds.Width - 18, 0, 17, 16);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			// Call the base drawing function.
			base.OnPaint (e);

			//If the PropertyGridProperty has Specific Increment Info, then show the NumericUpDown control.
			m_NumericUpDown.Draw(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove (e);
			//Move the Mouse
			m_NumericUpDown.OnMouseMove(e);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown (e);

			//Update the spinner if the text does not match its value
			if(m_NumericUpDown.Rect.Contains(e.Location))
			{				
				if(m_ValueBox.Text != string.Empty)
				{
					double tempVal;
					// Push typed text into the spinner before it steps, so a step starts from what
					// the user sees.
					if(Double.TryParse(m_ValueBox.Text, out tempVal) && m_NumericUpDown.Value != tempVal)
					{	
						m_NumericUpDown.Value = tempVal;
						ValueChanged = true;
						WriteValue();				
					}
				}
				MouseIsDown(e);
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp (e);
			m_NumericUpDown.OnMouseUp(e);
			this.Invalidate(m_NumericUpDown.Rect);
			this.Capture = false;
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			base.OnMouseEnter (e);
			m_NumericUpDown.OnMouseEnter(e);				
			this.Invalidate(m_NumericUpDown.Rect);
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave (e);
			m_NumericUpDown.OnMouseLeave(e);
			this.Invalidate(m_NumericUpDown.Rect);
		}

		protected override void OnMouseDoubleClick(MouseEventArgs e)
		{
			base.OnMouseDoubleClick (e);

			if(m_NumericUpDown.Rect.Contains(e.Location))
			{
				m_NumericUpDown.OnMouseDoubleClick(e);
				this.Invalidate(m_NumericUpDown.Rect);
			}
		}

		/// <summary>
		/// Clear the textVluae..
		/// </summary>
		public override void ClearValue()
		{
			m_ValueBox.Text = string.Empty;
		}

		/// <summary>
		/// Writes the value of the edited control into the property holder.
		/// </summary>
		public override void WriteValue()
		{
			// WriteValue sets the spinner value, which can raise ValueChanged and call back into
			// WriteValue; the changing flag stops that re-entry.
			if(!changing)
			{
				if(ValueChanged)
				{
					try
					{
						changing = true;
						// Only text that the converter below reads is written: decimal, or hex
						// forms such as 0x0A.
						if (m_ValueBox.Text != null && StringToNumberConverter.Convert(m_ValueBox.Text) != null)
						{
							// Using a converter which allows other numbers than decimal for input (e.g. 0x0A, OxA for hexadecimal)
							string  sText = StringToNumberConverter.Convert(m_ValueBox.Text).ToString();
							object  newValue = PropertyHolder.Converter.ConvertFrom(sText);
							// IncrementSpecificChange is true only around the assignment to
							// PropertyHolder.Value and reset straight after it.
							PropertyHolder.IncrementSpecificChange = true;
							if(PropertyHolder.RangeCheck != null)
							{
								// CheckRange may clamp the value, so the spinner is later
								// refreshed from PropertyHolder.Value rather than from newValue.
								PropertyHolder.Value = (PropertyHolder.CheckRange(newValue));
							}
							else
								PropertyHolder.Value = newValue;

							PropertyHolder.IncrementSpecificChange = false;
							// Refresh the spinner only when the converted value differs from the
							// last one written, so repeated commits of the same value do nothing
							// more.
							if(double.Parse(newValue.ToString()) != double.Parse(m_LastConvertedValue.ToString()))
							{
								//Print the Value to the page
								m_LastConvertedValue = newValue;
								if(PropertyHolder.Value != null)
								{
									//Check to see if we have to fiddle with the spinner.
									double tempVal = double.Parse(PropertyHolder.Value.ToString());
									if(m_NumericUpDown.Value != tempVal)
									{
										m_NumericUpDown.Value  = tempVal;									
									}
								}
							}
						}
					}
					finally
					{
						changing = false;
					}
				}
			}
		}

		/// <summary>
		/// Has the edit control have focus??
		/// </summary>
		public override bool EditControlHasFocus
		{
			// Always false, so the grid never treats the text box as the focused edit control.
			get{ return false;}
		}

		/// <summary>
		/// Focuses the edit
		/// </summary>
		public override void FocusedEditControl()
		{
			m_ValueBox.Focus();
			m_ValueBox.SelectionStart = m_ValueBox.Text.Length;
			m_ValueBox.DeselectAll();
		}

		/// <summary>
		/// Resets the Value to the Server Value.
		/// </summary>
		public override void ResetValue()
		{
			//Do nothing here
		}

		/// <summary>
		/// Select all the Text in the editbox.
		/// </summary>
		public override void SelectAll()
		{
			if(m_ValueBox != null)
				m_ValueBox.SelectAll();
		}

		/// <summary>
		/// Cut the text.
		/// </summary>
		public override void CutAll()
		{
			if(m_ValueBox != null)
			{
				m_ValueBox.SelectAll();
				m_ValueBox.Cut();
			}
		}

		/// <summary>
		/// Copy the text.
		/// </summary>
		public override void CopyAll()
		{
			if(m_ValueBox != null)
			{
				m_ValueBox.SelectAll();
				m_ValueBox.Copy();
			}
		}

		/// <summary>
		/// paste the text.
		/// </summary>
		public override void PasteAll()
		{
			if(m_ValueBox != null)
			{
				// Select all first so the pasted text replaces the whole value instead of being
				// inserted.
				m_ValueBox.SelectAll();
				m_ValueBox.Paste();
			}
		}

		/// <summary>
		/// The Data Changed Flag
		/// </summary>
		public bool ValueChanged
		{
			get{return m_ValueChanged;}
			set{m_ValueChanged = value;}
		}

		//Interface Implementation

		/// <summary>
		/// Capture
		/// </summary>
		bool IParentWindow.Capture
		{
			get{return base.Capture;}
			set{base.Capture = value;}
		}

		/// <summary>
		/// Cursor
		/// </summary>
		Cursor IParentWindow.Cursor
		{
			get{return base.Cursor;}
			set{base.Cursor = value;}
		}

		/// <summary>
		/// Invalidate
		/// </summary>
		void IParentWindow.Invalidate(Rectangle rect)
		{base.Invalidate(rect);}

		/// <summary>
		/// ParentWindow
		/// </summary>
		Control IParentWindow.Parent
		{
			get{return this.Core;}
		}


	}

}
