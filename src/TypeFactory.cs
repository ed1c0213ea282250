using System;
using System.Drawing;

namespace torneTec.Visualization.PropertyGrid
{
	/// <summary>
	/// Chooses the value cell for a property holder. The first matching rule wins, and a cell is
	/// always returned: rows and tables use the result without a null check. The cell comes back
	/// unconfigured; the caller sets Property and then Core.
	/// </summary>
	internal class TypeFactory
	{
		public ValueItem GetValueItem(BasePropertyHolder holder)
		{
			Type type = holder.PropertyType;

			if (holder.OwnerDrawCellType != null)
			{
				return new ValueItemOwnerDraw((IGridCellContentProvider)Activator.CreateInstance(holder.OwnerDrawCellType));
			}
			if (holder.GetCustomAttribute(typeof(ActionButtonAttribute)) != null)
			{
				return new ValueItemActionButton();
			}
			// Colour comes before the UITypeEditor rule, because Color carries an editor of its own.
			if (type == typeof(Color))
			{
				return new ValueItemColor();
			}
			if (holder.UITypeEditorType != null || holder.UseExtendedPropertyGrid)
			{
				return new ValueItemUIType();
			}
			if (holder is ExpandablePropertyHolder)
			{
				if (holder.Converter.CanConvertFrom(typeof(string)))
				{
					return new ValueItemExpandableStringConverter();
				}
				return new ValueItemExpandableDefault();
			}
			// The predefined-values cell and editor are integer-only.
			if (holder.GetCustomAttribute(typeof(PredefinedValuesAttribute)) != null && IsNumeric(type) && Type.GetTypeCode(type) < TypeCode.Single)
			{
				return new ValueItemPredefinedSpinButton();
			}
			if (holder.IsEnum || holder.StandartValues != null)
			{
				return new XGridValueItemComboBox();
			}
			if (type == typeof(bool) || type == typeof(bool?))
			{
				return new ValueItemCheckBox();
			}
			if (IsNumeric(type))
			{
				return new ValueItemSpinButton();
			}
			if (type == typeof(string))
			{
				return new ValueItemText();
			}
			if (holder.Converter.CanConvertFrom(typeof(string)))
			{
				return new ValueItemExpandableStringConverter();
			}
			return new ValueItemPropertyGrid();
		}

		/// <summary>
		/// Builds the edit control that a value cell opens, or returns null when the cell edits
		/// itself (check box, colour well, action button, external grid).
		/// </summary>
		public BaseEditControl GetEditControl(ValueItem valueItem, Core core)
		{
			BasePropertyHolder holder = valueItem.Property;

			if (holder.CustomControlType != null)
			{
				return new CustomEditControl(core, holder);
			}
			if (valueItem is ValueItemUIType)
			{
				return new UITypeEditControl(core, holder);
			}
			if (valueItem is ValueItemExpandableStringConverter)
			{
				return new ExpandableStringConverterEditControl(core, holder);
			}
			if (valueItem is ValueItemPredefinedSpinButton)
			{
				return new IntegerSpinButtonPredefinedEditControl(core, holder);
			}
			if (valueItem is XGridValueItemComboBox)
			{
				return new ComboBoxEditControl(core, holder);
			}
			if (valueItem is ValueItemSpinButton)
			{
				TypeCode code = Type.GetTypeCode(holder.PropertyType);
				if (code == TypeCode.Single || code == TypeCode.Double)
				{
					return new DoubleSpinButtonEditControl(core, holder);
				}
				return new IntegerSpinButtonEditControl(core, holder);
			}
			// Last, because the spin cells derive from ValueItemText.
			if (valueItem is ValueItemText)
			{
				return new TextFieldEditControl(core, holder);
			}
			return null;
		}

		private static bool IsNumeric(Type type)
		{
			TypeCode code = Type.GetTypeCode(type);
			return code >= TypeCode.SByte && code <= TypeCode.Double;
		}
	}
}
