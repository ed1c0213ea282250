using System;
using System.Runtime.InteropServices;

namespace torneTec.Visualization.PropertyGrid
{
    /// <summary>
    /// Win32 text drawing used by XGridRenderer. Off Windows, torneTec.Visualization.PropertyGrid.dll.config
    /// maps gdi32.dll and user32.dll to the stand-in built from stubs/gdi32.
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// Win32 RECT: left, top, right and bottom edges.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;

            public static RECT FromRectangle(int x, int y, int width, int height)
            {
                RECT rect;
                rect.left = x;
                rect.top = y;
                rect.right = x + width;
                rect.bottom = y + height;
                return rect;
            }
        }

        [DllImport("gdi32.dll")]
        public static extern int SetTextColor(HandleRef hdc, int crColor);

        [DllImport("gdi32.dll")]
        public static extern int SetBkColor(HandleRef hdc, int crColor);

        [DllImport("gdi32.dll")]
        public static extern IntPtr SelectObject(HandleRef hdc, HandleRef hObject);

        [DllImport("user32.dll", EntryPoint = "DrawTextW", CharSet = CharSet.Unicode)]
        public static extern int DrawText(HandleRef hdc, string text, int count, ref RECT rect, int format);

        /// <summary>
        /// Draws the whole text.
        /// </summary>
        public static int DrawText(HandleRef hdc, string text, ref RECT rect, int format)
        {
            return DrawText(hdc, text, text.Length, ref rect, format);
        }

        /// <summary>
        /// Converts an ARGB value (Color.ToArgb) to a COLORREF, 0x00BBGGRR.
        /// </summary>
        public static int RGBToColorRef(int argb)
        {
            return ((argb & 0xFF) << 16) | (argb & 0xFF00) | ((argb >> 16) & 0xFF);
        }
    }
}
