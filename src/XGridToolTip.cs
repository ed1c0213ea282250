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
		private System.Threading.Timer	m_Timer;
		private Control	m_Control;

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

		/// <summary>
		/// Shows the caption after the tooltip's initial delay, unless another tooltip was set or
		/// all were removed meanwhile.
		/// </summary>
		internal void SetToolTip (Control control, string caption, Point point)
		{
			s_Point = point;
			s_Text = caption;
			m_Control = control;
			if (m_Timer != null)
				m_Timer.Dispose ();
			m_Timer = new System.Threading.Timer (ShowToolTip, new object[] { s_Text, control, point }, m_ToolTip.InitialDelay, System.Threading.Timeout.Infinite);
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

		/// <summary>
		/// Hides the shown tooltip too: under Mono RemoveAll leaves a tooltip shown by Show up.
		/// </summary>
		internal void RemoveAll ()
		{
			s_Text = String.Empty;
			if (m_Control != null)
				m_ToolTip.Hide (m_Control);
			m_ToolTip.RemoveAll ();
		}
	}
}
