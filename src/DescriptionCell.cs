using System.Drawing;
using System.Windows.Forms;

namespace torneTec.Visualization.PropertyGrid
{
  /// <summary>
  /// Summary description for DescriptionCell.
  /// </summary>
  internal class DescriptionCell : GridBaseItem
	{
		private StringFormat	m_StringFormat;
		private BasePropertyHolder m_PropertyHolder;
    private bool m_IsReadOnly = false;

		/// <summary>
		/// Text is drawn vertically centred and on one line; long names are not wrapped.
		/// </summary>
		public DescriptionCell(BasePropertyHolder propertyHolder, Core core, IGridExpandable parent) : base(core,parent)
		{
      m_PropertyHolder=propertyHolder;
      m_StringFormat = new StringFormat();
			StringFormat.LineAlignment=StringAlignment.Center;
			StringFormat.FormatFlags=StringFormatFlags.NoWrap;
		}

		public StringFormat StringFormat
		{
			get
			{
				return m_StringFormat;
			}
		}

		public string Text
		{
			get
			{
				return this.Property.DisplayName;
			}
		}

    /// <summary>
    /// Gets or sets the background color.
    /// </summary>
    public override System.Drawing.Color BackgroundColor
    {
      // Without focus, a name cell whose owning row is selected uses the control colour, matching
      // the muted fill the row paints.
      get
      {
        // Check if grid has focus
        // and the parent item (expandable item) is selected
        // if not use the color of the control
        if (!this.Core.HasFocus)
					if(this.OwningItem != null)
						if(this.OwningItem.IsSelected)
							return System.Drawing.SystemColors.Control;
        
        return base.BackgroundColor;
      }
      set
      {
        base.BackgroundColor = value;
      }
    }

		public override void	Draw(PaintEventArgs e)
		{
      using(SolidBrush brush = new SolidBrush(this.BackgroundColor))
      {
        e.Graphics.FillRectangle(brush,Bounds);  
      }

      // The selected, focused state takes precedence over read-only greying.
      if(this.IsSelected == true && this.Core.HasFocus)
			{
        TextRenderer.DrawText(e.Graphics,this.Text,this.Core.Font,Bounds,SystemColors.ControlLight,TextFormatFlags.VerticalCenter);
			}
			else
			{
				if(IsReadOnly)
				{
					TextRenderer.DrawText(e.Graphics,Text,this.Core.Font,Bounds,SystemColors.GrayText,TextFormatFlags.VerticalCenter);
					TextRenderer.DrawText(e.Graphics,Text,this.Core.Font,Bounds,SystemColors.GrayText,TextFormatFlags.VerticalCenter);
        }
				else
				{
					TextRenderer.DrawText(e.Graphics,Text,this.Core.Font,Bounds,SystemColors.ControlText,TextFormatFlags.VerticalCenter);
				}
			}
    }
		


		public override IGridItem QueryHitPoint(int x, int y)
		{
			IGridItem result = null;
			if(Bounds.Contains(x,y))
			{
				result = this;
			}
			return result;
		}

		/// <summary>
		/// Set by the owning row during each paint, not by this cell.
		/// </summary>
		internal bool IsReadOnly
    {
			get
			{
				return m_IsReadOnly;
			}
			set
			{
				m_IsReadOnly=value;
			}
		}

    /// <summary>
    /// Returns or sets the Type Descriptior for the actual item. It is
    /// used by sub classes to access the property describtion object
    /// </summary>
    protected internal BasePropertyHolder Property
    {
      get
      {
        return m_PropertyHolder;
      }
      set
      {
        m_PropertyHolder = value;
      }
    }
	}
}
