//===================================== Using directives ==========================================
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System;


namespace torneTec.Visualization.PropertyGrid
{
	/// <summary>
	/// Control shown instead of <see cref="TextFieldEditControl"/> and 
	/// <see cref="SimpleEditControl"/> when a UITypeEditor is available
	/// </summary>
	internal class UITypeEditControl:BaseEditControl, ITypeDescriptorContext, IServiceProvider
	{
        // cached resource
        private static string noValueString = Properties.Resources.NoValueString;

		/// <summary>
		/// This structure describes the button states
		/// </summary>
        private UIButtonState m_ComboBoxState = UIButtonState.Normal;
		
        private EnumCollector m_EnumCollector;
		private TextBoxEditControlCell m_TextBox;
        private Rectangle m_ComboBoxRectangle;
        private bool m_TextBoxValueChange = false;

		/// <summary>
		/// Generic constructor for UITypeEditControl
		/// </summary>
		/// <param name="core">core instance</param>
		/// <param name="holder">PropertyHolder instance</param>
		public UITypeEditControl(Core core, BasePropertyHolder holder): base(core,holder)
		{
            // Runs before the textbox exists, so here it only invalidates; the textbox text is
            // filled further down from the holder's value.
            UpdateValue();
			//if this entry represents an enum, build the list of available enum values
			if (PropertyHolder.IsEnum)
			{
                // Must exist before any GetDisplayString call on a non-null enum value, because
                // that path reads the collector without a null check.
                m_EnumCollector = new EnumCollector(PropertyHolder);
			}
			//if the converter converts to and from string and the settable PropertyHolder is not an enum, an editable textbox is needed
			if (PropertyHolder.Converter.CanConvertTo(typeof(string)) && PropertyHolder.Converter.CanConvertFrom(typeof(string)) &&
                !PropertyHolder.IsEnum && PropertyHolder.HasSet)
			{
                // A textbox is created only when the converter round-trips through string, the
                // type is not an enum and the property has a setter; otherwise the cell is
                // draw-only and every m_TextBox use must stay null-guarded.
                m_TextBox = new TextBoxEditControlCell();
                m_TextBox.KeyPress += new KeyPressEventHandler(m_TextBox_KeyPress);
                m_TextBox.TextPasted += new EventHandler(m_TextBox_TextPasted);
                m_TextBox.LostFocus += new EventHandler(m_TextBox_LostFocus);
				m_TextBox.BorderStyle = BorderStyle.None;
                this.Controls.Add(m_TextBox);
				m_TextBox.BackColor = SystemColors.Window;
                m_TextBox.Select(0, 0);
				// Reading the value or formatting it can throw; on failure the box is left empty
				// and the cell stays usable.
				try
				{
                    object value = PropertyHolder.Value;
                    if (value == null)
                    {
                        m_TextBox.Text = GetDisplayString(value);
                    }
                    else
                    {
                        m_TextBox.Text = GetDisplayString(value);
                    }
				}
				catch
				{
					m_TextBox.Text = "";
				}
                // The outer condition already guarantees string conversion, no enum and a setter,
                // so in practice the box ends up editable here.
                m_TextBox.KeyDown += new KeyEventHandler(m_TextBox_KeyDown);
				if (PropertyHolder.Converter.CanConvertFrom(typeof(string)) && !PropertyHolder.IsEnum && PropertyHolder.HasSet)
				{
					m_TextBox.ReadOnly = false;
				}
				else
				{
					m_TextBox.ReadOnly = true;
				}
			}
            // While this cell is alive, the owning value item stops forwarding key presses;
            // OnParentChanged and Dispose turn forwarding back on.
            ValueItemUIType vi = OwningValueItem as ValueItemUIType;
            if (vi != null)
            {
                vi.ForwardKeyPress = false;
            }
            this.DoubleBuffered = true;
		}

        /// <summary>
        /// Textbox lost focus event handling
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">event arguments</param>
        private void m_TextBox_LostFocus(object sender, EventArgs e)
        {
            // A detached cell, or one told to skip writing, must not push the textbox text into
            // the holder when focus leaves.
            if (Parent != null && !IgnoreWriteValue)
            {
                WriteValue();
            }
        }

