using System;

namespace torneTec.Visualization.PropertyGrid
{
	/// <summary>
	/// Provides the new visible state of an item's children.
	/// </summary>
	public class VisibleChangeEventArgs : EventArgs
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="VisibleChangeEventArgs"/> class.
		/// </summary>
		/// <param name="isVisible"><c>true</c> when the children have become visible.</param>
		public VisibleChangeEventArgs(bool isVisible)
		{
			IsVisible = isVisible;
		}

		/// <summary>
		/// Gets a value indicating whether the children have become visible.
		/// </summary>
		public bool IsVisible { get; private set; }
	}
}
