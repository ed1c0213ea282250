/*
 * A borderless popup palette showing a fixed grid of color swatches between a top button that
 * displays the current color and a bottom button that opens the standard color dialog. The
 * constructor lays out every swatch rectangle once, marks the swatch matching the preselected
 * color and takes mouse capture, which OnPaint keeps reasserting. Mouse releases and keyboard
 * navigation share the same swatch marks and button flags. A choice, or a mouse release outside
 * the form, raises ValueConfirmed with SelectedColor and closes the form, while Escape closes it
 * without raising the event.
 */
using torneTec.Visualization.PropertyGrid.Properties;
using System.Windows.Forms;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace torneTec.Visualization.PropertyGrid
{
	internal class ColorWell : System.Windows.Forms.Form
	{
		/// <summary>
		/// Pitch between neighbouring swatches both across and down: a 14-pixel square plus an
		/// 8-pixel gap, so columns start at x = 5, 27, 49 and 71.
		/// </summary>
		private const int DEFSPACE = 22;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		
		/// <summary>
		/// Left end of the separator above the system-color row; CreateColors sets it to (4, 134).
		/// </summary>
		private System.Drawing.Point m_LineStart;

		private Size m_ColorLayout = new Size(4,5);
		private Size m_RectSize= new Size(14,14);

		/// <summary>
		/// Area of the top button that shows the current color; releasing on it, or pressing Return
		/// while it is highlighted, confirms SelectedColor unchanged.
		/// </summary>
		private Rectangle m_SelectedButtonSize = new Rectangle(2,2,85,20);
		/// <summary>
		/// Area of the bottom button that opens the color dialog; CreateColors moves it to (2, 157)
		/// below the last row, so it ends at y = 180 inside the 183-pixel client height.
		/// </summary>
		private Rectangle m_OpenWellButtonSize = new Rectangle(0,0,85,23);

		/// <summary>
		/// Running position handed to each ColorField with its swatch rectangle; it starts 4 pixels
		/// left of and above the first swatch and advances in step with the offsets.
		/// </summary>
		private Point m_SelectorPos = new Point(1,24);

		/// <summary>
		/// Running swatch origin while CreateColors builds the grid; because these fields are
		/// mutated, the grid must be built only once per instance.
		/// </summary>
		private int X_OFFSET = 5;
		private int Y_OFFSET = 28;

		private List<ColorField> m_Colors = new List<ColorField>();
		/// <summary>
		/// Hover and pressed states of the two buttons; SetNewSelection also sets the hover flags
		/// so the arrow keys can move the highlight onto a button.
		/// </summary>
		private bool m_SelectedButton_MouseOver = false,m_SelectedButton_MouseDown = false;
		private bool m_OpenWellButton_MouseOver = false,m_OpenWellButton_MouseDown = false;

		/// <summary>
		/// Color reported through ValueConfirmed; Color.Empty is drawn as an outlined box with a
		/// question mark.
		/// </summary>
		private Color m_SelectedColor;

		private Font m_Font;

		Random r = new Random();

		System.Windows.Forms.ProfessionalColorTable m_PCT = new System.Windows.Forms.ProfessionalColorTable();

		/// <summary>
		///  Disable to avoid secondary capture with XGrid.
		/// </summary>
		private bool disableCapture = false;
        
        /// <summary>
        /// Swatch that was marked when the arrow keys moved onto a button, restored when the
        /// highlight moves back.
        /// </summary>
        private ColorField m_lastSelectedColor;

		private Control m_Core;

		public event ValueConfirmedEventHandler ValueConfirmed;

		/// <summary>
		/// core must be a Core, since its font is read through a cast; it also owns the color
		/// dialog.
		/// </summary>
		public ColorWell(Color preSelected,Control core)
		{
			m_Core = core;
			Init(preSelected,((Core)core).Font);
		}

		public Color SelectedColor
		{
			get
			{
				return m_SelectedColor;
			}
		}

		private void Init(Color preSelected,Font font)
		{
			InitializeComponent();
			
            this.ShowInTaskbar = false;

			// Fall back to 8-point Arial when the host has no font.
			if(font != null)
			{
				m_Font = font;
			}
			else
			{
				m_Font = new Font("Arial",8);
			}
			m_SelectedColor = preSelected;

			// create color fields we need to draw
			CreateColors();

			// mark selection if possible
			SetSelection();
			// Capturing the mouse lets OnMouseUp receive releases outside the form, which close
			// the palette.
			Capture = true;
			return;
		}

        /// <summary>
        /// Static, so custom colors defined in the dialog carry over to every later palette in the
        /// process.
        /// </summary>
        private static int[] customColors;

		/// <summary>
		/// Builds six rows of four swatches: five preset rows, then a row of system colors after
		/// the separator. The rows start at y = 28, 50, 72, 94 and 116, and the system row at 138;
		/// the ±1 and ±4 key steps rely on this fixed order.
		/// </summary>
		private void CreateColors()
		{
			m_Colors.Add(new ColorField(Color.FromArgb(0,0,0),m_SelectorPos,new System.Drawing.Rectangle(new System.Drawing.Point(X_OFFSET,Y_OFFSET),m_RectSize)));
			X_OFFSET += DEFSPACE;
			m_SelectorPos.X += DEFSPACE;
			
			m_Colors.Add(new ColorField(Color.FromArgb(255,0,0),m_SelectorPos,new System.Drawing.Rectangle(new System.Drawing.Point(X_OFFSET,Y_OFFSET),m_RectSize)));
			X_OFFSET += DEFSPACE;
			m_SelectorPos.X += DEFSPACE;
			
			m_Colors.Add(new ColorField(Color.FromArgb(0,255,0),m_SelectorPos,new System.Drawing.Rectangle(new System.Drawing.Point(X_OFFSET,Y_OFFSET),m_RectSize)));
			X_OFFSET += DEFSPACE;
			m_SelectorPos.X += DEFSPACE;
			
			m_Colors.Add(new ColorField(Color.FromArgb(0,255,255),m_SelectorPos,new System.Drawing.Rectangle(new System.Drawing.Point(X_OFFSET,Y_OFFSET),m_RectSize)));


			// Next row: move down one pitch and return both cursors to the left edge.
			Y_OFFSET += DEFSPACE;
			m_SelectorPos.Y += DEFSPACE;
			X_OFFSET = 5;
			m_SelectorPos.X = 1;
			
			m_Colors.Add(new ColorField(Color.FromArgb(255,0,255),m_SelectorPos,new System.Drawing.Rectangle(new System.Drawing.Point(X_OFFSET,Y_OFFSET),m_RectSize)));
			X_OFFSET += DEFSPACE;
			m_SelectorPos.X += DEFSPACE;
			
			m_Colors.Add(new ColorField(Color.FromArgb(255,255,0),m_SelectorPos,new System.Drawing.Rectangle(new System.Drawing.Point(X_OFFSET,Y_OFFSET),m_RectSize)));
			X_OFFSET += DEFSPACE;
			m_SelectorPos.X += DEFSPACE;
			
			m_Colors.Add(new ColorField(Color.FromArgb(255,255,255),m_SelectorPos,new System.Drawing.Rectangle(new System.Drawing.Point(X_OFFSET,Y_OFFSET),m_RectSize)));
			X_OFFSET += DEFSPACE;
			m_SelectorPos.X += DEFSPACE;
			
			m_Colors.Add(new ColorField(Color.FromArgb(0,128,0),m_SelectorPos,new System.Drawing.Rectangle(new System.Drawing.Point(X_OFFSET,Y_OFFSET),m_RectSize)));
			

			Y_OFFSET += DEFSPACE;
			m_SelectorPos.Y += DEFSPACE;
			X_OFFSET = 5;
			m_SelectorPos.X = 1;
            
			m_Colors.Add(new ColorField(Color.FromArgb(255,128,128),m_SelectorPos,new System.Drawing.Rectangle(new System.Drawing.Point(X_OFFSET,Y_OFFSET),m_RectSize)));
			X_OFFSET += DEFSPACE;
			m_SelectorPos.X += DEFSPACE;
			
			m_Colors.Add(new ColorField(Color.FromArgb(128,64,64),m_SelectorPos,new System.Drawing.Rectangle(new System.Drawing.Point(X_OFFSET,Y_OFFSET),m_RectSize)));
			X_OFFSET += DEFSPACE;
			m_SelectorPos.X += DEFSPACE;
			
			m_Colors.Add(new ColorField(Color.FromArgb(255,125,0),m_SelectorPos,new System.Drawing.Rectangle(new System.Drawing.Point(X_OFFSET,Y_OFFSET),m_RectSize)));
			X_OFFSET += DEFSPACE;
			m_SelectorPos.X += DEFSPACE;
			
			m_Colors.Add(new ColorField(Color.FromArgb(128,128,0),m_SelectorPos,new System.Drawing.Rectangle(new System.Drawing.Point(X_OFFSET,Y_OFFSET),m_RectSize)));

			Y_OFFSET += DEFSPACE;
			m_SelectorPos.Y += DEFSPACE;
			X_OFFSET = 5;
			m_SelectorPos.X = 1;
			
			m_Colors.Add(new ColorField(Color.FromArgb(0,64,0),m_SelectorPos,new System.Drawing.Rectangle(new System.Drawing.Point(X_OFFSET,Y_OFFSET),m_RectSize)));
			X_OFFSET += DEFSPACE;
			m_SelectorPos.X += DEFSPACE;
			
			m_Colors.Add(new ColorField(Color.FromArgb(0,128,128),m_SelectorPos,new System.Drawing.Rectangle(new System.Drawing.Point(X_OFFSET,Y_OFFSET),m_RectSize)));
			X_OFFSET += DEFSPACE;
			m_SelectorPos.X += DEFSPACE;
			
			m_Colors.Add(new ColorField(Color.FromArgb(128,128,128),m_SelectorPos,new System.Drawing.Rectangle(new System.Drawing.Point(X_OFFSET,Y_OFFSET),m_RectSize)));
			X_OFFSET += DEFSPACE;
			m_SelectorPos.X += DEFSPACE;
			
			m_Colors.Add(new ColorField(Color.FromArgb(0,128,255),m_SelectorPos,new System.Drawing.Rectangle(new System.Drawing.Point(X_OFFSET,Y_OFFSET),m_RectSize)));

			Y_OFFSET += DEFSPACE;
			m_SelectorPos.Y += DEFSPACE;
			X_OFFSET = 5;
			m_SelectorPos.X = 1;
			
			m_Colors.Add(new ColorField(Color.FromArgb(128,128,255),m_SelectorPos,new System.Drawing.Rectangle(new System.Drawing.Point(X_OFFSET,Y_OFFSET),m_RectSize)));
			X_OFFSET += DEFSPACE;
			m_SelectorPos.X += DEFSPACE;
			
			m_Colors.Add(new ColorField(Color.FromArgb(0,0,160),m_SelectorPos,new System.Drawing.Rectangle(new System.Drawing.Point(X_OFFSET,Y_OFFSET),m_RectSize)));
			X_OFFSET += DEFSPACE;
			m_SelectorPos.X += DEFSPACE;
			
			m_Colors.Add(new ColorField(Color.FromArgb(129,192,192),m_SelectorPos,new System.Drawing.Rectangle(new System.Drawing.Point(X_OFFSET,Y_OFFSET),m_RectSize)));
			X_OFFSET += DEFSPACE;
			m_SelectorPos.X += DEFSPACE;
			
			m_Colors.Add(new ColorField(Color.FromArgb(129,128,192),m_SelectorPos,new System.Drawing.Rectangle(new System.Drawing.Point(X_OFFSET,Y_OFFSET),m_RectSize)));
			
			Y_OFFSET += DEFSPACE;
			m_SelectorPos.Y += DEFSPACE;
			X_OFFSET = 5;
			// The separator sits between the fifth row and the system row, at y = 24 + 5 × 22 =
			// 134.
			m_LineStart = new Point(4,m_SelectorPos.Y);
			m_SelectorPos.X = 1;

			m_Colors.Add(new ColorField(SystemColors.Control,m_SelectorPos,new System.Drawing.Rectangle(new System.Drawing.Point(X_OFFSET,Y_OFFSET),m_RectSize)));
			X_OFFSET += DEFSPACE;
			m_SelectorPos.X += DEFSPACE;

			m_Colors.Add(new ColorField(SystemColors.ControlDark,m_SelectorPos,new System.Drawing.Rectangle(new System.Drawing.Point(X_OFFSET,Y_OFFSET),m_RectSize)));
			X_OFFSET += DEFSPACE;
			m_SelectorPos.X += DEFSPACE;

			m_Colors.Add(new ColorField(SystemColors.ControlLight,m_SelectorPos,new System.Drawing.Rectangle(new System.Drawing.Point(X_OFFSET,Y_OFFSET),m_RectSize)));
			X_OFFSET += DEFSPACE;
			m_SelectorPos.X += DEFSPACE;

			m_Colors.Add(new ColorField(SystemColors.ControlText,m_SelectorPos,new System.Drawing.Rectangle(new System.Drawing.Point(X_OFFSET,Y_OFFSET),m_RectSize)));

			// A shorter step places the open button just below the system row: 138 + 19 = 157.
			Y_OFFSET += 19;

			m_SelectorPos.Y += 19;
			X_OFFSET = 5;
			m_SelectorPos.X = 1;

			m_OpenWellButtonSize.X = 2;
			m_OpenWellButtonSize.Y = Y_OFFSET;
		}

		/// <summary>
		/// Marks the first swatch whose ARGB value equals the preselected color, so equal values
		/// match even between system and preset colors; with no match nothing is marked.
		/// </summary>
		private void SetSelection()
		{
			foreach(ColorField cf in m_Colors)
			{
				if(cf.Color.ToArgb() == m_SelectedColor.ToArgb())
				{
					cf.IsHit = true;
					break;
				}
			}
		}

		/// <summary>
		/// Moves the keyboard highlight by value positions through the swatch list; -4 and 4 jump a
		/// row because each row holds four swatches. Stepping past the last swatch highlights the
		/// open button and stepping before the first highlights the top button: at index 22, Down
		/// gives 26 &gt; 23, and at index 1, Up gives -3. Any arrow pressed on a button returns to
		/// the remembered swatch, and with no swatch marked the first is marked.
		/// </summary>
		private void SetNewSelection(int value)
		{
			int max = m_Colors.Count;
			if(m_SelectedButton_MouseOver)
			{
				m_SelectedButton_MouseOver = false;
				// take recently clicked
				if(m_lastSelectedColor != null)
					m_lastSelectedColor.IsHit = true;
			}
			else if(m_OpenWellButton_MouseOver)
			{
				m_OpenWellButton_MouseOver = false;
				// take recently clicked
				if(m_lastSelectedColor != null)
					m_lastSelectedColor.IsHit = true;
			}
			else
			{
				bool found = false;
				for (int i = 0; i < m_Colors.Count; i++)
				{
					if(m_Colors[i].IsHit)
					{
						m_lastSelectedColor = m_Colors[i];
						int newIndex = i+value;
						if(newIndex > max-1)
						{
							m_OpenWellButton_MouseOver = true;
							m_Colors[i].IsHit = false;
							found = true;
							break;
						}
						else if(newIndex < 0)
						{
							m_SelectedButton_MouseOver = true;
							m_Colors[i].IsHit = false;
							found = true;
							break;
						}
						else
						{
							m_Colors[i].IsHit = false;
							m_Colors[i+value].IsHit = true;
							found = true;
							break;
						}
					}
				}
				if(!found)
					m_Colors[0].IsHit = true;
			}
			// redraw well
			this.Invalidate();
		}

		/// <summary>
		/// Draws the top button with its swatch and caption, then the swatches, the separator, the
		/// open button and a one-pixel frame; for both buttons the pressed state wins over hover.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint (e);
			
			// Capture is reasserted on every paint, except while disableCapture is set around the
			// color dialog, when it is released.
			if(!disableCapture)
				this.Capture = true;
			else
				this.Capture = false;

			System.Drawing.SolidBrush buttonSelectedHighlight = new System.Drawing.SolidBrush(m_PCT.ButtonSelectedHighlight);
			System.Drawing.SolidBrush buttonPressedHighlight = new System.Drawing.SolidBrush(m_PCT.ButtonPressedHighlight);
			System.Drawing.SolidBrush borderSolidBrush = new System.Drawing.SolidBrush(SystemColors.ControlText);

			System.Drawing.Pen borderPen = new System.Drawing.Pen(SystemColors.InactiveCaptionText);

			if(m_SelectedButton_MouseDown)
				e.Graphics.FillRectangle(buttonPressedHighlight,m_SelectedButtonSize);
			else if(m_SelectedButton_MouseOver)
				e.Graphics.FillRectangle(buttonSelectedHighlight,m_SelectedButtonSize);

			e.Graphics.DrawRectangle(borderPen,m_SelectedButtonSize);
		
			if(!m_SelectedColor.IsEmpty)
			{
				System.Drawing.SolidBrush sb = new System.Drawing.SolidBrush(m_SelectedColor);
				e.Graphics.FillRectangle(sb,new Rectangle(m_SelectedButtonSize.X+3,m_SelectedButtonSize.Y+4,14,14));
				sb.Dispose();
			}
			else
			{
				e.Graphics.DrawRectangle(System.Drawing.Pens.Black,new Rectangle(m_SelectedButtonSize.X+3,m_SelectedButtonSize.Y+4,14,14));
				e.Graphics.DrawString("?",m_Font,System.Drawing.Brushes.Gray,  new Point(m_SelectedButtonSize.X+5,m_SelectedButtonSize.Y+5));
			}

			e.Graphics.DrawString(Resources.COLORWELL_SELECTED,m_Font,borderSolidBrush,  new Point(m_SelectedButtonSize.X+20,m_SelectedButtonSize.Y+5));

			foreach(ColorField cf in m_Colors)
			{
				cf.Draw(e);
			}

			// The separator spans the form width less 8 pixels, starting 4 pixels from the left.
			e.Graphics.DrawLine(borderPen,m_LineStart,new Point(m_LineStart.X+this.Bounds.Width-8,m_LineStart.Y));

			if(m_OpenWellButton_MouseDown)
				e.Graphics.FillRectangle(buttonPressedHighlight,m_OpenWellButtonSize);
			else if(m_OpenWellButton_MouseOver)
				e.Graphics.FillRectangle(buttonSelectedHighlight,m_OpenWellButtonSize);

			e.Graphics.DrawRectangle(borderPen,m_OpenWellButtonSize);

			// Roughly centres the ellipsis: half the button width minus 4 pixels.
			e.Graphics.DrawString("...",m_Font,borderSolidBrush,  new Point(m_OpenWellButtonSize.X+m_OpenWellButtonSize.Width/2-4,m_OpenWellButtonSize.Y+7));

			// Width and height minus one keep the frame's right and bottom edges inside the client
			// area.
			e.Graphics.DrawRectangle(System.Drawing.Pens.Black,new Rectangle(this.ClientRectangle.X,this.ClientRectangle.Y,this.ClientRectangle.Width-1,this.ClientRectangle.Height-1));

			buttonSelectedHighlight.Dispose();
			buttonPressedHighlight.Dispose();
			borderPen.Dispose();
			borderSolidBrush.Dispose();
		}

		/// <summary>
		/// Opens the standard color dialog seeded with the current color and the shared custom
		/// colors. OK confirms the new color and closes the palette; on cancel the palette stays
		/// open. The custom colors are saved in either case.
		/// </summary>
		private void ShowColorDialog()
		{
			System.Windows.Forms.ColorDialog cd = new ColorDialog();
			cd.AllowFullOpen = true;
			cd.AnyColor = true;
			cd.FullOpen = true;
			cd.Color = m_SelectedColor;

            if (customColors != null)
                cd.CustomColors = customColors;
            

			if(cd.ShowDialog(m_Core) == DialogResult.OK)
			{
				m_SelectedColor = cd.Color;
				OnValueConfirmed(SelectedColor);				
				Close();
			}
            customColors = cd.CustomColors;
			cd.Dispose();
		}

		/// <summary>
		/// Releases are handled in priority order: outside the form, then the two buttons, then the
		/// swatches.
		/// </summary>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);

			// outside of bounds
			if(!this.Bounds.Contains(this.PointToScreen(e.Location)))
			{
				// Bounds is in screen coordinates for this top-level form, hence the conversion; a
				// release outside confirms the current color unchanged.
				Capture = false;
				OnValueConfirmed(SelectedColor);
				Close();
				return;
			}

			// inside
			if(m_OpenWellButtonSize.Contains(e.Location))
			{
				m_OpenWellButton_MouseDown = false;
				// disableCapture makes repaints release capture while the modal dialog runs.
				disableCapture = true;
				ShowColorDialog();
				disableCapture = false;
				return;
			}
			else if(m_SelectedButtonSize.Contains(e.Location))
			{
				m_SelectedButton_MouseDown = false;
				OnValueConfirmed(SelectedColor);
				Close();						
				return;
			}

			// Releasing on a swatch picks its color and closes the form; a release on a gap
			// between swatches only repaints.
			foreach(ColorField cf in m_Colors)
			{
				// found
				if(cf.QueryHit(e.Location))
				{
					m_SelectedColor = cf.Color;
					OnValueConfirmed(SelectedColor);
					Close();
					return;
				}
			}

			// invalidate
			this.Invalidate();
		}

		/// <summary>
		/// Raises ValueConfirmed only when a handler is attached.
		/// </summary>
		protected virtual void OnValueConfirmed(Color value)
		{
			if(ValueConfirmed != null)
				ValueConfirmed(value);
		}

		/// <summary>
		/// Leaving the form clears every swatch mark and both button states, so keyboard navigation
		/// then restarts at the first swatch.
		/// </summary>
		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			// un-hit marked fields
			foreach(ColorField cf in m_Colors)
			{
				cf.IsHit = false;
				m_SelectedButton_MouseOver = false;
				m_SelectedButton_MouseDown = false;
				m_OpenWellButton_MouseOver = false;
				m_OpenWellButton_MouseDown = false;
				this.Invalidate();
			}
		}

		/// <summary>
		/// The arrow keys move the highlight, Return acts on whatever is highlighted, and Escape
		/// closes the form without raising ValueConfirmed.
		/// </summary>
		protected override void OnKeyDown(System.Windows.Forms.KeyEventArgs e)
		{
			base.OnKeyDown (e);

			switch(e.KeyCode)
			{
				case System.Windows.Forms.Keys.Up:
					SetNewSelection(-4);
					break;
				case System.Windows.Forms.Keys.Down:
					SetNewSelection(4);
					break;
				case System.Windows.Forms.Keys.Left:
					SetNewSelection(-1);
					break;
				case System.Windows.Forms.Keys.Right:
					SetNewSelection(1);
					break;
				case System.Windows.Forms.Keys.Return:
					// press
					if(m_OpenWellButton_MouseOver)
					{
						m_OpenWellButton_MouseOver = false;
						m_OpenWellButton_MouseDown = true;
						this.Invalidate();
						// As for a click: OnPaint releases capture while the dialog runs.
						disableCapture = true;
						ShowColorDialog();
						disableCapture = false;
					}
					// press
					else if(m_SelectedButton_MouseOver)
					{
						m_SelectedButton_MouseOver = false;
						m_SelectedButton_MouseDown = true;
						OnValueConfirmed(SelectedColor);
						Close();						
					}
					// press
					else
					{
						// With no swatch marked this yields nothing, and Return has no effect.
						var keyColor = from col in m_Colors where col.IsHit select col;
						foreach (ColorField cf in keyColor)
						{
							m_SelectedColor = cf.Color;
							OnValueConfirmed(SelectedColor);
							Close();
							break;
						}
					}
					break;
				case System.Windows.Forms.Keys.Escape:
					Close();
					break;
			}
		}

		#region " Windows Form Designer generated code "

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The fixed 91 × 183 borderless size, pinned by equal minimum and maximum sizes, matches
		/// the layout that CreateColors computes.
		/// </summary>
		private void InitializeComponent()
		{
			SuspendLayout();
			// 
			// ColorWell
			// 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            BackColor = System.Drawing.SystemColors.Menu;
            ClientSize = new System.Drawing.Size(91, 183);
            DoubleBuffered = true;
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            MaximizeBox = false;
            MaximumSize = new System.Drawing.Size(91, 183);
            MinimizeBox = false;
            MinimumSize = new System.Drawing.Size(91, 183);
            Name = "ColorWell";
            ShowIcon = false;
            Text = "ColorWell";
            ResumeLayout(false);

		}
		#endregion
	}
}
