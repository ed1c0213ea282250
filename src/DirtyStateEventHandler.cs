namespace torneTec.Visualization.PropertyGrid
{
	/// <summary>
	/// delegate that represents a method for receiving events that indicates that a cells' value has been dirty/not dirty anymore.
	/// </summary>
	/// <param name="sender">object that fired the event</param>
	/// <param name="eventArgs">data</param>
	/// <seealso cref="DirtyStateEventArgs"/>
	internal delegate void DirtyStateEventHandler(object sender, DirtyStateEventArgs eventArgs);
}
