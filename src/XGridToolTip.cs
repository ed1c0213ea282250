using System;
using System.Drawing;
using System.Windows.Forms;

namespace torneTec.Visualization.PropertyGrid
{
	/// <summary>
	/// Summary description for XGridToolTip.
	/// </summary>
	internal sealed class XGridToolTip
	{
		private ToolTip	m_ToolTip;

		/// <summary>
		/// Last point and text are static, so they are shared by every tooltip instance in the
		/// process.
		/// </summary>
		private static Point	s_Point = Point.Empty;
		private static string	s_Text = String.Empty;

		public XGridToolTip ()
		{
			m_ToolTip = new ToolTip ();
			m_ToolTip.UseAnimation = false;
			m_ToolTip.UseFading = false;
		}

		internal void SetToolTip (Control control, string caption, Point point)
		{
		}

        private delegate void ShowToolTipHandler (string text, IWin32Window window, Point point);

		/// <summary>
		/// Expects an object[] of {text, control, point}, the same order as ToolTip.Show(string,
		/// IWin32Window, Point).
		/// </summary>
		private void ShowToolTip (object state)
		{
			if ((state is Array) == true)
			{
				object[] arr = (object[])state;
				if (arr.Length == 3)
				{
					Control c = arr[1] as Control;
					string t = arr[0] as string;
					Point p = (Point)arr[2];
					// Shows only when point and text still equal the last stored, non-empty ones
					// and the control is visible.
					if ((s_Point == p) && (s_Point != Point.Empty) &&
						(s_Text == t) && (s_Text != String.Empty) &&
						(c != null) && c.Visible)
					{
                        // Show runs through Invoke because this callback may run off the UI
                        // thread.
                        c.Invoke(new ShowToolTipHandler(m_ToolTip.Show), (object[])state);
					}
				}
			}
		}

		internal void RemoveAll ()
		{
			m_ToolTip.RemoveAll ();
		}
	}
}
