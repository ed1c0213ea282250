namespace torneTec.Visualization.PropertyGrid
{
	using System;

	/// <summary>
	/// Provides the changing information when a sperator changes its position.
	/// </summary>
	public class SperatorChangedEventArgs : EventArgs
	{
		private readonly int m_Index;
		private readonly int m_NewRelativePosition;
		private readonly int m_OldRelativePosition;

		#region Construction and Destruction

		/// <summary>
		/// Initializes a new instance of the <see cref="SperatorChangedEventArgs"/> class. 
		/// </summary>
		/// <param name="index">The index in the anchor field.</param>
		/// <param name="newRelativePosition">The new position</param>
		/// <param name="oldRelativePosition">The old position.</param>
		public SperatorChangedEventArgs(int index, int newRelativePosition, int oldRelativePosition)
		{
			// Positions are relative anchor widths, not absolute X values.
			this.m_OldRelativePosition = oldRelativePosition;
			this.m_NewRelativePosition = newRelativePosition;
			this.m_Index = index;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets the index.
		/// </summary>
		/// <value>The index.</value>
		public int Index
		{
			get
			{
				return this.m_Index;	
			}
		}

		/// <summary>
		/// Gets the new relative position.
		/// </summary>
		/// <value>The new relative position.</value>
		public int NewRelativePosition
		{
			get
			{
				return this.m_NewRelativePosition;
			}
		}

		/// <summary>
		/// Gets the old relative position.
		/// </summary>
		/// <value>The old relative position.</value>
		public int OldRelativePosition
		{
			get
			{
				return this.m_OldRelativePosition;
			}
		}
		
		#endregion
	}
}
