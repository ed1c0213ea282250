using System.ComponentModel;
using torneTec.Visualization.PropertyGrid;

namespace XGridDemo
{
	/// <summary>
	/// Property rules: the sample can be switched off with the "Activate" row, which makes every
	/// other value read-only, and a limit is only editable while limiting is on.
	/// </summary>
	public partial class Sample : IActivatable
	{
		private const string LimitedId = "6f1c2d3e-0000-4000-8000-000000000601";

		private bool m_IsActive = true;

		public event ActiveStateChangedEventHandler ActiveStateChanged;

		[Category("Rules"), Description("Whether the sample can be edited.")]
		public bool IsActive
		{
			get { return m_IsActive; }
			set
			{
				m_IsActive = value;
				if (ActiveStateChanged != null)
				{
					ActiveStateChanged(this, new ActiveStateChangedEventArgs(value));
				}
			}
		}

		[Category("Rules"), Description("Whether the limit applies."), DependencyMaster(LimitedId, false)]
		public bool Limited { get; set; }

		[Category("Rules"), Description("The limit, editable while Limited is on."), DependencyBinding(LimitedId, true)]
		public int Limit { get; set; } = 10;
	}
}
