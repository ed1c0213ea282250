using System;

namespace torneTec.Visualization.PropertyGrid
{
	/// <summary>
	/// Provides the new active state of an <see cref="IActivatable"/> object.
	/// </summary>
	public class ActiveStateChangedEventArgs : EventArgs
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ActiveStateChangedEventArgs"/> class.
		/// </summary>
		/// <param name="isActive"><c>true</c> when the object has become active.</param>
		public ActiveStateChangedEventArgs(bool isActive)
		{
			IsActive = isActive;
		}

		/// <summary>
		/// Gets a value indicating whether the object has become active.
		/// </summary>
		public bool IsActive { get; private set; }
	}
}
