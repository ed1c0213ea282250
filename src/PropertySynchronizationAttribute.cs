using System;

namespace torneTec.Visualization.PropertyGrid
{
	/// <summary>
	/// Puts a property into a synchronization group: when one property of the group changes, the others are
	/// refreshed.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
	public class PropertySynchronizationAttribute : Attribute
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="PropertySynchronizationAttribute"/> class.
		/// </summary>
		/// <param name="synchronizationKey">The name of the group.</param>
		public PropertySynchronizationAttribute(string synchronizationKey)
		{
			SynchronizationKey = synchronizationKey;
		}

		/// <summary>
		/// Gets the name of the group.
		/// </summary>
		public string SynchronizationKey { get; private set; }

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
