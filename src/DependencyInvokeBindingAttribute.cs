using System;

namespace torneTec.Visualization.PropertyGrid
{
	/// <summary>
	/// Makes a property read-only while the named public property of the same object does not hold a value
	/// with the same text as the given value.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
	public class DependencyInvokeBindingAttribute : Attribute
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DependencyInvokeBindingAttribute"/> class.
		/// </summary>
		/// <param name="propertyName">The name of the public property that is read.</param>
		/// <param name="value">The value for which the property is editable.</param>
		public DependencyInvokeBindingAttribute(string propertyName, object value)
		{
			PropertyName = propertyName;
			Value = value;
		}

		/// <summary>
		/// Gets the name of the public property that is read.
		/// </summary>
		public string PropertyName { get; private set; }

		/// <summary>
		/// Gets the value for which the property is editable.
		/// </summary>
		public object Value { get; private set; }

		/// <summary>
		/// Gets the binding that the property holder checks.
		/// </summary>
		internal DependencyBindingElement DependencyBinding
		{
			get { return new DependencyBindingElement(Guid.Empty, Value, PropertyName); }
		}

		/// <summary>
		/// Gets a unique identifier for this instance, so that TypeDescriptor keeps every one of
		/// several attributes of this type on the same property.
		/// </summary>
		public override object TypeId
		{
			get { return this; }
		}
	}
}
