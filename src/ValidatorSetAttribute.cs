using System;

namespace torneTec.Visualization.PropertyGrid
{
	/// <summary>
	/// Names a public method <c>bool M(object value, out string errorString)</c> of the edited object; a value
	/// is only written while it returns <c>true</c>, else the error string is shown.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
	public class ValidatorSetAttribute : Attribute
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ValidatorSetAttribute"/> class.
		/// </summary>
		/// <param name="methodName">The name of the method.</param>
		public ValidatorSetAttribute(string methodName)
		{
			MethodName = methodName;
		}

		/// <summary>
		/// Gets the name of the method.
		/// </summary>
		public string MethodName { get; private set; }
	}
}
