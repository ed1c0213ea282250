/*
 * A property-grid value cell for Color properties that draws a swatch with a drop-down triangle
 * and opens a ColorWell palette under the cell on a click or on Return. ShowColorDialog builds the
 * palette, fits it on screen and shows it modally. Any confirmed non-empty color is written back
 * to Property.Value, and then the palette is torn down.
 */
using System.Windows.Forms;
using System;
using System.Drawing;

namespace torneTec.Visualization.PropertyGrid
{
	internal class ValueItemColor : ValueItem
	{
		private Color m_SelectedColor = System.Drawing.Color.Gray;

		/// <summary>
		/// Non-null only while a palette is open, which stops a second one from opening.
		/// </summary>
		private ColorWell m_ColorWell;

        public override void Draw(System.Windows.Forms.PaintEventArgs e)
        {
            // draw rectangle (=cell)
            DrawBackground(e, this.Bounds);

            bool isReadOnly = Property.IsReadOnly;
            // The swatch area is 19 pixels wide. The triangle sits to its right, spanning Bounds.X
            // + 24 to Bounds.X + 29 at Bounds.Y + 6, with its tip at Bounds.X + 26, Bounds.Y + 9.
            System.Drawing.Rectangle selected = new System.Drawing.Rectangle(Bounds.X + 2, Bounds.Y + 1, 19, Bounds.Height - 3);
            System.Drawing.Point[] triangle
                = new System.Drawing.Point[3] { new System.Drawing.Point(selected.X + selected.Width + 3, selected.Y + 5),
                                                new System.Drawing.Point(selected.X + selected.Width + 8, selected.Y + 5),
                                                new System.Drawing.Point(selected.X + selected.Width + 5, selected.Y +  8)};

            // draw rectangle
            if (Property.PropertyType == typeof(System.Drawing.Color))
            {
                // Dirty takes precedence over the value, and a clean null value draws no swatch at
                // all.
                if (Property.IsDirty)
                {
                    // white    ..... invalid
                    XGridRenderer.DrawColorRectangle(e.Graphics, selected, System.Drawing.Color.White, isReadOnly);
                    // only draw, if not read only
                    if (!isReadOnly)
                    {
                        // draw ? in white box
                        e.Graphics.DrawString("?", this.Core.Font, System.Drawing.Brushes.Gray, new System.Drawing.Point(selected.X + 4, selected.Y + 1));
                    }

                }
                else if (Property.Value != null)
                {
                    System.Drawing.Color rgbValue = (System.Drawing.Color)Property.Value;
                    XGridRenderer.DrawColorRectangle(e.Graphics, selected, rgbValue, isReadOnly);
                }

                System.Drawing.Pen borderPen = null;

                // draw read only triangle
                if (isReadOnly)
                {
                    borderPen = new System.Drawing.Pen(System.Drawing.Brushes.Gray);
                    borderPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;

                    e.Graphics.DrawLine(borderPen, triangle[0], triangle[1]);
                    e.Graphics.DrawLine(borderPen, triangle[1], triangle[2]);
                    e.Graphics.DrawLine(borderPen, triangle[2], triangle[0]);

                }
                else
                {
                    borderPen = new System.Drawing.Pen(System.Drawing.SystemColors.ControlText);
                    // fill triangle
                    e.Graphics.FillPolygon(System.Drawing.Brushes.Gray, triangle);
                }


                borderPen.Dispose();
            }
        }

		/// <summary>
		/// No text editor: this cell is edited only through the palette.
		/// </summary>
		public override bool NeedEditControl
		{
			get
			{
				return false;
			}
		}

		public override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
		{
			base.OnMouseUp(e);
			// A click opens the palette only for a valid property, while Return does not check
			// IsValid.
			if(Property.IsValid)
				ShowColorDialog();
		}

		public override void OnKeyDown(System.Windows.Forms.KeyEventArgs e)
		{
			base.OnKeyDown (e);
			if(e.KeyCode == System.Windows.Forms.Keys.Return)
			{
				ShowColorDialog();
				e.Handled = true;
			}			
		}

		private void ShowColorDialog()
		{
			// Read-only properties never open a palette; a null value opens it with Color.Empty,
			// which the palette shows as a question mark.
			if(m_ColorWell == null && !Property.IsReadOnly)
			{
				Color c;
				if(Property.Value == null)
					c = Color.Empty;
				else
					c = (Color)Property.Value;

				m_ColorWell = new ColorWell(c,this.Core);
				m_ColorWell.ValueConfirmed += new ValueConfirmedEventHandler(m_ColorWell_ValueConfirmed);

				// Places the palette one pixel below the cell, turning cell coordinates into
				// desktop coordinates through the grid's desktop position.
				System.Drawing.Point p = Core.DesktopPosition;
				p.X += this.Bounds.Location.X;
				p.Y += this.Bounds.Location.Y + this.Bounds.Height+1;

				m_ColorWell.Location = GetOptimalPosition(p,m_ColorWell.Bounds.Size);
				// ShowDialog blocks until the palette closes, so the handler is detached, the
				// palette disposed and the field cleared only after it is gone.
				m_ColorWell.ShowDialog(Core.ParentGrid);

				m_ColorWell.ValueConfirmed -= new ValueConfirmedEventHandler(m_ColorWell_ValueConfirmed);
				m_ColorWell.Dispose();
				m_ColorWell = null;
			}
		}

		private void m_ColorWell_ValueConfirmed(Color value)
		{
			// Color.Empty is ignored, so closing the palette by clicking outside while the value
			// is null writes nothing.
			if(value != Color.Empty)
				Property.Value = value;
		}

		/// <summary>
		/// Shifts the rectangle to fit the working area of the screen that contains position. For
		/// example, with a working area from x = 0 to 1920, x = 1900 with width 91 becomes 1829.
		/// Left and top are clamped last, so they win when the palette is larger than the area.
		/// </summary>
		private System.Drawing.Point GetOptimalPosition(System.Drawing.Point position,System.Drawing.Size size)
		{
			Rectangle visibleScreen = Screen.GetWorkingArea(position);
            
			Rectangle r  = new Rectangle(position,size);
                        
			r.X = Math.Min(r.X + r.Width, visibleScreen.X + visibleScreen.Width) - r.Width;
			r.X = Math.Max(r.X,visibleScreen.X);
			r.Y = Math.Min(r.Y + r.Height, visibleScreen.Y + visibleScreen.Height) - r.Height;
			r.Y = Math.Max(r.Y,visibleScreen.Y);

			return r.Location;
		}

		public override BasePropertyHolder Property
		{
			set
			{
				// The comparer is attached before the base setter runs, so value must not be null.
				value.CustomComparer = new ColorComparer();
				base.Property = value;
			}
		}
	}
}
