using System;

namespace torneTec.Visualization.PropertyGrid
{
	/// <summary>
	/// Sets the position of a property among its siblings and of a column in a table. Larger values come
	/// first; positive values come before properties without a sort order, zero and negative ones after them.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
	public class SortOrder : Attribute
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SortOrder"/> class.
		/// </summary>
		/// <param name="order">The sort position.</param>
		public SortOrder(int order)
		{
			Order = order;
		}

		/// <summary>
		/// Gets the sort position.
		/// </summary>
		public int Order { get; private set; }
	}
}
