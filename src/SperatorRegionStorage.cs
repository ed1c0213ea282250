namespace torneTec.Visualization.PropertyGrid
{
	using System;
	using System.Collections.Generic;

	public class SperatorRegionStorage
	{
		/// <summary>
		/// Maps list item type to separator index to width.
		/// </summary>
		private readonly Dictionary<Type, Dictionary<int, int>> m_Storage;

		/// <summary>
		/// Initializes a new instance of the <see cref="SperatorRegionStorage"/> class.
		/// </summary>
		public SperatorRegionStorage()
		{
			this.m_Storage = new Dictionary<Type, Dictionary<int, int>>();
		}

		/// <summary>
		/// Clears this instance.
		/// </summary>
		public void Clear()
		{
			this.m_Storage.Clear();
		}

		/// <summary>
		/// Sets the info.
		/// </summary>
		/// <param name="type">The type.</param>
		/// <param name="position">The position.</param>
		/// <param name="width">The width.</param>
		public void SetInfo(Type type, int position, int width)
		{
			Dictionary<int, int> storage;

			if (this.m_Storage.ContainsKey(type))
			{
				storage = this.m_Storage[type];
			}
			else
			{
				storage = new Dictionary<int, int>();
				this.m_Storage.Add(type, storage);
			}

			if (storage.ContainsKey(position))
			{
				storage[position] = width;
			}
			else
			{
				storage.Add(position, width);
			}
		}

		/// <summary>
		/// Tryes to get the info.
		/// </summary>
		/// <param name="type">The type.</param>
		/// <param name="position">The position.</param>
		/// <param name="width">The width.</param>
		public bool TryGetInfo(Type type, int position, ref int width)
		{
			// width is changed only when a value is found; otherwise the caller's value stays.
			bool hasRealData = false;

			if (this.m_Storage.ContainsKey(type))
			{
				Dictionary<int, int> storage = this.m_Storage[type];

				if (storage.ContainsKey(position))
				{
					width = storage[position];
					hasRealData = true;
				}
			}

			return hasRealData;
		}
	}
}
