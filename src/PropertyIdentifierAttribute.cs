using System;

namespace torneTec.Visualization.PropertyGrid
{
	/// <summary>
	/// Gives a property a Guid by which spin button bounds of other properties refer to it. The Guid is passed
	/// as a string because attribute arguments cannot be of type Guid.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
	public class PropertyIdentifierAttribute : Attribute
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="PropertyIdentifierAttribute"/> class.
		/// </summary>
		/// <param name="guid">The identifier, in a form <see cref="System.Guid"/> parses.</param>
		public PropertyIdentifierAttribute(string guid)
		{
			Guid = new Guid(guid);
		}

		/// <summary>
		/// Gets the identifier.
		/// </summary>
		public Guid Guid { get; private set; }
	}
}
