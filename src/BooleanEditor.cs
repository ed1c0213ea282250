namespace torneTec.Visualization.PropertyGrid
{
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// Handels the editing of boolean values.
	/// </summary>
	[DesignerCategory("")]
	internal class BooleanEditor : Editor
	{
		/// <summary>
		/// Holds the check box.
		/// </summary>
		private readonly CheckBox m_CheckBox;

		#region Construction and Destruction

		/// <summary>
		/// Initializes a new instance of the <see cref="BooleanEditor"/> class.
		/// </summary>
		/// <param name="core">The ui management.</param>
		/// <param name="holder">The owner.</param>
		public BooleanEditor(Core core, PropertyContainer holder) : base(core, holder)
		{
			this.m_CheckBox = new CheckBox();

			this.BackColor = this.Core.BackColor;

			// Sets the check state before the handler is hooked up, so setting it does not write
			// back to Property.
			this.ResetValue();

			if (this.Property.IsReadOnly)
			{
				this.m_CheckBox.Enabled = false;
			}

			this.m_CheckBox.CheckStateChanged += this.m_CheckBox_CheckStateChanged;
			
			this.Controls.Add(this.m_CheckBox);
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets a value indicating whether this <see cref="Editor"/> has focus.
		/// </summary>
		/// <value><c>true</c> if this instance has focus; otherwise, <c>false</c>.</value>
		public override bool EditControlHasFocus
		{
			get
			{
				return this.m_CheckBox.Focused;
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Focuses the edit control.
		/// </summary>
		public override void FocusedEditControl()
		{
		}

		/// <summary>
		/// Resets the value.
		/// </summary>
		public override void ResetValue()
		{
			if (this.Property.Value == null)
			{
				// A null value shows as indeterminate and leaves the text unchanged.
				this.m_CheckBox.CheckState = CheckState.Indeterminate;
				return;
			}

			this.m_CheckBox.Text = this.Property.Value.ToString();

			if ((bool)this.Property.Value)
			{
				this.m_CheckBox.CheckState = CheckState.Checked;
			}

			if (!(bool)this.Property.Value)
			{
				this.m_CheckBox.CheckState = CheckState.Unchecked;
			}
		}
		#endregion
		
		/// <summary>
		/// Raises the <see cref="E:System.Windows.Forms.UserControl.Resize"/> event.
		/// </summary>
		/// <param name="e">An  <see cref="T:System.EventArgs"/> that contains the event data.</param>
		protected override void OnResize(System.EventArgs e)
		{
			base.OnResize(e);
			// Fixed offset to line the check box up inside the cell.
			this.m_CheckBox.Location = new Point(2, -3);
		}

		private void m_CheckBox_CheckStateChanged(object sender, System.EventArgs e)
		{
			// Indeterminate leaves the value unchanged.
			if (this.m_CheckBox.CheckState == CheckState.Checked)
			{
				this.Property.Value = true;
			}

			if (this.m_CheckBox.CheckState == CheckState.Unchecked)
			{
				this.Property.Value = false;
			}

			this.Core.Invalidate();
			// A null value, as in Indeterminate, leaves the text unchanged, as ResetValue does.
			if (this.Property.Value != null)
			{
				this.m_CheckBox.Text = this.Property.Value.ToString();
			}
		}
	}
}
