using System;

namespace torneTec.Visualization.PropertyGrid
{
	/// <summary>
	/// An <see cref="IProvideAdd"/> that tells whether adding is possible at the moment.
	/// </summary>
	public interface IProvideAddEx : IProvideAdd
	{
		/// <summary>
		/// Gets a value indicating whether an item can be added.
		/// </summary>
		bool IsAddPossible { get; }

		/// <summary>
		/// Occurs when <see cref="IsAddPossible"/> changes.
		/// </summary>
		event EventHandler AddStateChanged;
	}
}