        /// <summary>
        /// Forward key input to editable textbox
        /// </summary>
        /// <param name="input">character input</param>
        internal void ForwardTextInput(char input)
        {
            // Typing on the grid row starts editing by replacing the whole text with the typed
            // character. Enter and Tab are left out so they never become text, and the caret goes
            // to the end.
            if (m_TextBox != null)
            {
                if (input != '\r' && input != '\t')
                {
                    m_TextBox.Text = input.ToString();
                    m_TextBox.Select(m_TextBox.Text.Length, 0);
                    // The typed character is a change, even if no other key follows.
                    m_TextBoxValueChange = true;
                }
            }
        }

        /// <summary>
        /// Text pasted event handling
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">event arguments</param>
        void m_TextBox_TextPasted(object sender, EventArgs e)
        {
            // A paste changes the text without a key event, so it has to mark the text as changed
            // itself; otherwise WriteValue would ignore it.
            m_TextBoxValueChange = true;
        }

        /// <summary>
        /// Key press event handling for textbox
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">event arguments</param>
        void m_TextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Enter and Escape are swallowed so the textbox does not beep or insert them; the grid
            // handles them through key down.
            if (e.KeyChar == '\r' || e.KeyChar == (char)Keys.Escape)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Key down event handling for textbox
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">event arguments</param>
        void m_TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // The grid sees every key first; after that, Alt+Down or Alt+Enter opens the type
            // editor.
            base.OnKeyDown(e);
            if ((e.KeyCode == Keys.Down && e.Modifiers == Keys.Alt) ||(e.KeyCode == Keys.Enter && e.Modifiers == Keys.Alt))
            {
                // Pending text is committed before the editor opens, so the editor starts from
                // what was typed.
                if (m_TextBoxValueChange)
                {
                    this.WriteValue();
                }
                CallUITypeEditor();
                // Clears the mouse-up request so OnMouseCaptureChanged does not open the editor a
                // second time.
                this.Core.CallPopUpContainer = false;
            }

            if (e.KeyCode == Keys.A && e.Control)
            {
                m_TextBox.SelectAll();
            }
            else if (!(e.KeyCode == Keys.Down && e.Modifiers == Keys.Alt) && !(e.KeyCode == Keys.Enter && e.Modifiers == Keys.Alt))
            {
                // Any other key except Ctrl+A, navigation keys included, marks the text as
                // changed.
                m_TextBoxValueChange = true;
            }
        }

		/// <summary>
		/// Activates the edit control and calls UITypeEditor window immediately
		/// </summary>
		public override void ActivateEditControl()
		{
            base.ActivateEditControl();
            // Activation opens the drop-down or dialog at once instead of waiting for the button.
            CallUITypeEditor();
		}

        /// <summary>
        /// Method for command propagation in main context menu
        /// </summary>
        public override void SelectAll()
        {
            if (m_TextBox != null)
            {
                m_TextBox.SelectAll();
            }
        }

        /// <summary>
        /// Method for command propagation in main context menu
        /// </summary>
        public override void CutAll()
        {
            if (m_TextBox != null)
            {
                m_TextBox.SelectAll();
                m_TextBox.Cut();
                // A cut from the menu has no key event, so the change is marked here.
                m_TextBoxValueChange = true;
            }
        }

        /// <summary>
        /// Method for command propagation in main context menu
        /// </summary>
        public override void CopyAll()
        {
            if (m_TextBox != null)
            {
                m_TextBox.SelectAll();
                m_TextBox.Copy();
            }
        }

        /// <summary>
        /// Method for command propagation in main context menu
        /// </summary>
        public override void PasteAll()
        {
            if (m_TextBox != null)
            {
                m_TextBox.SelectAll();
                m_TextBox.Paste();
            }
        }

		/// <summary>
		/// Provides the service provider to call the UITypeEditor with, encapsulated 
		/// in a ExtendetServiceProvider instance depending on the need of an extend popup
		/// </summary>
		public virtual IServiceProvider ServiceProvider
		{
			get
			{
				// The extended popup container is created lazily and shared through Core; later
				// cells reuse it even though it was built for the first cell.
				if (PropertyHolder.UseExtendedPropertyGrid)
				{
                    if (this.Core.ExtendetPopUpContainer == null)
                    {
                        this.Core.ExtendetPopUpContainer = new PopUpContainer(this);
                    }
					return new ExtendetServiceProvider(this.Core.ExtendetPopUpContainer,this);
				}
				else
				{
					// The non-extended path hands the editor the grid core itself as its service
					// provider.
					return this.Core;
				}
			}
		}

