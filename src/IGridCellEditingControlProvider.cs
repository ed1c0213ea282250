using System.Windows.Forms;

namespace torneTec.Visualization.PropertyGrid
{
	/// <summary>
	/// An edit control set with <see cref="EditControlCellAttribute"/> that the grid configures and
	/// tells when to write.
	/// </summary>
	public interface IGridCellEditingControlProvider
	{
		/// <summary>
		/// Sets the property being edited.
		/// </summary>
		IPropertyHolder PropertyHolder { set; }

		/// <summary>
		/// Sets the control that hosts the grid.
		/// </summary>
		Control PropertyGridContainer { set; }

		/// <summary>
		/// Gives the focus to the control that edits.
		/// </summary>
		void FocusEditControl();

		/// <summary>
		/// Shows the property value again, dropping the edit.
		/// </summary>
		void ResetValue();

		/// <summary>
		/// Writes the edited value to the property.
		/// </summary>
		void WriteValue();
	}
}
