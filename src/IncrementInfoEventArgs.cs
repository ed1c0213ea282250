using System;

namespace torneTec.Visualization.PropertyGrid
{
	/// <summary>
	/// Event data of a change of the spin button steps and bounds of a property.
	/// </summary>
	internal class IncrementInfoEventArgs : EventArgs
	{
	}
}
