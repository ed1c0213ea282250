using System;

namespace torneTec.Visualization.PropertyGrid
{
	/// <summary>
	/// Sets the default width of a table column when applied to a property of the list item type, or of the
	/// row description column when applied to the list item type.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Class, AllowMultiple = false)]
	public class TableCellDefaultWidthAttribute : Attribute
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="TableCellDefaultWidthAttribute"/> class.
		/// </summary>
		/// <param name="width">The width in pixels.</param>
		public TableCellDefaultWidthAttribute(int width)
		{
			Width = width;
		}

		/// <summary>
		/// Gets the width in pixels.
		/// </summary>
		public int Width { get; private set; }
	}
}
