using System;

namespace torneTec.Visualization.PropertyGrid
{
	/// <summary>
	/// Sets the format string used to show the value.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
	public class StringFormatAttribute : Attribute
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="StringFormatAttribute"/> class.
		/// </summary>
		/// <param name="format">The format string.</param>
		public StringFormatAttribute(string format)
		{
			Format = format;
		}

		/// <summary>
		/// Gets the format string.
		/// </summary>
		public string Format { get; private set; }
	}
}
