using System;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace torneTec.Visualization.PropertyGrid
{
	/// <summary>
	/// Service provider handed to a UITypeEditor. Its only service is itself, an editor service
	/// that drops controls down in the given PopUpContainer under the owner control and shows
	/// dialogs owned by that control.
	/// </summary>
	internal class ExtendetServiceProvider : IServiceProvider, IWindowsFormsEditorService
	{
		private PopUpContainer m_PopUpContainer;
		private Control m_Owner;

		public ExtendetServiceProvider(PopUpContainer popUpContainer, Control owner)
		{
			m_PopUpContainer = popUpContainer;
			m_Owner = owner;
		}

		public object GetService(Type serviceType)
		{
			return (serviceType == typeof(IWindowsFormsEditorService)) ? this : null;
		}

		/// <summary>
		/// Shows the control under the owner and returns only after CloseDropDown, or after the
		/// container hid itself (deactivation or a mouse press outside).
		/// </summary>
		public void DropDownControl(Control control)
		{
			m_PopUpContainer.Show(control, m_Owner.RectangleToScreen(m_Owner.ClientRectangle));
			while (m_PopUpContainer.Visible)
			{
				Application.DoEvents();
				Thread.Sleep(10);
			}
			m_PopUpContainer.Close();
		}

		public void CloseDropDown()
		{
			m_PopUpContainer.Close();
		}

		public DialogResult ShowDialog(Form dialog)
		{
			return dialog.ShowDialog(m_Owner);
		}
	}
}
