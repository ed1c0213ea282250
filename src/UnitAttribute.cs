using System;

namespace torneTec.Visualization.PropertyGrid
{
	/// <summary>
	/// Sets the unit shown after the value.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
	public class UnitAttribute : Attribute
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="UnitAttribute"/> class.
		/// </summary>
		/// <param name="unitString">The unit text.</param>
		public UnitAttribute(string unitString)
		{
			UnitString = unitString;
		}

		/// <summary>
		/// Gets the unit text.
		/// </summary>
		public string UnitString { get; private set; }
	}
}
