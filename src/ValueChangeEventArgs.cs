using System;

namespace torneTec.Visualization.PropertyGrid
{
	/// <summary>
	/// Provides the new value of a property that has changed.
	/// </summary>
	public class ValueChangeEventArgs : EventArgs
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ValueChangeEventArgs"/> class.
		/// </summary>
		/// <param name="value">The new value.</param>
		/// <param name="isDirty"><c>true</c> when the edited objects hold different values.</param>
		public ValueChangeEventArgs(object value, bool isDirty)
		{
			Value = value;
			IsDirty = isDirty;
		}

		/// <summary>
		/// Gets the new value.
		/// </summary>
		public object Value { get; private set; }

		/// <summary>
		/// Gets a value indicating whether the edited objects hold different values.
		/// </summary>
		public bool IsDirty { get; private set; }
	}
}
