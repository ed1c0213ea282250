namespace torneTec.Visualization.PropertyGrid
{
	/// <summary>
	/// Where a spin button step or bound comes from.
	/// </summary>
	public enum IncrementProviderType
	{
		/// <summary>
		/// Not set.
		/// </summary>
		None,

		/// <summary>
		/// A constant value.
		/// </summary>
		Constant,

		/// <summary>
		/// The value of the property with the given <see cref="PropertyIdentifierAttribute"/>.
		/// </summary>
		PropertyReference,
	}
}
