using System;

namespace torneTec.Visualization.PropertyGrid
{
	/// <summary>
	/// Keeps a numeric value within a range. An allowed bound clamps the value to it; otherwise a value on or
	/// beyond the bound is refused and the old value kept.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
	public class RangeCheckAttribute : Attribute
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="RangeCheckAttribute"/> class.
		/// </summary>
		/// <param name="rangeMin">The lower bound.</param>
		/// <param name="rangeMax">The upper bound.</param>
		/// <param name="minAllowed"><c>true</c> when the lower bound itself is allowed.</param>
		/// <param name="maxAllowed"><c>true</c> when the upper bound itself is allowed.</param>
		public RangeCheckAttribute(double rangeMin, double rangeMax, bool minAllowed, bool maxAllowed)
		{
			RangeMin = rangeMin;
			RangeMax = rangeMax;
			MinAllowed = minAllowed;
			MaxAllowed = maxAllowed;
		}

		/// <summary>
		/// Gets the lower bound.
		/// </summary>
		public double RangeMin { get; private set; }

		/// <summary>
		/// Gets the upper bound.
		/// </summary>
		public double RangeMax { get; private set; }

		/// <summary>
		/// Gets a value indicating whether the lower bound itself is allowed.
		/// </summary>
		public bool MinAllowed { get; private set; }

		/// <summary>
		/// Gets a value indicating whether the upper bound itself is allowed.
		/// </summary>
		public bool MaxAllowed { get; private set; }
	}
}
