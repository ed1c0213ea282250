using System;

namespace torneTec.Visualization.PropertyGrid
{
	/// <summary>
	/// Marks a bool or enum property as a dependency master that other properties bind to by its Guid.
	/// The Guid is passed as a string because attribute arguments cannot be of type Guid.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
	public class DependencyMasterAttribute : Attribute
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DependencyMasterAttribute"/> class.
		/// </summary>
		/// <param name="guid">The identifier of the master, in a form <see cref="System.Guid"/> parses.</param>
		/// <param name="isLocal"><c>true</c> when the master only applies to properties of the same object.</param>
		public DependencyMasterAttribute(string guid, bool isLocal)
		{
			Guid = new Guid(guid);
			IsLocal = isLocal;
		}

		/// <summary>
		/// Gets the identifier of the master.
		/// </summary>
		public Guid Guid { get; private set; }

		/// <summary>
		/// Gets a value indicating whether the master only applies to properties of the same object.
		/// </summary>
		public bool IsLocal { get; private set; }
	}
}
