using System;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using torneTec.Visualization.PropertyGrid;

namespace PropertyGrid.Tests
{
	/// <summary>
	/// Shows an XGrid in a form under Xvfb and feeds it input the way Windows Forms does, by
	/// calling the protected On* handlers of the grid's Core.
	/// </summary>
	internal sealed class TestHost : IDisposable
	{
		public readonly Form Form = new Form();
		public readonly XGrid Grid = new XGrid();

		public TestHost(object selected, int width = 400, int height = 300)
		{
			Form.ClientSize = new Size(width, height);
			Grid.Dock = DockStyle.Fill;
			Form.Controls.Add(Grid);
			Grid.SelectedObject = selected;
			Form.Show();
			Application.DoEvents();
		}

		internal Core Core
		{
			get { return (Core)Grid.Controls[0]; }
		}

		public void Click(int x, int y)
		{
			MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, x, y, 0);
			Raise("OnMouseDown", e);
			Raise("OnMouseUp", e);
			Raise("OnMouseClick", e);
		}

		public void Key(Keys key)
		{
			Raise("OnKeyDown", new KeyEventArgs(key));
			Raise("OnKeyUp", new KeyEventArgs(key));
		}

		public void Raise(string handler, EventArgs e)
		{
			typeof(Control).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic, null, new Type[] { e.GetType() }, null).Invoke(Core, new object[] { e });
			Application.DoEvents();
		}

		public Bitmap Snapshot()
		{
			Bitmap bitmap = new Bitmap(Core.Width, Core.Height);
			Core.DrawToBitmap(bitmap, new Rectangle(0, 0, bitmap.Width, bitmap.Height));
			return bitmap;
		}

		public void Dispose()
		{
			Form.Dispose();
		}
	}

	/// <summary>
	/// Sets _NET_ACTIVE_WINDOW on the root window, as a window manager would; without it
	/// SendKeys under Xvfb finds no active window and sends nothing.
	/// </summary>
	internal static class X11Active
	{
		[DllImport("libX11.so.6")] static extern IntPtr XOpenDisplay(IntPtr name);
		[DllImport("libX11.so.6")] static extern IntPtr XDefaultRootWindow(IntPtr d);
		[DllImport("libX11.so.6")] static extern IntPtr XInternAtom(IntPtr d, string name, bool onlyIfExists);
		[DllImport("libX11.so.6")] static extern int XChangeProperty(IntPtr d, IntPtr w, IntPtr prop, IntPtr type, int format, int mode, ref IntPtr data, int n);
		[DllImport("libX11.so.6")] static extern int XSync(IntPtr d, bool discard);
		static IntPtr s_Display;

		public static void Set(IntPtr window)
		{
			if (s_Display == IntPtr.Zero) s_Display = XOpenDisplay(IntPtr.Zero);
			XChangeProperty(s_Display, XDefaultRootWindow(s_Display), XInternAtom(s_Display, "_NET_ACTIVE_WINDOW", false), (IntPtr)33, 32, 0, ref window, 1);
			XSync(s_Display, false);
		}
	}
}
