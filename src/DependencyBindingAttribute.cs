using System;

namespace torneTec.Visualization.PropertyGrid
{
	/// <summary>
	/// Makes a property read-only while the dependency master with the given Guid does not hold the given
	/// value. The Guid is passed as a string because attribute arguments cannot be of type Guid.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
	public class DependencyBindingAttribute : Attribute
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DependencyBindingAttribute"/> class.
		/// </summary>
		/// <param name="masterGuid">The identifier of the master, in a form <see cref="System.Guid"/> parses.</param>
		/// <param name="value">The master value for which the property is editable.</param>
		public DependencyBindingAttribute(string masterGuid, object value)
		{
			MasterGuid = new Guid(masterGuid);
			Value = value;
		}

		/// <summary>
		/// Gets the identifier of the master.
		/// </summary>
		public Guid MasterGuid { get; private set; }

		/// <summary>
		/// Gets the master value for which the property is editable.
		/// </summary>
		public object Value { get; private set; }

		/// <summary>
		/// Gets the binding that the property holder checks.
		/// </summary>
		internal DependencyBindingElement DependencyBinding
		{
			get { return new DependencyBindingElement(MasterGuid, Value, null); }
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