		/// <summary>
		/// Updates the value gathered from the underlying object
		/// </summary>
		public void UpdateValue()
		{
			// Text without a string converter is left as it is; only repaint is requested.
			if (PropertyHolder.Converter.CanConvertTo(typeof(string)) && m_TextBox != null)
			{
				m_TextBox.Text = GetDisplayString(PropertyHolder.Converter.ConvertToString(PropertyHolder.Value));
			}
			//finally invalidate
			this.Invalidate();
            this.Core.Invalidate();
		}

        /// <summary>
        /// Internal method to get some value information depending on its type and the
        /// underlying property holder
        /// </summary>
        /// <param name="value">OUT: object</param>
        /// <returns>OUT: displayable string depending on value</returns>
        public string GetDisplayString(object value)
        {
            // A null value shows the cached no-value resource text. A value that fails to format
            // shows empty, so painting never throws from here.
            string retVal = String.Empty;
            try
            {
                if (value != null)
                {
                    if (PropertyHolder.IsEnum)
                    {
                        retVal = m_EnumCollector.GetDisplayStringByValue(value);
                    }
                    else
                    {
                        retVal = value.ToString();
                    }
                }
                else
                {
                    retVal = noValueString;
                }
            }
            catch
            {
                retVal = String.Empty;
            }
            return retVal;
        }
		
		/// <summary>
		/// Invokes the UITypeEditor associated with the underlying object
		/// </summary>
		public void CallUITypeEditor()
		{
			//write the value first, if the textbox has been changed
            if (m_TextBoxValueChange)
			{
				WriteValue();
			}
            // Only one popup at a time: if Core already shows a popup container, the request is
            // ignored.
            if (Core.PopUpContainer == null && PropertyHolder.UITypeEditor != null)
			{
				//save the current UITypeEditor instance, the ExtendetPopupContainer accesses this
                Core.ActiveUITypeEditor = PropertyHolder.UITypeEditor;
                if (Core.ActiveUITypeEditor != null)
				{
                    // The active editor and cell are published on Core for the popup container and
                    // are cleared again after EditValue returns.
                    Core.ActiveUITypeEditorCell = this;
					object val = null;
					// Each read of ServiceProvider builds a new provider object, so this check and
					// the EditValue call below get separate instances.
					if (ServiceProvider as ExtendetServiceProvider != null)
					{
						//recursively popup the extended popup container that can also popup
						//nested UITypeEditor instances
                        Core.IsDialogShownUp = true;
                        // IsDialogShownUp stays true for the whole modal edit. If EditValue
                        // throws, it is not reset.
                        val = PropertyHolder.UITypeEditor.EditValue(this, ServiceProvider, PropertyHolder.Value);
						//close up the popup (this has not been done by the extended popup)
                        Core.IsDialogShownUp = false;
					}
					else
					{
						//just popup the standard popup container that can also popup
						//nested UITypeEditor instances
                        Core.IsDialogShownUp = true;
                        val = PropertyHolder.UITypeEditor.EditValue(this, ServiceProvider, PropertyHolder.Value);
                        Core.IsDialogShownUp = false;
					}
					//apply the new value to the property holder (this invokes the UpdateValue() as well).
					if (val != null)
					{
						// A null result is treated as "no change". The textbox is refreshed before
						// the assignment so it already shows the new value.
						if (PropertyHolder.Converter.CanConvertTo(typeof(string)) && m_TextBox != null)
						{
							m_TextBox.Text = GetDisplayString(PropertyHolder.Converter.ConvertToString(val));
						}
						PropertyHolder.Value = val;
					}
                    UpdateValue();
                    //reset the UITypeEditor instance that was saved in the core instance
                    Core.ActiveUITypeEditor = null;
                    Core.ActiveUITypeEditorCell = null;
                    // A cell with no editable text is taken out of the grid once the editor
                    // closes.
                    if (!EditableEditControl)
                    {
                        Core.RemoveControl(false);
                    }
                }
			}
		}
		
