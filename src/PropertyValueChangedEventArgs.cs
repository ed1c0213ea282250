using System;

namespace torneTec.Visualization.PropertyGrid
{
	/// <summary>
	/// Provides the object and the name of a property whose value has changed in the grid.
	/// </summary>
	public class PropertyValueChangedEventArgs : EventArgs
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="PropertyValueChangedEventArgs"/> class.
		/// </summary>
		/// <param name="component">The object whose property has changed.</param>
		/// <param name="propertyName">The name of the property.</param>
		public PropertyValueChangedEventArgs(object component, string propertyName)
		{
			Component = component;
			PropertyName = propertyName;
		}

		/// <summary>
		/// Gets the object whose property has changed.
		/// </summary>
		public object Component { get; private set; }

		/// <summary>
		/// Gets the name of the property.
		/// </summary>
		public string PropertyName { get; private set; }
	}
}
