using System;

namespace torneTec.Visualization.PropertyGrid
{
	/// <summary>
	/// An <see cref="IProvideRemove"/> that tells whether removing is possible at the moment.
	/// </summary>
	public interface IProvideRemoveEx : IProvideRemove
	{
		/// <summary>
		/// Gets a value indicating whether an item can be removed.
		/// </summary>
		bool IsRemovePossible { get; }

		/// <summary>
		/// Occurs when <see cref="IsRemovePossible"/> changes.
		/// </summary>
		event EventHandler RemoveStateChanged;
	}
}
