namespace torneTec.Visualization.PropertyGrid
{
	/// <summary>
	/// defines an expandable member
	/// </summary>
	internal interface IGridExpandable
	{
		/// <summary>
		/// gets a value indicating whether the object is expanded
		/// </summary>
		bool IsExpanded { get; }

		/// <summary>
		/// expands object
		/// </summary>
		void Expand();

		/// <summary>
		/// collapses object
		/// </summary>
		void Collapse();

		/// <summary>
		/// gets a reference to the core
		/// </summary>
		Core Core { get; }

		/// <summary>
		/// happens when the visible child changes
		/// </summary>
		event VisibleChangedEventHandler VisibleChanged;

		/// <summary>
		/// fires the VisibleChanged event
		/// </summary>
		void OnVisibleChanged(object sender, VisibleChangeEventArgs e);
	}
}
