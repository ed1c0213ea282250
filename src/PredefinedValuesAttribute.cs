using System;
using System.Globalization;

namespace torneTec.Visualization.PropertyGrid
{
	/// <summary>
	/// Offers a list of values to pick from in a drop-down beside the spin buttons. Derived classes may
	/// compute the values from the context, which is the value of the parent property or null.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
	public class PredefinedValuesAttribute : Attribute
	{
		private readonly object[] m_Values;

		/// <summary>
		/// Initializes a new instance of the <see cref="PredefinedValuesAttribute"/> class.
		/// </summary>
		/// <param name="values">The values, of the property's type.</param>
		public PredefinedValuesAttribute(params object[] values)
		{
			m_Values = values ?? new object[0];
		}

		/// <summary>
		/// Gets the number of values.
		/// </summary>
		public virtual int Count
		{
			get { return m_Values.Length; }
		}

		/// <summary>
		/// Returns the value at the given index.
		/// </summary>
		/// <param name="context">The value of the parent property, or null.</param>
		/// <param name="index">The index of the value.</param>
		public virtual object Value(object context, int index)
		{
			return m_Values[index];
		}

		/// <summary>
		/// Returns the text shown for the value at the given index.
		/// </summary>
		/// <param name="context">The value of the parent property, or null.</param>
		/// <param name="index">The index of the value.</param>
		public virtual string DisplayString(object context, int index)
		{
			return Convert.ToString(Value(context, index), CultureInfo.CurrentCulture);
		}
	}
}
