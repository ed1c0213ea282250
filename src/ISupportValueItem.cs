namespace torneTec.Visualization.PropertyGrid
{
	/// <summary>
	/// defines that a class is able to provide a ValueItem
	/// </summary>
	internal interface ISupportValueItem
	{
		/// <summary>
		/// This may be null when no value editor exists for the property.
		/// </summary>
		ValueItem ValueItem { get ;}
	}
}
