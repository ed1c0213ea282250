using System;

namespace torneTec.Visualization.PropertyGrid
{
	/// <summary>
	/// Names a public method <c>bool M()</c> of the edited object; the value is only read while it returns
	/// <c>true</c>.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
	public class ValidatorGetAttribute : Attribute
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ValidatorGetAttribute"/> class.
		/// </summary>
		/// <param name="methodName">The name of the method.</param>
		public ValidatorGetAttribute(string methodName)
		{
			MethodName = methodName;
		}

		/// <summary>
		/// Gets the name of the method.
		/// </summary>
		public string MethodName { get; private set; }
	}
}
