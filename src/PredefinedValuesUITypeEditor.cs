/*
 * Lists the values given to Add in a drop-down; EditValue builds a fresh list box on each call,
 * and the click and key handlers record the chosen entry in shared fields before closing the
 * drop-down.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace torneTec.Visualization.PropertyGrid
{
	/// <summary>
	/// Drop-down editor listing the added predefined values. EditValue returns the chosen
	/// WrappedPredefinedValue, or null when nothing was chosen.
	/// </summary>
	internal class PredefinedValuesUITypeEditor : UITypeEditor
	{
		private const int MAX_VISIBLE_ITEMS = 10;

		private List<WrappedPredefinedValue> m_Values = new List<WrappedPredefinedValue>();
		private IWindowsFormsEditorService m_EditorService;
		private ListBox m_ListBox;
		private WrappedPredefinedValue m_Result;

		public void Add(WrappedPredefinedValue value)
		{
			m_Values.Add(value);
		}

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;
		}

		/// <summary>
		/// The entry whose value equals the given value is preselected.
		/// </summary>
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			m_EditorService = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
			// Cleared on each call, so a choice from an earlier drop-down cannot be returned when
			// this one closes without a choice.
			m_Result = null;
			using (m_ListBox = new ListBox())
			{
				m_ListBox.BorderStyle = BorderStyle.None;
				m_ListBox.Items.AddRange(m_Values.ToArray());
				// Shows between 1 and 10 rows: 25 values give 10 rows, and an empty list still
				// gets one row.
				m_ListBox.Height = m_ListBox.ItemHeight * Math.Max(1, Math.Min(m_Values.Count, MAX_VISIBLE_ITEMS));
				// The loop does not stop at a match, so if several entries are equal to the value,
				// the last one ends up selected.
				foreach (WrappedPredefinedValue item in m_Values)
				{
					if (Equals(item.Value, value))
					{
						m_ListBox.SelectedItem = item;
					}
				}
				m_ListBox.Click += new EventHandler(ListBox_Click);
				m_ListBox.KeyDown += new KeyEventHandler(ListBox_KeyDown);
				// Blocks until a handler calls CloseDropDown; the list box is disposed only after
				// that.
				m_EditorService.DropDownControl(m_ListBox);
			}
			return m_Result;
		}

		private void ListBox_Click(object sender, EventArgs e)
		{
			// Yields null when no entry is selected.
			m_Result = m_ListBox.SelectedItem as WrappedPredefinedValue;
			m_EditorService.CloseDropDown();
		}

		/// <summary>
		/// Enter takes the selected entry, Escape closes without a choice.
		/// </summary>
		private void ListBox_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return)
			{
				m_Result = m_ListBox.SelectedItem as WrappedPredefinedValue;
			}
			if (e.KeyCode == Keys.Return || e.KeyCode == Keys.Escape)
			{
				e.Handled = true;
				m_EditorService.CloseDropDown();
			}
		}
	}
}
