using System;

namespace torneTec.Visualization.PropertyGrid
{
	/// <summary>
	/// Provides the help ID of a help request.
	/// </summary>
	public class HelpRequestEventArgs : EventArgs
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="HelpRequestEventArgs"/> class.
		/// </summary>
		/// <param name="helpID">The help ID.</param>
		public HelpRequestEventArgs(int helpID)
		{
			HelpID = helpID;
		}

		/// <summary>
		/// Gets the help ID.
		/// </summary>
		public int HelpID { get; private set; }
	}
}
