using System;
using System.Drawing;
using System.Windows.Forms;

namespace torneTec.Visualization.PropertyGrid
{
	/// <summary>
	/// Borderless window that hosts a drop-down control under a grid cell. It stays reusable:
	/// Close only hides it and takes the content out. It hides itself on a mouse press outside
	/// it or when it loses activation, but not for its owned windows (nested drop-downs and
	/// dialogs); whoever waits for it to hide then calls Close.
	/// </summary>
	internal class PopUpContainer : Form, IMessageFilter
	{
		private const int WM_NCLBUTTONDOWN = 0xA1;
		private const int WM_LBUTTONDOWN = 0x201;
		private const int WM_RBUTTONDOWN = 0x204;
		private const int WM_MBUTTONDOWN = 0x207;

		private Control m_Owner;
		private Control m_Content;

		/// <summary>
		/// The owner control only gives the window to stay above; the position comes from Show.
		/// </summary>
		public PopUpContainer(Control owner)
		{
			m_Owner = owner;
			FormBorderStyle = FormBorderStyle.None;
			StartPosition = FormStartPosition.Manual;
			ShowInTaskbar = false;
			// One pixel around the content is left for the frame drawn in OnPaint.
			Padding = new Padding(1);
		}

		/// <summary>
		/// Shows content below screenCell (screen coordinates), at least as wide as the cell. It
		/// is kept in the working area and goes above the cell when there is no room below.
		/// </summary>
		public void Show(Control content, Rectangle screenCell)
		{
			Close();
			m_Content = content;
			ClientSize = new Size(Math.Max(content.Width, screenCell.Width) + 2, content.Height + 2);
			content.Dock = DockStyle.Fill;
			Controls.Add(content);

			Rectangle area = Screen.GetWorkingArea(screenCell);
			int x = Math.Max(area.X, Math.Min(screenCell.X, area.Right - Width));
			int y = (screenCell.Bottom + Height <= area.Bottom) ? screenCell.Bottom : Math.Max(area.Y, screenCell.Y - Height);
			Location = new Point(x, y);

			Form ownerForm = m_Owner.FindForm();
			if (ownerForm != null && ownerForm != this)
			{
				Owner = ownerForm;
			}
			Application.AddMessageFilter(this);
			Show();
			Activate();
			content.Focus();
		}

		/// <summary>
		/// Hides the window and removes the content; the window itself stays usable.
		/// </summary>
		public new void Close()
		{
			Application.RemoveMessageFilter(this);
			Hide();
			if (m_Content != null)
			{
				Controls.Remove(m_Content);
				m_Content = null;
			}
		}

		/// <summary>
		/// Window managers that do not activate windows (X11 without one) give no Deactivate,
		/// so a mouse press outside is watched as well. The press itself is passed on. It only
		/// hides: removing a filter while the filters run would skip the next one (a nested
		/// popup's) under Mono.
		/// </summary>
		public bool PreFilterMessage(ref Message m)
		{
			if (m.Msg == WM_LBUTTONDOWN || m.Msg == WM_RBUTTONDOWN || m.Msg == WM_MBUTTONDOWN || m.Msg == WM_NCLBUTTONDOWN)
			{
				Control target = Control.FromChildHandle(m.HWnd);
				if (!IsOwnWindow((target == null) ? null : target.FindForm()))
				{
					Hide();
				}
			}
			return false;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			ControlPaint.DrawBorder(e.Graphics, ClientRectangle, SystemColors.WindowFrame, ButtonBorderStyle.Solid);
		}

		protected override void OnDeactivate(EventArgs e)
		{
			base.OnDeactivate(e);
			foreach (Form form in OwnedForms)
			{
				if (form.Visible)
				{
					return;
				}
			}
			Hide();
		}

		/// <summary>
		/// True for this window and the windows it owns, directly or through others.
		/// </summary>
		private bool IsOwnWindow(Form form)
		{
			while (form != null && form != this)
			{
				form = form.Owner;
			}
			return (form != null);
		}
	}
}
