using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace torneTec.Visualization.PropertyGrid
{
	/// <summary>
	/// Draws a Square for the Color Editor
	/// </summary>
	public class ColorField
	{
		private Color m_Color;
		private Rectangle m_SelectionRectangle;
		private Rectangle m_Bounds;
		private bool m_IsHit;

		/// <summary>
		/// creates a new instance of ColorField
		/// </summary>
		public ColorField(Color color, Point seletcorPos, Rectangle Bounds)
		{			
			m_Color = color;
			m_Bounds = Bounds;
			// The selection square is a fixed 22x22 and does not depend on Bounds. Hits are tested
			// against this square and not against the swatch.
			m_SelectionRectangle = new Rectangle(seletcorPos, new Size(22, 22));
		}

		
		/// <summary>
		/// Renders the Color Field
		/// </summary>
		/// <param name="e">mousevents of the parent</param>
		public void Draw(PaintEventArgs e)
		{
			if (m_IsHit)
			{
				// The highlight is painted first, so the swatch drawn afterwards sits on top of
				// it.
				LinearGradientBrush brush = new LinearGradientBrush(
					m_SelectionRectangle,
					Color.FromArgb(100, Color.OrangeRed),
					Color.FromArgb(60,Color.Moccasin),
					LinearGradientMode.Vertical
					);
				brush.SetSigmaBellShape(0.5f, 1.0f);
				e.Graphics.FillRectangle(brush, m_SelectionRectangle);
				brush.Dispose();
			}
			SolidBrush sBrush = new SolidBrush(this.m_Color);
			e.Graphics.FillRectangle(sBrush, m_Bounds);
			sBrush.Dispose();
			Pen grayPen = new Pen(Color.Gray);
			Pen blackPen = new Pen(Color.Black);
			// Gray top and left edges with black bottom and right edges give a sunken bevel. The
			// -1 keeps the lines inside the swatch.
			e.Graphics.DrawLine(grayPen, new Point(m_Bounds.X, m_Bounds.Y), new Point(m_Bounds.X + m_Bounds.Width - 1, m_Bounds.Y));
			e.Graphics.DrawLine(grayPen, new Point(m_Bounds.X, m_Bounds.Y), new Point(m_Bounds.X, m_Bounds.Y + m_Bounds.Height - 1));
			e.Graphics.DrawLine(blackPen, new Point(m_Bounds.X + m_Bounds.Width - 1, m_Bounds.Y), new Point(m_Bounds.X + m_Bounds.Width - 1, m_Bounds.Y + m_Bounds.Height - 1));
			e.Graphics.DrawLine(blackPen, new Point(m_Bounds.X , m_Bounds.Y + m_Bounds.Height - 1), new Point(m_Bounds.X + m_Bounds.Width - 1, m_Bounds.Y + m_Bounds.Height - 1));
			grayPen.Dispose();
			blackPen.Dispose();
		}

		/// <summary>
		/// returns if the field is hit by the mouse
		/// </summary>
		/// <param name="location">mouselocation</param>
		/// <returns>has been hit?</returns>
		public bool QueryHit(Point location)
		{
			// Each query also updates IsHit, so calling this on every field leaves only the hit
			// field highlighted on the next Draw.
			bool hasHit = false;
			if (m_SelectionRectangle.Contains(location))
			{
				hasHit = true;
				m_IsHit = true;
			}
			else
			{
				m_IsHit = false;
			}
			return hasHit;
		}

		/// <summary>
		/// Gets the Szene Color
		/// </summary>
		public Color Color
		{
			get
			{
				return m_Color;
			}
			set
			{
				m_Color = value;
			}
		}

		/// <summary>
		/// Gets the Bounds of this Color Field
		/// </summary>
		public Rectangle Bounds
		{
			get
			{
				return m_Bounds;
			}
		}

		/// <summary>
		/// Gets Sets if the Field is hit
		/// </summary>
		public bool IsHit
		{
			get
			{
				return m_IsHit;
			}
			set
			{
				m_IsHit = value;
			}
		}
	}
}
