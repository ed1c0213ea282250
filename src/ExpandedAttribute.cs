using System;

namespace torneTec.Visualization.PropertyGrid
{
	/// <summary>
	/// Sets whether an expandable property starts expanded.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Class, AllowMultiple = false)]
	public class ExpandedAttribute : Attribute
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ExpandedAttribute"/> class.
		/// </summary>
		/// <param name="isExpanded"><c>true</c> to start expanded.</param>
		public ExpandedAttribute(bool isExpanded)
		{
			IsExpanded = isExpanded;
		}

		/// <summary>
		/// Gets a value indicating whether the property starts expanded.
		/// </summary>
		public bool IsExpanded { get; private set; }
	}
}
