using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms.Design;

namespace torneTec.Visualization.PropertyGrid
{
	/// <summary>
	/// Drop-down editor for properties marked with ExtendedPropertyGridAttribute: an embedded
	/// XGrid edits the value of every reflected object in place, sharing the holder's undo stack.
	/// </summary>
	internal class PropertyGridExtendeUITypeEditor : UITypeEditor
	{
		private static readonly Size GRID_SIZE = new Size(250, 250);

		private BasePropertyHolder m_PropertyHolder;

		/// <summary>
		/// Public, because the holder creates it through Activator.CreateInstance.
		/// </summary>
		public PropertyGridExtendeUITypeEditor(BasePropertyHolder propertyHolder)
		{
			m_PropertyHolder = propertyHolder;
		}

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;
		}

		/// <summary>
		/// Returns the edited object for a single selection, so an edited struct is written back;
		/// with several objects they are edited in place and the given value is returned.
		/// </summary>
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			IWindowsFormsEditorService editorService = (provider == null) ? null : provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
			if (editorService == null)
			{
				return value;
			}
			object[] values = new object[m_PropertyHolder.ReflectedObjects.Length];
			for (int i = 0; i < values.Length; i++)
			{
				values[i] = m_PropertyHolder.GetSingleValue(i);
			}
			using (XGrid grid = new XGrid())
			{
				grid.Size = GRID_SIZE;
				grid.UndoStack = m_PropertyHolder.Core.UndoStack;
				grid.UndoStackEnabled = m_PropertyHolder.Core.UndoStackEnabled;
				grid.SelectedObjects = values;
				editorService.DropDownControl(grid);
			}
			return (values.Length == 1) ? values[0] : value;
		}
	}
}
