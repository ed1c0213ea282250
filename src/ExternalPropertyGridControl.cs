using System;
using System.Drawing;
using System.Windows.Forms;
using torneTec.Common.UndoService;

namespace torneTec.Visualization.PropertyGrid
{
	/// <summary>
	/// Dialog with a docked XGrid that edits a value of the parent grid on its own. Help requests
	/// of its grid are raised again as its own HelpRequest event.
	/// </summary>
	internal class ExternalPropertyGridControl : Form
	{
		private XGrid m_Grid;

		public event EventHandler<HelpRequestEventArgs> HelpRequest;

		public ExternalPropertyGridControl()
		{
			m_Grid = new XGrid();
			m_Grid.Dock = DockStyle.Fill;
			m_Grid.HelpRequest += new EventHandler<HelpRequestEventArgs>(Grid_HelpRequest);
			Controls.Add(m_Grid);
			ClientSize = new Size(350, 450);
			FormBorderStyle = FormBorderStyle.SizableToolWindow;
			StartPosition = FormStartPosition.CenterParent;
			ShowInTaskbar = false;
		}

		public void ConfigureSingleObject(object selectedObject, IUndoStack undoStack, string title)
		{
			ConfigureGrid(undoStack, title);
			m_Grid.SelectedObject = selectedObject;
		}

		public void ConfigureMultipleObjects(object[] selectedObjects, IUndoStack undoStack, string title)
		{
			ConfigureGrid(undoStack, title);
			m_Grid.SelectedObjects = selectedObjects;
		}

		/// <summary>
		/// A grid given an undo stack records its changes there.
		/// </summary>
		private void ConfigureGrid(IUndoStack undoStack, string title)
		{
			Text = title;
			m_Grid.UndoStack = undoStack;
			m_Grid.UndoStackEnabled = (undoStack != null);
		}

		private void Grid_HelpRequest(object sender, HelpRequestEventArgs e)
		{
			if (HelpRequest != null)
			{
				HelpRequest(this, e);
			}
		}
	}
}
