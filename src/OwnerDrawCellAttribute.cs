using System;

namespace torneTec.Visualization.PropertyGrid
{
	/// <summary>
	/// Draws the value cell with an <see cref="IGridCellContentProvider"/> of the given type, created with its
	/// parameterless constructor.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Class, AllowMultiple = false)]
	public class OwnerDrawCellAttribute : Attribute
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="OwnerDrawCellAttribute"/> class.
		/// </summary>
		/// <param name="cellType">A type that implements <see cref="IGridCellContentProvider"/>.</param>
		public OwnerDrawCellAttribute(Type cellType)
		{
			CellType = cellType;
		}

		/// <summary>
		/// Gets the type of the cell content provider.
		/// </summary>
		public Type CellType { get; private set; }
	}
}
