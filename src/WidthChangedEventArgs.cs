namespace torneTec.Visualization.PropertyGrid
{
	using System;

	/// <summary>
	/// Holds the request for the optimal size.
	/// </summary>
	internal class WidthChangedEventArgs : EventArgs
	{
		#region Construction and Destruction

		/// <summary>
		/// Initializes a new instance of the <see cref="WidthChangedEventArgs"/> class.
		/// </summary>
		/// <param name="width">The width.</param>
		public WidthChangedEventArgs(int width)
		{
			// Settable, so handlers can write a width back.
			this.Width = width;
		}

		#endregion

		#region Auto-Implemented Properties

		public int Width { get; set; }
		#endregion
	}
}
