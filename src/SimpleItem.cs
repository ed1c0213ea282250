/*
 * Lays out, paints and routes input for one grid row that pairs a label cell, left of
 * Core.SeperatorPosition, with an optional value item to its right. Setting Bounds splits the row
 * rectangle at the separator into the two child rectangles, so the separator position and
 * scrollbar state must be current before bounds are assigned. Draw paints the border and selection
 * fill, works out the label's read-only look from the value's property or the owning expandable
 * item, then draws the children. Keyboard events and tooltips reach the value item only while its
 * property is valid.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace torneTec.Visualization.PropertyGrid
{
  #region Simple Gridview Item
	internal class SimpleItem : GridBaseItem, ISupportValueItem, ISupportPropertyAccess
	{
		private DescriptionCell m_Description;
		private ValueItem m_ValueItem;

		/// <summary>
		/// The description must not be null, because its OwningItem is set without a check; a null
		/// valueItem gives a row that has only a label.
		/// </summary>
		public SimpleItem(DescriptionCell description,ValueItem valueItem,Core core,IGridExpandable parent) : base(core,parent)
		{
			m_Description=description;
			m_Description.OwningItem=this;
			m_ValueItem=valueItem;
			if(ValueItem!=null)
			{
				ValueItem.OwningItem=this;
			}
		}

    public override Rectangle Bounds
    {
      get
      {
        return base.Bounds;
      }
      set
      {
        if (Description != null)
        {
          Rectangle bounds = value;
          // The label ends at the separator: the X shift and the width cut are both 14, so for
          // value.X 0 and separator 120 it becomes X 14, width 106, right edge still 120.
          bounds.Width = this.Core.SeperatorPosition - value.X; 
          bounds.X += 14; 
          bounds.Width -= 14;
          bounds.Y += 1;
          bounds.Height -= 1;
          Description.Bounds = bounds;
        }

        if (ValueItem != null)
        {
          int maxClientWidth = this.Core.ClientRectangle.Width - this.Core.SeperatorPosition; 
          if (this.Core.Scrollbar.Visible)
          {
            maxClientWidth -= this.Core.Scrollbar.Width;
          }

          // The value cell runs from the separator to the row's right edge, for example row X 0,
          // width 300, separator 120 gives width 180 at X 121; with client width 290 and a visible
          // 17 pixel scrollbar it is clamped to 153, then 152.
          Rectangle bounds = new Rectangle(this.Core.SeperatorPosition, value.Y, value.Width - this.Core.SeperatorPosition + value.X, value.Height);
          bounds.X += 1;
          bounds.Width = Math.Min(bounds.Width, maxClientWidth);
          bounds.Width -= 1;
          bounds.Y += 1;
          bounds.Height -= 1;
          ValueItem.Bounds = bounds;
        }
        base.Bounds = value;
      }
    }   

		public override void Draw(PaintEventArgs e)
		{
			// Rows outside the invalidated area are skipped.
			if(!e.ClipRectangle.IntersectsWith(Bounds)) return;

			e.Graphics.DrawRectangle(SystemPens.ActiveBorder,Bounds);
			e.Graphics.DrawLine(SystemPens.ActiveBorder,this.Core.SeperatorPosition,Bounds.Y,this.Core.SeperatorPosition,Bounds.Y+this.Core.CellHeight);

      // DescriptionCell's getter returns SystemColors.Control while the grid lacks focus and this
      // row is selected, so the Highlight set here only shows while focused.
      if(this.IsSelected && !this.Core.HasFocus)
      {
				e.Graphics.FillRectangle(SystemBrushes.Control,new Rectangle(Bounds.X+1,Bounds.Y+1,this.Core.SeperatorPosition-Bounds.X-1,Bounds.Height-1));	
        this.m_Description.BackgroundColor = SystemColors.Highlight;
      }
      else if(this.IsSelected)
      {
				e.Graphics.FillRectangle(SystemBrushes.Highlight,new Rectangle(Bounds.X+1,Bounds.Y+1,this.Core.SeperatorPosition-Bounds.X-1,Bounds.Height-1));	
        this.m_Description.BackgroundColor = SystemColors.Highlight;
      }
      else
      {
        m_Description.BackgroundColor = this.BackgroundColor;
      }

      ExpandableItem eItem = this.OwningItem as ExpandableItem;

			if(m_Description != null)
			{

        // Read-only state is recomputed only when a value item exists; otherwise the label keeps
        // its previous flag.
        if (ValueItem != null)
        {
          // If the property is already invalid or with the isSet Feature enabled
          // an undefinded Property was reported.  Set the ReadOnly status to
          // read only.
          if (ValueItem.Property.IsReadOnlyByDependencies || !ValueItem.Property.IsValidByValidator)
          {
            m_Description.IsReadOnly = true;
          }
          else if (eItem != null)
          {
            // The item is a expanded ValueItem.  Take over the read only status of the owner.
            if (eItem.Description.IsReadOnly)
            {
              m_Description.IsReadOnly = true;
            }
            else
            {
              m_Description.IsReadOnly = false;
            }
          }
          else
          {
            // No Parent item so the Read only status in read/write;
            m_Description.IsReadOnly = false;
          }
        }

        m_Description.Draw(e);  
      }

			// An invalid property shows only the label, without the value.
			if(ValueItem != null && ValueItem.Property.IsValid)
			{
				ValueItem.Draw(e);  
			}
		}

		public DescriptionCell Description
		{
			get
			{
				return m_Description;
			}
		}

		public ValueItem ValueItem
		{
			get
			{
				return m_ValueItem;
			}
		}

		/// <summary>
		/// The value item's hit wins when it claims the point; elsewhere inside the row the row
		/// itself is returned, and outside it null.
		/// </summary>
		public override IGridItem QueryHitPoint(int x, int y)
		{
			IGridItem result = null;
			if(Bounds.Contains(x,y))
			{
				result = this;
				if(ValueItem != null)
				{
					IGridItem hit = ValueItem.QueryHitPoint(x,y);
					if(hit != null)
						result = hit;
				}
			}
			return result;
		}

		public override bool IsSelected
		{
			get
			{
				return base.IsSelected;
			}
			set
			{
				base.IsSelected = value;
				// Mirroring selection lets DescriptionCell.Draw pick its selected text color.
				Description.IsSelected = value;
			}
		}

		public override IGridItem NextSibling 
		{
			get
			{
				return base.NextSibling;
			}
			set
			{
				base.NextSibling = value;
			}
		}

		public override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);

      // Keys reach the value item after the base handling, and only for a valid property.
      if (ValueItem != null && ValueItem.Property.IsValid)
      {
        ValueItem.OnKeyDown(e);
      }
		}

		public override void OnKeyPress(KeyPressEventArgs e)
		{
			base.OnKeyPress(e);

      if (ValueItem != null && ValueItem.Property.IsValid)
      {
        ValueItem.OnKeyPress(e);
      }
		}

		public override void OnKeyUp(KeyEventArgs e)
		{
			base.OnKeyUp(e);

      if (ValueItem != null && ValueItem.Property.IsValid)
      {
        ValueItem.OnKeyUp(e);
      }
		}

		public override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			// Clears the tooltip that OnMouseEnter set from the property description.
			this.Core.ToolTip.RemoveAll();
		}

		public override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			this.Core.SelectItem(this);
		}

		public override void OnMouseEnter(EventArgs e)
		{
			base.OnMouseEnter(e);
			if(ValueItem != null && ValueItem.Property.IsValid)
			{
				SetToolTip(ValueItem.Property.Description);
			}
		}

		public override void Dispose()
		{
			if(ValueItem != null)
			{
				ValueItem.Dispose();
			}
			base.Dispose();
		}

		#region ISupportPropertyAccess Members

		BasePropertyHolder ISupportPropertyAccess.Property
		{
			get
			{
				// Yields null when the value item is missing or does not implement
				// ISupportPropertyAccess.
				BasePropertyHolder property = null;
				ISupportPropertyAccess supportAccess = ValueItem as ISupportPropertyAccess;
				if(supportAccess != null)
				{
					property = supportAccess.Property;
				}
				return property;
			}
		}

		#endregion
  }
  #endregion
}