		/// <summary>
		/// Adjust cell bounds on resize events
		/// </summary>
		/// <param name="e">event args</param>
		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			// The button is as wide as the text "..." plus one pixel, right-aligned with a 2px
			// margin, and one pixel shorter than the cell. Example: "..." measuring 12 wide in a
			// 200-wide cell gives x=186, width 13.
			Size textSize = TextRenderer.MeasureText("...",this.Core.Font);
            this.m_ComboBoxRectangle = new Rectangle(Bounds.Width - textSize.Width - 2,
                                                       0,
                                                       textSize.Width + 1,
                                                       this.Core.CellHeight - 1);
            if (m_TextBox != null)
            {
                // When the editor paints a preview, the text starts at x=27, past the 19px swatch
                // at LeftCellMargin-1; the width leaves room for the button.
                if (PropertyHolder.UITypeEditorPaintSupported) //Drop down && buttons
                {
                    m_TextBox.Bounds = new Rectangle(27,
                                                     2,
                                                     Size.Width - m_ComboBoxRectangle.Width - 34,
                                                     Size.Height);
                }
                else
                {
                    m_TextBox.Bounds = new Rectangle(3,
                                                    2,
                                                    Size.Width - m_ComboBoxRectangle.Width - 4,
                                                    Size.Height);
                }
            }
		}
		
		/// <summary>
		/// Ensures the edit control will have the focus (and will be handling the
		/// keyboard)
		/// </summary>
		public override void FocusedEditControl()
		{
			if (m_TextBox != null)
			{
                m_TextBox.Focus();
                m_TextBox.DeselectAll();
                int pos  = 0;
                if (m_TextBox.Text != null)
                {
                    // The length is never negative, so this always puts the caret after the last
                    // character.
                    pos = Math.Max(0, m_TextBox.Text.Length);
                }
                m_TextBox.Select(pos, 0);
			}
		}
		
		/// <summary>
		/// Private flag controlling focus for certain controls
		/// </summary>
		public override bool EditControlHasFocus
		{
			get
			{
				// Without a textbox the cell counts as focused, so focus checks never block a
				// draw-only cell.
				bool hasFocus = true;
				if (m_TextBox != null)
				{
					hasFocus = m_TextBox.Focused;
				}
				return hasFocus;
			}
		}
		
		/// <summary>
		/// Paint callback
		/// </summary>
		/// <param name="e">PaintEventArgs object provides information about
		/// the graphics to paint on</param>
		protected override void OnPaint(PaintEventArgs e)
		{
			// Text area starts at x=0 and ends 20px before the right edge to keep clear of the
			// button. With a preview swatch it shifts to x=25 and narrows by 44.
			Rectangle infoRec = new Rectangle(0,0,Bounds.Width - 20,Bounds.Height);
            if (PropertyHolder.UITypeEditorPaintSupported)
            {
                this.PaintUIType(e.Graphics, new Rectangle(this.Core.LeftCellMargin - 1, 1, Bounds.Width, this.Core.CellHeight));
                infoRec = new Rectangle(25, 0, Bounds.Width - 18 - 26, Bounds.Height);
            }
			string value = string.Empty;
            if (PropertyHolder.Converter != null && PropertyHolder.Converter.CanConvertTo(typeof(string)))
            {
                value = PropertyHolder.Converter.ConvertToString(PropertyHolder.Value);
            }
            else
            {
                // This fallback throws if Value is null.
                value = PropertyHolder.Value.ToString();
            }
            // The converted string is passed through GetDisplayString again, so an enum cell looks
            // up its display text from that string.
            XGridRenderer.DrawString(e.Graphics, infoRec, GetDisplayString(value), SystemColors.ControlText, this.BackColor, this.Core.FontPtr);
			//DRAW ARROW FOR DROPDOWN STYLES
			if (PropertyHolder.UITypeEditorEditStyle == UITypeEditorEditStyle.DropDown)
			{
                if (Application.RenderWithVisualStyles)
				{
					switch (m_ComboBoxState)
					{
						case UIButtonState.Normal:
							ComboBoxRenderer.DrawDropDownButton(e.Graphics,m_ComboBoxRectangle,
							                                    System.Windows.Forms.VisualStyles.ComboBoxState.Normal);
							break;
						case UIButtonState.Hot:
							ComboBoxRenderer.DrawDropDownButton(e.Graphics,m_ComboBoxRectangle,
							                                    System.Windows.Forms.VisualStyles.ComboBoxState.Hot);
							break;
						case UIButtonState.Pressed:
							ComboBoxRenderer.DrawDropDownButton(e.Graphics,m_ComboBoxRectangle,
							                                    System.Windows.Forms.VisualStyles.ComboBoxState.Pressed);
							break;
					}
				}
				else
				{
                    switch (m_ComboBoxState)
                    {
                        case UIButtonState.Normal:
                            ControlPaint.DrawComboButton(e.Graphics, m_ComboBoxRectangle, ButtonState.Normal);
                            break;
                        // Classic rendering has no hot state, so Hot is drawn as Normal.
                        case UIButtonState.Hot:
                            ControlPaint.DrawComboButton(e.Graphics, m_ComboBoxRectangle, ButtonState.Normal);
                            break;
                        case UIButtonState.Pressed:
                            ControlPaint.DrawComboButton(e.Graphics, m_ComboBoxRectangle, ButtonState.Pushed);
                            break;
                    }
				}
			}
			//DRAW BUTTON FOR MODAL STYLE
			else if (PropertyHolder.UITypeEditorEditStyle == UITypeEditorEditStyle.Modal)
			{
				Size textSize = TextRenderer.MeasureText("...",this.Core.Font);
				// Modal style narrows the button to the measured "..." width; a later OnResize
				// restores the extra pixel.
				m_ComboBoxRectangle.Width = textSize.Width;
				//RECTANGLE
                if (Application.RenderWithVisualStyles)
				{
					switch (m_ComboBoxState)
					{
						case UIButtonState.Normal:
							ButtonRenderer.DrawButton(e.Graphics,m_ComboBoxRectangle,
							                            System.Windows.Forms.VisualStyles.PushButtonState.Normal);
							break;
						case UIButtonState.Hot:
							ButtonRenderer.DrawButton(e.Graphics,m_ComboBoxRectangle,
							                           System.Windows.Forms.VisualStyles.PushButtonState.Hot);
							break;
						case UIButtonState.Pressed:
							ButtonRenderer.DrawButton(e.Graphics,m_ComboBoxRectangle,
							                          System.Windows.Forms.VisualStyles.PushButtonState.Pressed);
							break;
					}
				}
				else
				{
					switch (m_ComboBoxState)
					{
						case UIButtonState.Normal:
                            ControlPaint.DrawButton(e.Graphics, m_ComboBoxRectangle, ButtonState.Normal);
							break;
						case UIButtonState.Hot:
                            ControlPaint.DrawButton(e.Graphics, m_ComboBoxRectangle, ButtonState.Normal);
							break;
						case UIButtonState.Pressed:
                            ControlPaint.DrawButton(e.Graphics, m_ComboBoxRectangle, ButtonState.Pushed);
							break;
					}
				}
				//LINE
				e.Graphics.DrawString("...",this.Core.Font,SystemBrushes.ControlText
				                      ,new Point(m_ComboBoxRectangle.X + 2,m_ComboBoxRectangle.Y));
			}
		}

		/// <summary>
		/// OnMouseMove event; if the mouse moves over the button, the button state
		/// will automatically set to UIButtonState.Hot; if the mouse button is pressed,
		/// and the mouse is over the button, the button state will automatically set
		/// to UIButtonState.Pressed
		/// </summary>
		/// <param name="e">event arguments</param>
		protected override void OnMouseMove(MouseEventArgs e)
		{
            if (m_ComboBoxRectangle.Contains(e.X, e.Y))
			{
                // Moving with the left button held over the button shows it pressed; a plain hover
                // shows it hot.
                if (e.Button == MouseButtons.Left)
				{
					if (m_ComboBoxState != UIButtonState.Pressed)
					{
						m_ComboBoxState = UIButtonState.Pressed;
						Invalidate();
					}
				}
				else
				{
					if (m_ComboBoxState != UIButtonState.Hot)
					{
						m_ComboBoxState = UIButtonState.Hot;
						Invalidate();
					}
				}
			}
			else
			{
				if (m_ComboBoxState != UIButtonState.Normal)
				{
					m_ComboBoxState = UIButtonState.Normal;
					Invalidate();
				}
			}
		}

		/// <summary>
		/// OnMouseDown event; if the mouse button is pressed,
		/// and the mouse is over the button, the button state will automatically set
		/// to UIButtonState.Pressed
		/// </summary>
		/// <param name="e">event arguments</param>
		protected override void OnMouseDown(MouseEventArgs e)
		{
            if (m_ComboBoxRectangle.Contains(e.X, e.Y) && m_ComboBoxState != UIButtonState.Pressed)
			{
				m_ComboBoxState = UIButtonState.Pressed;
				Invalidate();
			}
		}

		/// <summary>
		/// OnMouseUp event; the popup container will be created, if the mouse button
		/// is released over the button, releasing the mouse capture on the Grid's internal
		/// pop up panel
		/// </summary>
		/// <param name="e">event arguments</param>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			//create popup container, set up control system
            if (m_ComboBoxRectangle.Contains(e.X, e.Y))
            {
                // The editor does not open here. This only sets a flag, and the popup is opened
                // when mouse capture is released in OnMouseCaptureChanged.
                this.Core.CallPopUpContainer = true;
            }
		}

		/// <summary>
		/// OnMouseLeave event; the button element returns to its normal state
		/// </summary>
		/// <param name="e">event arguments</param>
		protected override void OnMouseLeave(EventArgs e)
		{
			m_ComboBoxState = UIButtonState.Normal;
			Invalidate();
		}

        /// <summary>
        /// OnMouseCapture event handling
        /// CallPopUpContainer: used to determine if the mouse is released outside of the button 
        /// element or the edit control
        /// The container will not be called in mouse up event handler then, but here
        /// </summary>
        /// <param name="e">event arguments</param>
        protected override void OnMouseCaptureChanged(EventArgs e)
        {
            // An expandable row opens the editor only when its value item is a UIType item; for
            // other expandable rows the flag stays set and base handling is skipped. Simple and
            // other rows always open it.
            if (this.Core.CallPopUpContainer)
            {
                SimpleItem simpleItem = this.Core.SelectedItem as SimpleItem;
                if (simpleItem != null)
                {
                    CallUITypeEditor();
                    this.Core.CallPopUpContainer = false;
                    return;
                }
                else
                {
                    ExpandableItem expandableItem = this.Core.SelectedItem as ExpandableItem;
                    if (expandableItem != null)
                    {
                        ValueItemUIType uiTypeValueItem = expandableItem.ValueItem as ValueItemUIType;
                        if (uiTypeValueItem != null)
                        {
                            CallUITypeEditor();
                            this.Core.CallPopUpContainer = false;
                        }
                        return;
                    }
                    else
                    {
                        CallUITypeEditor();
                        this.Core.CallPopUpContainer = false;
                    }
                }
            }
            base.OnMouseCaptureChanged(e);
        }


        /// <summary>
        /// OnParentChanged event handling; this used to restore the e.Handled property in 
        /// the textbox's keypress eventhandler
        /// </summary>
        /// <param name="e">event args</param>
        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            if (Parent == null)
            {
                if (OwningValueItem != null)
                {
                    // Only a ValueItemUIType forwards key presses; any other owning item is left
                    // alone.
                    ValueItemUIType vi = OwningValueItem as ValueItemUIType;
                    if (vi != null)
                    {
                        vi.ForwardKeyPress = true;
                    }
                }
            }
        }

        /// <summary>
        /// Write the current value to the PropertyHolder
        /// </summary>
        public override void WriteValue()
        {
            if (m_TextBox != null)
            {
                if (m_TextBoxValueChange)
                {
                    // Text that fails to convert, or converts to null, is dropped without a
                    // message, and the holder keeps its old value.
                    string str = m_TextBox.Text;
                    if (PropertyHolder.Converter.CanConvertFrom(typeof(string)))
                    {
                        try
                        {
                            // The changed flag is never cleared, so each later write converts and
                            // assigns the text again.
                            object value = PropertyHolder.Converter.ConvertFromString(str);
                            if (value != null)
                            {
                                PropertyHolder.Value = value;
                                this.UpdateValue();
                            }
                        }
                        catch 
                        {

                        }
                    }
                }
            }


            // After any write, an expanded parent row refreshes so its child rows show the new
            // value.
            if(this.Core.SelectedItem is ExpandableItem)
            {
                ((ExpandableItem)this.Core.SelectedItem).Update();
            }
            
        }

        /// <summary>
        /// Reset the current value in the PropertyHolder to default
        /// </summary>
        public override void ResetValue()
        {
            // Reset only reloads the text from the holder; the stored value is not changed.
            this.UpdateValue();
        }


        /// <summary>
        /// Method for ResetAll context menu entry
        /// </summary>
        public override void ClearValue()
        {
            if(m_TextBox != null)
            {
                // Only the text is cleared, and the flag is not set, so the cleared text is not
                // written back unless a later key or paste marks it changed.
                m_TextBox.Text = String.Empty;
            }
        }

		#region Paint UITypeEditor Image
		/// <summary>
		/// Internal method to calculate the width of the image to draw
		/// </summary>
		/// <param name="g">graphics to draw on</param>
		/// <param name="rec">rectangle used for drawing</param>
		/// <returns>resulting rectangle used for drawing that is surronding the image
        /// of the UITypeEditor associated with the underlying grid item</returns>
		internal virtual Rectangle PaintUIType(Graphics g,Rectangle rec)
        {
            // Preview swatch is 19px wide and 4px shorter than the cell. The returned rectangle
            // starts 5px to the right of the swatch.
            Rectangle sizeRect = new Rectangle(rec.X, rec.Y, 19, this.Core.CellHeight - 4);
			try
			{
				// Editors that cannot paint this value throw; the error is ignored and only the
				// frame is drawn.
				this.PropertyHolder.UITypeEditor.PaintValue(PropertyHolder.Value,g,sizeRect);
				
			}
			catch
			{
			}
			g.DrawRectangle(Pens.Black,sizeRect);
			return new Rectangle(rec.X + sizeRect.Width + 5,rec.Y,rec.Width - sizeRect.Width,rec.Height);
		}
		#endregion

		#region Implementation of ITypeDescriptorContext
		/// <summary>
		/// Provides information about the actual property content
		/// </summary>
		public object Instance
		{
			get
			{
				// Returns every reflected object, not one instance; editors see the whole
				// selection.
				return PropertyHolder.ReflectedObjects;
			}
		}
		
		/// <summary>
		/// Not used
		/// </summary>
		public void OnComponentChanged()
		{
		}

		/// <summary>
		/// Not used
		/// </summary>
		/// <returns>Not used</returns>
		public bool OnComponentChanging()
		{
			// Returning false tells callers the change may not proceed; this cell does not take
			// part in component change notification.
			return false;
		}

		/// <summary>
		/// Provides information about the actual property content
		/// </summary>
		public PropertyDescriptor PropertyDescriptor
		{
			get
			{
				return PropertyHolder.PropertyDescriptor;
			}
		}

		#endregion
		
		#region Implementation of IServiceProvider
		/// <summary>
		/// Provide the implementation of IServiceProvider.GetService() [used by client code]
		/// </summary>
		/// <param name="serviceType">the type of interface</param>
		/// <returns>Service implementation</returns>
		public new object GetService(Type serviceType)
		{
			return ((IServiceProvider)this.Core).GetService(serviceType);
		}

		#endregion

        /// <summary>
        /// Dispose() method
        /// </summary>
        /// <param name="disposing">flag</param>
        protected override void Dispose(bool disposing)
        {
            // Forwarding is turned back on before disposal, in case the cell is disposed while
            // still parented.
            ValueItemUIType vi = OwningValueItem as ValueItemUIType;
            if (vi != null)
            {
                vi.ForwardKeyPress = true;
            }
            if (m_TextBox != null)
            {
                // The KeyDown handler stays subscribed; only these three are removed.
                m_TextBox.KeyPress -= m_TextBox_KeyPress;
                m_TextBox.TextPasted -= m_TextBox_TextPasted;
                m_TextBox.LostFocus -= m_TextBox_LostFocus;
            }
            base.Dispose(disposing);
        }

        #region ITypeDescriptorContext Members

        IContainer ITypeDescriptorContext.Container
        {
            get { return this.Container; }
        }

        #endregion
    }
}
