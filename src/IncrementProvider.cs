using System;
using System.Globalization;

namespace torneTec.Visualization.PropertyGrid
{
	/// <summary>
	/// One step or bound of a <see cref="SpinButtonIncrementAttribute"/>: not set, a constant, or a
	/// reference to another property by its Guid.
	/// </summary>
	public class IncrementProvider
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="IncrementProvider"/> class.
		/// </summary>
		/// <param name="value">null for none, a string for the Guid of a referenced property, else a number.</param>
		internal IncrementProvider(object value)
		{
			if (value == null)
			{
				Type = IncrementProviderType.None;
			}
			else if (value is string)
			{
				Type = IncrementProviderType.PropertyReference;
				Guid = new Guid((string)value);
			}
			else
			{
				Type = IncrementProviderType.Constant;
				Value = Convert.ToDouble(value, CultureInfo.InvariantCulture);
			}
		}

		/// <summary>
		/// Gets where the value comes from.
		/// </summary>
		public IncrementProviderType Type { get; private set; }

		/// <summary>
		/// Gets the Guid of the referenced property, or Guid.Empty.
		/// </summary>
		public Guid Guid { get; private set; }

		/// <summary>
		/// Gets the constant value, or 0.
		/// </summary>
		public double Value { get; private set; }
	}
}
