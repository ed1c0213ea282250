using System;

namespace torneTec.Visualization.PropertyGrid
{
	/// <summary>
	/// An object that tells the grid to read all its values again.
	/// </summary>
	public interface INotifyObjectChanged
	{
		/// <summary>
		/// Occurs when the object has changed.
		/// </summary>
		event EventHandler ObjectChanged;
	}
}
