using System;

namespace torneTec.Visualization.PropertyGrid
{
	/// <summary>
	/// Edits the value in a drop-down that holds a property grid of its own.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Class, AllowMultiple = false)]
	public class ExtendedPropertyGridAttribute : Attribute
	{
	}
}
