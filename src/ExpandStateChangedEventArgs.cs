using System;

namespace torneTec.Visualization.PropertyGrid
{
	/// <summary>
	/// Provides the new expand state of an item.
	/// </summary>
	public class ExpandStateChangedEventArgs : EventArgs
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ExpandStateChangedEventArgs"/> class.
		/// </summary>
		/// <param name="isExpanded"><c>true</c> when the item has been expanded.</param>
		public ExpandStateChangedEventArgs(bool isExpanded)
		{
			IsExpanded = isExpanded;
		}

		/// <summary>
		/// Gets a value indicating whether the item has been expanded.
		/// </summary>
		public bool IsExpanded { get; private set; }
	}
}
