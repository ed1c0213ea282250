/*
 * Paint helpers for grid chrome: gradient borders and category headers, the tree expand glyph,
 * colour swatches, and a text routine that draws through native GDI DrawText with a font handle.
 * Category headers combine Draw3DBackground with DrawGlyph. Themed drawing is used when visual
 * styles are on; otherwise a classic box with plus or minus is drawn.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace torneTec.Visualization.PropertyGrid
{
    public static partial class XGridRenderer
    {
        public static void DrawLeftBorder(Graphics g, Rectangle r)
        {
            // A gradient brush cannot be built over an empty rectangle, so zero-size areas are
            // skipped.
            if (r.Height != 0 && r.Width != 0)
                using (LinearGradientBrush brush = new LinearGradientBrush(r, PropertyGridColorManager.ColorTable.ToolStripGradientEnd, PropertyGridColorManager.ColorTable.ToolStripGradientBegin, 0f, false))
                {
                    // Angle 0 makes a horizontal gradient, and TileFlipX mirrors it wherever the
                    // fill extends beyond the brush rectangle.
                    brush.WrapMode = WrapMode.TileFlipX;
                    g.FillRectangle(brush, r);
                }
        }
        public static void DrawCategoryBackground(Graphics g, Rectangle r, bool selected, bool expanded)
        {
            Draw3DBackground(g, r, selected);
            // The 12-pixel glyph sits 4 pixels in and is centred vertically. A height of 20 gives
            // Y + 10 - 6 = Y + 4.
            Rectangle glyphBounds = new Rectangle(r.X + 4, r.Y + (r.Height / 2) - 6, 12, 12);
            DrawGlyph(g, glyphBounds, expanded, false);
        }
        public static void Draw3DBackground(Graphics g, Rectangle r, bool selected)
        {
            // The brush rectangle is one pixel larger on each side than the filled area, so the
            // gradient's end colours lie just outside the fill.
            r.Inflate(new Size(1, 1));
            LinearGradientBrush lgb = new LinearGradientBrush(r, PropertyGridColorManager.ColorTable.ToolStripGradientBegin, PropertyGridColorManager.ColorTable.ToolStripGradientEnd, 90, true);
            r.Inflate(new Size(-1, -1));
            g.FillRectangle(lgb, r);
            if (selected)
            {
                Rectangle borderBounds = r;
                borderBounds.Height -= 1;
                ControlPaint.DrawBorder(g, borderBounds, Color.Black, ButtonBorderStyle.Dashed);
            }
            lgb.Dispose();
        }
        public static void DrawGlyph(Graphics g, Rectangle r, bool expand, bool selected)
        {
            if (r.Width == 0 || r.Height == 0) return;
            Point pt = new Point(r.X + r.Width / 2, r.Y + r.Height / 2);
            if (Application.RenderWithVisualStyles)
            {
                VisualStyleRenderer vsr = new VisualStyleRenderer(VisualStyleElement.TreeView.Glyph.Closed);
                if (expand) vsr.SetParameters(VisualStyleElement.TreeView.Glyph.Opened);
                vsr.DrawBackground(g, r);
            }
            else
            {
                // The classic glyph shrinks the box by 2 on each side and draws a minus, adding
                // the vertical stroke only when collapsed. A 12 by 12 glyph at (4, 4) has centre
                // (10, 10), an 8 by 8 box from (6, 6), and a minus from X 8 to 12.
                r.Inflate(new Size(-2, -2));
                g.DrawRectangle(SystemPens.ControlDark, r);
                if (selected)
                    g.DrawLine(SystemPens.HighlightText, pt.X - 2, pt.Y, pt.X + 2, pt.Y);
                else
                    g.DrawLine(SystemPens.ControlText, pt.X - 2, pt.Y, pt.X + 2, pt.Y);
                if (!expand)
                {
                    if (selected)
                        g.DrawLine(SystemPens.HighlightText, pt.X, pt.Y - 2, pt.X, pt.Y + 2);
                    else
                        g.DrawLine(SystemPens.ControlText, pt.X, pt.Y - 2, pt.X, pt.Y + 2);
                }
            }
        }
        public static void DrawColorRectangle(Graphics g, Rectangle r, Color color, Boolean isDisabled)
        {
            // A disabled swatch is only a dotted gray outline. An enabled one is a diagonal
            // gradient between the colour and the window colour, outlined in solid gray.
            if (isDisabled)
            {
                Pen p = new Pen(Color.Gray);
                p.DashStyle = DashStyle.Dot;
                g.DrawRectangle(p, r);
                p.Dispose();
            }
            else
            {
                LinearGradientBrush lgb = new LinearGradientBrush(r, color, SystemColors.Window, LinearGradientMode.ForwardDiagonal);
                // Blend factors 1.0, 0.7, 0.2 and 0.0 sit at 0, 20, 30 and 100 percent, so most of
                // the colour change happens in the first third and the rest changes slowly.
                lgb.Blend = new Blend() { Factors = new float[] { 1.0f, 0.7f, 0.2f, 0.0f }, Positions = new float[] { 0.0f, 0.2f, 0.3f, 1.0f } };
                g.FillRectangle(lgb, r);
                lgb.Dispose();
            }
            if (!isDisabled) g.DrawRectangle(Pens.Gray, r);
        }
        public static void DrawColorRectangle(Graphics g, Rectangle r, Color color)
        {
            DrawColorRectangle(g, r, color, false);
        }
        /// <summary>
        /// Draws native text: the rectangle is moved 3 pixels right and 1 down, and the font is a
        /// GDI handle selected into the device context.
        /// </summary>
        public static void DrawString(Graphics g, Rectangle rec, string text, Color foregroundColor, Color backgroundColor, IntPtr font)
        {
            // position
            rec.Y += 1; rec.X += 3;

            // create RECT structure
            NativeMethods.RECT r = NativeMethods.RECT.FromRectangle(rec.X, rec.Y, rec.Width, rec.Height);

            // While the HDC is held, the Graphics cannot be used for other drawing, so every GDI
            // call here comes before ReleaseHdcInternal.
            IntPtr hdc = g.GetHdc();
            NativeMethods.SetTextColor(new HandleRef(g, hdc), NativeMethods.RGBToColorRef(foregroundColor.ToArgb()));
            NativeMethods.SetBkColor(new HandleRef(g, hdc), NativeMethods.RGBToColorRef(backgroundColor.ToArgb()));
            NativeMethods.SelectObject(new HandleRef(g, hdc), new HandleRef(null, font));
            if (text != null && g != null)
            {
                // DT_LEFT | DT_VCENTER | DT_SINGLELINE | DT_NOPREFIX | DT_EDITCONTROL
                NativeMethods.DrawText(new HandleRef(g, hdc), text, ref r, 0x2824);
            }
            g.ReleaseHdcInternal(hdc);
        }
    }
}
