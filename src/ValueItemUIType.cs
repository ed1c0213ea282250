/*
 * Paints and handles input for a property-grid cell whose value is edited through a UITypeEditor.
 * Draw shows an optional editor preview and the converted value text with its unit, plus a
 * drop-down or "..." button whose look follows CurrentComboBoxState and whether visual styles are
 * on. Key and mouse handlers ask Core to attach the edit control, focus it, and activate the
 * editor when the button is hit or a trigger key is pressed. The ForwardKeyPress flag lets only
 * the first typed character after attaching clear the value and be passed to a UITypeEditControl.
 * OnEditControlRemoved re-arms the flag for the next edit.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Design;
using System.Drawing;

namespace torneTec.Visualization.PropertyGrid
{
	/// <summary>
	/// Active EditControl: UITypeEditControl
	/// </summary>
	internal class ValueItemUIType : ValueItem
	{
		/// <summary>
		/// Recomputed on every Draw; it stays Empty until the cell is first drawn, which
		/// OnMouseDown checks before hit testing.
		/// </summary>
		private Rectangle m_ComboBoxRectangle = Rectangle.Empty;

        /// <summary>
        /// In what state is the ComboBox
        /// </summary>
        private UIButtonState m_ComboBoxState = UIButtonState.Normal;

        /// <summary>
        /// The getter is true only when the flag is armed and the converter can parse strings, so
        /// setting true does not guarantee that forwarding happens.
        /// </summary>
        internal bool ForwardKeyPress
        {
            get { return m_InitialKeyPress && Property.Converter.CanConvertFrom(typeof(string)); }
            set { m_InitialKeyPress = value; }
        }
        private bool m_InitialKeyPress = true;

		#region constructor
		public ValueItemUIType()
		{
		}
		#endregion

		#region public Member function

		#region Draw
		public override void Draw(PaintEventArgs e)
		{
			DrawBackground(e, Bounds);
			// Read-only cells show the value in gray, without the editor preview, leaving
			// m_BottonWidth free for the disabled button.
			if (Property.IsReadOnlyByDependencies || Property.IsReadOnlyByParent)
			{
                if (Property.Value != null && Property.Converter.CanConvertTo(typeof(string)))
                {
                    string displayString = Property.Converter.ConvertToString(Property.Value);

                    Rectangle rec = Bounds;
                    // For example, a 150 px wide cell gives a 130 px text area.
                    rec.Width -= m_BottonWidth;


                    XGridRenderer.DrawString(e.Graphics, rec, GetDisplayString(displayString), SystemColors.GrayText, BackgroundColor, Core.FontPtr);
                }

			}
			else
			{
				if (Property.UITypeEditorPaintSupported)
				{
                    Rectangle paintRectangle = Bounds;
                    // Bounds are already scrolled (Core lays items out at -VerticalScrollOffset),
                    // so the editor preview uses them unchanged, like the text rectangles below.
					DrawUIType(e.Graphics, paintRectangle);
				}

				if( Property.Value != null)
				{
					if (Property.Converter.CanConvertTo(typeof(string)))
					{
						string displayString = Property.Converter.ConvertToString(Property.Value);
						Rectangle stringRectangle = Bounds;
						// The preview takes 24 px; with Bounds X 10 and width 150, the text starts
						// at 34 with width 126, and after the button width it is 106.
						if (Property.UITypeEditor.GetPaintValueSupported())
						{
							stringRectangle.X += 24;
							stringRectangle.Width -= 24;
						}
						stringRectangle.Width -= m_BottonWidth;

						XGridRenderer.DrawString(e.Graphics, stringRectangle, GetDisplayString(displayString), SystemColors.ControlText, BackgroundColor, Core.FontPtr);

					}
				}
				else
				{
					// With no value an empty string is drawn into the same reduced area, here
					// offset by 25 px instead of 24.
					Rectangle stringRectangle = Bounds;
					if (Property.UITypeEditor.GetPaintValueSupported())
					{
						stringRectangle.X += 25;
						stringRectangle.Width -= 25;
					}
					stringRectangle.Width -= m_BottonWidth;

					XGridRenderer.DrawString(e.Graphics, stringRectangle, string.Empty, SystemColors.ControlText, BackgroundColor, Core.FontPtr);
				}

			}

            // The button is 17 px wide and sits one pixel inside the right edge; for X 10 and
            // width 150 it starts at 142. It is computed for every edit style, so hit tests work
            // even where no button is painted.
            m_ComboBoxRectangle = new Rectangle(Bounds.X + Bounds.Width - 18,
                                                Bounds.Y,
                                                17,
                                                Bounds.Height);

			// Draw ComboBox
			if (Property.IsReadOnlyByDependencies || Property.IsReadOnlyByParent)
				CurrentComboBoxState = UIButtonState.Disabled;
			else if (CurrentComboBoxState == UIButtonState.Disabled)
				CurrentComboBoxState = UIButtonState.Normal;


			// Only the DropDown and Modal edit styles paint a button; other styles leave the area
			// as background.
			if (Property.UITypeEditorEditStyle == UITypeEditorEditStyle.DropDown)
			{
				if (Application.RenderWithVisualStyles)
				{
					switch (CurrentComboBoxState)
					{
						case UIButtonState.Normal:
							ComboBoxRenderer.DrawDropDownButton(e.Graphics, m_ComboBoxRectangle,
								System.Windows.Forms.VisualStyles.ComboBoxState.Normal);
							break;
						case UIButtonState.Hot:
							ComboBoxRenderer.DrawDropDownButton(e.Graphics, m_ComboBoxRectangle,
								System.Windows.Forms.VisualStyles.ComboBoxState.Hot);
							break;
						case UIButtonState.Pressed:
							ComboBoxRenderer.DrawDropDownButton(e.Graphics, m_ComboBoxRectangle,
								System.Windows.Forms.VisualStyles.ComboBoxState.Pressed);
							break;
						case UIButtonState.Disabled:
							ComboBoxRenderer.DrawDropDownButton(e.Graphics, m_ComboBoxRectangle,
								System.Windows.Forms.VisualStyles.ComboBoxState.Disabled);

							break;

					}
				}
				else	//Windows Classic Draw
				{
					// The classic look has no hot state, so Hot is drawn like Normal.
					switch (CurrentComboBoxState)
					{
						case UIButtonState.Normal:
							ControlPaint.DrawComboButton(e.Graphics, m_ComboBoxRectangle,
								System.Windows.Forms.ButtonState.Normal);
							break;
						case UIButtonState.Hot:
							ControlPaint.DrawComboButton(e.Graphics, m_ComboBoxRectangle,
								System.Windows.Forms.ButtonState.Normal);
							break;
						case UIButtonState.Pressed:
							ControlPaint.DrawComboButton(e.Graphics, m_ComboBoxRectangle,
								System.Windows.Forms.ButtonState.Pushed);
							break;
						case UIButtonState.Disabled:
							ControlPaint.DrawComboButton(e.Graphics, m_ComboBoxRectangle,
								System.Windows.Forms.ButtonState.Inactive);
							break;
					}
				}
			}
			else if (Property.UITypeEditorEditStyle == UITypeEditorEditStyle.Modal)
			{
				if (Application.RenderWithVisualStyles)
				{
					switch (CurrentComboBoxState)
					{
						case UIButtonState.Normal:
							ButtonRenderer.DrawButton(e.Graphics, m_ComboBoxRectangle,
								System.Windows.Forms.VisualStyles.PushButtonState.Normal);
							break;
						case UIButtonState.Hot:
							ButtonRenderer.DrawButton(e.Graphics, m_ComboBoxRectangle,
								System.Windows.Forms.VisualStyles.PushButtonState.Hot);
							break;
						case UIButtonState.Pressed:
							ButtonRenderer.DrawButton(e.Graphics, m_ComboBoxRectangle,
								System.Windows.Forms.VisualStyles.PushButtonState.Pressed);
							break;
						case UIButtonState.Disabled:
							ButtonRenderer.DrawButton(e.Graphics, m_ComboBoxRectangle,
								System.Windows.Forms.VisualStyles.PushButtonState.Disabled);
							break;

					}
				}
				else	//Windows Classic Draw; Something different from Xp;
				{
					switch (CurrentComboBoxState)
					{
						case UIButtonState.Normal:
							ControlPaint.DrawButton(e.Graphics, m_ComboBoxRectangle,
								System.Windows.Forms.ButtonState.Normal);
							break;
						case UIButtonState.Hot:
							ControlPaint.DrawButton(e.Graphics, m_ComboBoxRectangle,
								System.Windows.Forms.ButtonState.Normal);
							break;
						case UIButtonState.Pressed:
							ControlPaint.DrawButton(e.Graphics, m_ComboBoxRectangle,
								System.Windows.Forms.ButtonState.Pushed);
							break;
						case UIButtonState.Disabled:
							ControlPaint.DrawButton(e.Graphics, m_ComboBoxRectangle,
								System.Windows.Forms.ButtonState.Inactive);
							break;
					}
				}
				// The ellipsis is drawn 2 px in from the button's left edge, over the modal button
				// face.
				e.Graphics.DrawString("...", Core.Font, SystemBrushes.ControlText,
					new Point(m_ComboBoxRectangle.X + 2, m_ComboBoxRectangle.Y));
			}
			
		}
		#endregion // Draw

		#region NeedEditControl
		public override bool NeedEditControl
		{
			get { return true; }
		}
		#endregion


		#region GetDisplayString
		/// <summary>
		/// Enum values use the EnumCollector display names, others use ToString, and any exception
		/// yields an empty string. The unit is appended in every case, so 5 with unit mm gives "5
		/// mm" and null gives " mm".
		/// </summary>
		public string GetDisplayString(object value)
		{
			string result = string.Empty;
			try
			{
				if (value != null)
				{
                    if (Property.IsEnum)
                    {
                        result = m_EnumCollector.GetDisplayStringByValue(value);
                    }
                    else
                    {
                        result = value.ToString();
                    }
				}
				else
				{
					result = string.Empty;
				}
			}
			catch (Exception)
			{
				result = string.Empty;
			}

            if (!string.IsNullOrEmpty(Property.UnitString))
            {
                result += " " + Property.UnitString;
            }
            return result;
		}

        #region Property
        public override BasePropertyHolder Property
        {
            get
            {
                return base.Property;
            }
            // The collector is built only when an enum property is assigned; non-enum properties
            // skip it, and GetDisplayString reads it only when IsEnum is true.
            set
            {
                //Initialize EnumDataMember Collector
                if (value != null && value.PropertyType != null && value.IsEnum)
                {
                    m_EnumCollector = new EnumCollector(value);
                }
                base.Property = value;
            }
        }
        #endregion // Property
        
        #endregion // GetDisplayString

		#region DrawUIType
		public Rectangle DrawUIType(Graphics g, Rectangle rec)
		{
			// The preview box is 19 px wide and CellHeight minus 4 high, inset 2 px left and 1 px
			// down; the editor paints into it and a black frame is drawn around it.
			Rectangle paintRectangle = new Rectangle(rec.X + 2, rec.Y + 1, 19, Core.CellHeight - 4);

			if (Property.UITypeEditor.GetPaintValueSupported())
			{
				try
				{
					Property.UITypeEditor.PaintValue(Property.Value, g, paintRectangle);
				}
				catch (Exception)
				{
				}			
			}

			// Draw Black Button Border
			g.DrawRectangle(Pens.Black, paintRectangle);
			
			// Compute StringRectangle
			return new Rectangle(rec.X + paintRectangle.Width + 5,
				rec.Y,
				rec.Width - paintRectangle.Width,
				rec.Height);		

		}
		#endregion

        #region IsReadOnly
        public override bool IsReadOnly
        {
            get
            {
                // Matches the read-only test Draw uses to gray the text and disable the button.
                return (Property.IsReadOnlyByDependencies || Property.IsReadOnlyByParent);
            }
        }
        #endregion


        #endregion // Public Member function

		#region OnEditControlRemoved

        protected internal override void OnEditControlRemoved()
        {
            base.OnEditControlRemoved ();

            // Re-arms forwarding so the first key of the next edit session again clears the value
            // and is passed on.
            ForwardKeyPress = true;
        }

		#endregion // OnEditControlRemoved


		#region OnKeyDown
		public override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);

			// Text-parsable, non-enum values: any key other than Up or Down, unless the modifiers
			// are exactly Ctrl, attaches and focuses the edit control so typing reaches it;
			// Alt+Return also opens the editor.
			if (Property.Converter.CanConvertFrom(typeof(string)) && !Property.IsEnum)
			{
				if ((e.KeyCode != Keys.Down) && (e.KeyCode != Keys.Up) && (e.Modifiers != Keys.Control))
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
				// Ctrl+A skips the first block because its modifiers are exactly Ctrl, so
				// selection works on an already attached edit control.
				if (e.KeyCode == Keys.A && e.Control && EditControl != null)
				{
					EditControl.SelectAll();
					e.Handled = true;
					return;
				}

			}
			else // Enum oder UITypeEditor
			{
				// Since && binds tighter than ||, Alt applies only to Down; Return and Space open
				// the editor with any modifiers.
				if (e.KeyCode == Keys.Return || e.KeyCode == Keys.Down && e.Modifiers == Keys.Alt || e.KeyCode == Keys.Space)		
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

		
		}
		#endregion


		#region OnKeyPress
        public override void OnKeyPress(KeyPressEventArgs e)
        {            
            base.OnKeyPress(e);

            // Only the first character after attaching is handled here; Enter and Tab do not clear
            // the value. The flag is then reset, so later presses are not forwarded until
            // OnEditControlRemoved re-arms it.
            if (ForwardKeyPress)
            {
                if (EditControl != null && e.KeyChar != '\r' && e.KeyChar != '\t')
                {
                    EditControl.ClearValue();
                }
                
                UITypeEditControl uiTypeEditControl = EditControl as UITypeEditControl;
                if (uiTypeEditControl != null)
	            {
                    uiTypeEditControl.ForwardTextInput(e.KeyChar);
	            }              
                
                ForwardKeyPress = false;
            }
        }							






		#endregion // OnKeyPress


		#region OnMouseMove
		public override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove (e);
			// Moving out of the button within the cell keeps the last state; only OnMouseLeave
			// resets it to Normal.
			if (m_ComboBoxRectangle.Contains(e.X, e.Y))
			{
				if (e.Button == MouseButtons.Left)
					CurrentComboBoxState = UIButtonState.Pressed;
				else
					CurrentComboBoxState = UIButtonState.Hot;
			}
		}
		#endregion // OnMouseMove

		#region OnMouseLeave
		public override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave (e);
			CurrentComboBoxState = UIButtonState.Normal;
		}
		#endregion // OnMouseLeave

        #region OnMouseDown
        public override void OnMouseDown(MouseEventArgs e)
        {

            base.OnMouseDown(e);
            // Any click attaches and focuses the edit control; the editor opens when the click
            // hits the button or the edit control does not accept typed text.
            Core.AddControl(this);
            if (EditControl != null)
            {
                EditControl.FocusedEditControl();

                if ((m_ComboBoxRectangle != Rectangle.Empty && m_ComboBoxRectangle.Contains(e.X, e.Y)) || !EditControl.EditableEditControl)
                {
                    EditControl.ActivateEditControl();
                }
            }
        }
        #endregion


		#region public ComboBoxState CurrentComboBoxState

		/// <summary>
		/// Set and get the ComboBoxState of the ValueItem
		/// </summary>
		public UIButtonState CurrentComboBoxState
		{
			get { return m_ComboBoxState; }
			// Only a real change invalidates, and only the cell's own Bounds, keeping mouse moves
			// cheap.
			set
			{
				if (m_ComboBoxState != value)
				{
					m_ComboBoxState = value;
					// Set Invalidated Flag in order to do mark XGrid:Layout
					Core.Invalidate(Bounds);
				}
			}
		}

		#endregion

		#region Const

        /// <summary>
        /// Width reserved at the right of the text for the button; it is 3 px wider than the 17 px
        /// button.
        /// </summary>
        private const int m_BottonWidth = 20;

		#endregion

        /// <summary>
        /// Stays null for non-enum properties.
        /// </summary>
        private EnumCollector m_EnumCollector;

    }
}
