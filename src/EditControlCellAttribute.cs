using System;

namespace torneTec.Visualization.PropertyGrid
{
	/// <summary>
	/// Edits the value with a control of the given type, created with its parameterless constructor; it may
	/// implement <see cref="IGridCellEditingControlProvider"/>.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Class, AllowMultiple = false)]
	public class EditControlCellAttribute : Attribute
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="EditControlCellAttribute"/> class.
		/// </summary>
		/// <param name="editCellType">A type derived from <see cref="System.Windows.Forms.Control"/>.</param>
		public EditControlCellAttribute(Type editCellType)
		{
			EditCellType = editCellType;
		}

		/// <summary>
		/// Gets the type of the edit control.
		/// </summary>
		public Type EditCellType { get; private set; }
	}
}
