using System;

namespace torneTec.Visualization.PropertyGrid
{
	/// <summary>
	/// Shows spin buttons for a numeric property. <see cref="Min"/> and <see cref="Max"/> are the smallest and
	/// largest step, <see cref="LowerBounds"/> and <see cref="UpperBounds"/> the range of the value. Each
	/// argument is null (not set), a number (a constant) or a string holding the Guid of the property that
	/// supplies it (see <see cref="PropertyIdentifierAttribute"/>); attribute arguments cannot be of type Guid.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
	public class SpinButtonIncrementAttribute : Attribute
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SpinButtonIncrementAttribute"/> class.
		/// </summary>
		/// <param name="min">The smallest step.</param>
		/// <param name="max">The largest step.</param>
		/// <param name="lowerBounds">The smallest value.</param>
		/// <param name="upperBounds">The largest value.</param>
		public SpinButtonIncrementAttribute(object min, object max, object lowerBounds, object upperBounds)
		{
			Min = new IncrementProvider(min);
			Max = new IncrementProvider(max);
			LowerBounds = new IncrementProvider(lowerBounds);
			UpperBounds = new IncrementProvider(upperBounds);
		}

		/// <summary>
		/// Gets the smallest step; never null.
		/// </summary>
		public IncrementProvider Min { get; private set; }

		/// <summary>
		/// Gets the largest step; never null.
		/// </summary>
		public IncrementProvider Max { get; private set; }

		/// <summary>
		/// Gets the smallest value; never null.
		/// </summary>
		public IncrementProvider LowerBounds { get; private set; }

		/// <summary>
		/// Gets the largest value; never null.
		/// </summary>
		public IncrementProvider UpperBounds { get; private set; }

		/// <summary>
		/// Gets or sets a value indicating whether referenced properties are looked up on the same
		/// object only.
		/// </summary>
		public bool IsLocal { get; set; }
	}
}
