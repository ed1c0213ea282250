namespace torneTec.Visualization.PropertyGrid
{
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// Handles the drawing of generic reference types.
	/// </summary>
	internal class ExpandableDefaultView : ValueElementView
	{
		#region Construction and Destruction

		/// <summary>
		/// Initializes a new instance of the <see cref="ExpandableDefaultView"/> class.
		/// </summary>
		/// <param name="context">Describes the environment in wich this <see cref="ElementView"/> is embedded.
		/// </param>
		public ExpandableDefaultView(ElementViewContext context)
			: base(context)
		{
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets a value indicating whether this instance needs an <see cref="Editor"/> to change a value.
		/// </summary>
		/// <value>
		///		<c>true</c> if this instance the editor; otherwise, <c>false</c>.
		/// </value>
		public override bool NeedEditControl
		{
			get
			{
				// Expandable values are never edited in place, so Return opens no edit control for
				// them.
				return false;
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Only fills the background; no value text is drawn.
		/// </summary>
		public override void Draw(PaintEventArgs e)
		{
			using (SolidBrush brush = new SolidBrush(this.BackgroundColor))
			{
				e.Graphics.FillRectangle(brush, this.Bounds);
			}
		}

		#endregion

	}
}
