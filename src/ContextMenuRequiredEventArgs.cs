using System;
using System.Drawing;

namespace torneTec.Visualization.PropertyGrid
{
	/// <summary>
	/// Provides the point at which a context menu is requested.
	/// </summary>
	public class ContextMenuRequiredEventArgs : EventArgs
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ContextMenuRequiredEventArgs"/> class.
		/// </summary>
		/// <param name="point">The point at which the menu is requested.</param>
		public ContextMenuRequiredEventArgs(Point point)
		{
			Point = point;
		}

		/// <summary>
		/// Gets the point at which the menu is requested.
		/// </summary>
		public Point Point { get; private set; }
	}
}
