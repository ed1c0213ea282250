/*
 * DrawString overloads that draw text with TextRenderer; they differ only in which font,
 * background colour and format flags they accept. When a parameter is omitted, the font defaults
 * to SystemFonts.DefaultFont and the flags to VerticalCenter alone. Text is therefore centred
 * vertically in the rectangle and left-aligned, and it may wrap unless SingleLine is chosen.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace torneTec.Visualization.PropertyGrid
{
    public static partial class XGridRenderer
    {
        public static void DrawString(Graphics g, Rectangle r, string text, Color foreColor, Color backColor)
        {
            TextFormatFlags textFormatFlags = TextFormatFlags.VerticalCenter;
            TextRenderer.DrawText(g, text, SystemFonts.DefaultFont, r, foreColor, backColor, textFormatFlags);
        }


        /// <summary>
        /// The caller's flags are used unchanged; VerticalCenter is not added.
        /// </summary>
        public static void DrawString(Graphics g, Rectangle r, string text, Color foreColor, Color backColor, Font font, TextFormatFlags flags)
        {
            TextRenderer.DrawText(g, text, font, r, foreColor, backColor, flags);
        }

        public static void DrawString(Graphics g, Rectangle r, string text, Color foreColor, Color backColor, bool wordWrap)
        {
            TextFormatFlags textFormatFlags = TextFormatFlags.VerticalCenter;
            if (wordWrap == true)
            {
                // With word wrap, text breaks at words, drops padding and ends overflowing text
                // with an ellipsis; without it, text stays on one line.
                textFormatFlags |= TextFormatFlags.WordBreak | TextFormatFlags.NoPadding | TextFormatFlags.EndEllipsis;
            }
            else
            {
                textFormatFlags |= TextFormatFlags.SingleLine;
            }
            TextRenderer.DrawText(g, text, SystemFonts.DefaultFont, r, foreColor, backColor, textFormatFlags);
        }

        public static void DrawString(Graphics g, Rectangle r, string text, Color foreColor, Font font)
        {
            TextFormatFlags textFormatFlags = TextFormatFlags.VerticalCenter;
            // No background colour is passed, so the text is drawn over whatever is already
            // painted there.
            TextRenderer.DrawText(g, text, font, r, foreColor, textFormatFlags);
        }

        public static void DrawString(Graphics g, Rectangle r, string text, Color foreColor, Color backColor, TextFormatFlags textFormat)
        {
            TextRenderer.DrawText(g, text, SystemFonts.DefaultFont, r, foreColor, backColor, textFormat);
        }

        public static void DrawString(Graphics g, Rectangle r, string text, Color foreColor, Color backColor, Font font)
        {
            TextFormatFlags textFormatFlags = TextFormatFlags.VerticalCenter;
            TextRenderer.DrawText(g, text, font, r, foreColor, backColor, textFormatFlags);
        }

        public static void DrawString(Graphics g, Rectangle r, string text, Color foreColor, Color backColor, bool wordWrap, Font font)
        {
            TextFormatFlags textFormatFlags = TextFormatFlags.VerticalCenter;
            if (wordWrap == true)
            {
                textFormatFlags |= TextFormatFlags.WordBreak | TextFormatFlags.NoPadding | TextFormatFlags.EndEllipsis;
            }
            else
            {
                textFormatFlags |= TextFormatFlags.SingleLine;
            }
            TextRenderer.DrawText(g, text, font, r, foreColor, backColor, textFormatFlags);
        }

        public static void DrawString(Graphics g, Rectangle r, string text, Color foreColor, Color backColor, TextFormatFlags textFormat, Font font)
        {
            TextRenderer.DrawText(g, text, font, r, foreColor, backColor, textFormat);
        }

        public static void DrawString(Graphics g, Rectangle r, string text, Color foreColor, Color backColor, Font font, Point p)
        {
            // Draws from a point instead of a rectangle, with the text formatted as a TextBox
            // control would format it.
            TextFormatFlags textFormatFlags = TextFormatFlags.VerticalCenter | TextFormatFlags.TextBoxControl;
            TextRenderer.DrawText(g, text, font, p, foreColor, backColor, textFormatFlags);
        }
    }
}
