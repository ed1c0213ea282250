using System;
using System.Drawing;
using System.Windows.Forms;
using torneTec.Visualization.PropertyGrid;

namespace torneTec.Visualization.PropertyGrid
{
	/// <summary>
	/// Summary description for ValueItemOwnerDraw.
	/// </summary>
	internal class ValueItemOwnerDraw : ValueItem, IPropertyGridCell
	{
    /// <summary>
    /// All drawing and input is delegated to this provider.
    /// </summary>
    private IGridCellContentProvider m_OwnerDrawCell;
		private bool m_PropertyHolderInitialized = false;

		public ValueItemOwnerDraw(IGridCellContentProvider ownerDrawCell)
		{
			m_OwnerDrawCell=ownerDrawCell;
		}

		public IGridCellContentProvider OwnDrawCell
		{
			get
			{
				return m_OwnerDrawCell;
			}
			set
			{
				m_OwnerDrawCell=value;
			}
		}

		public override void Draw(PaintEventArgs e)
		{
			// Fallback initialisation for when the property was set before it was valid; the flag
			// keeps the provider from being notified more than once here.
			if(!PropertyHolderInitialized && OwnDrawCell != null)
			{
				this.OwnDrawCell.OnPropertyHolderChange();
				PropertyHolderInitialized=true;
			}
			
			this.m_OwnerDrawCell.Draw(e);
		}

		public override bool NeedEditControl
		{
			get
			{
				return this.m_OwnerDrawCell.NeedEditControl;
			}
		}

		private bool PropertyHolderInitialized
		{
			get
			{
				return this.m_PropertyHolderInitialized;
			}
			set
			{
				this.m_PropertyHolderInitialized=value;
			}
		}

		public override Core Core
		{
			get
			{
				return base.Core;
			}
			set
			{
				base.Core=value;
				if(this.m_OwnerDrawCell != null)
				{
					// The provider gets the grid as its parent control and this cell as its host
					// each time the grid is assigned; Core is expected to be a Control.
					this.m_OwnerDrawCell.ParentControl=this.Core;
					this.m_OwnerDrawCell.Cell=this;
				}
			}
		}

		public override void Dispose()
		{
			System.IDisposable disposable = this.OwnDrawCell as System.IDisposable;
			if(disposable != null)
			{
				disposable.Dispose();
			}
			base.Dispose();
		}
		
    public override BasePropertyHolder Property
    {
      get
      {
        return base.Property;
      }
      set
      {
        base.Property=value;
        // Each valid property assignment notifies the provider at once, so a value change is shown
        // without waiting for a paint.
        if(Property != null && Property.IsValid)
        {
          this.OwnDrawCell.OnPropertyHolderChange();
          this.PropertyHolderInitialized = true;
        }
      }
    }

		#region Implementation of IPropertyGridCell
		
    public override void OnSizeChanged()
    {
      base.OnSizeChanged();
      OwnDrawCell.OnSizeChanged();
    }

		Color IPropertyGridCell.BackgroundColor
		{
			get
			{
				return this.BackgroundColor;
			}
		}
		
		Font IPropertyGridCell.Font
		{
			get
			{
				return this.Core.Font;
			}
		}
		
		int IPropertyGridCell.VerticalScrollOffset
		{
			get
			{
				return this.Core.VerticalScrollOffset;
			}
		}

		public override void OnKeyDown(KeyEventArgs e)
		{
			// The provider sees keys first; base handling runs only if it leaves the event
			// unhandled.
			this.OwnDrawCell.OnKeyDown(e);
			if(!e.Handled)
			{
				base.OnKeyDown(e);
			}
		}
		
		public override void OnKeyUp(KeyEventArgs e)
		{
			this.OwnDrawCell.OnKeyUp(e);
			if(!e.Handled)
			{
				base.OnKeyUp(e);
			}
		}

		public override void OnKeyPress(KeyPressEventArgs e)
		{
			// Key-press handling is optional: only providers implementing the extended interface
			// receive it.
			IGridCellContentProvider2 extendedProvider = OwnDrawCell as IGridCellContentProvider2;
			if(extendedProvider != null)
			{
				extendedProvider.OnKeyPress(e);
			}
			if (!e.Handled)
			{
				base.OnKeyPress(e);
			}
		}
		
		public override void OnMouseDown(MouseEventArgs e)
		{
      base.OnMouseDown(e);

      // Mouse events reach the provider only while the property is valid, as it is only drawn
      // then.
      if (this.Property != null && Property.IsValid)
      {
        // This should must be done before handle the event, to trigger a Recalculation
        // of the GridView.
        this.OwnDrawCell.OnMouseDown(e);
        // AddControl opens an edit control only while the provider's NeedEditControl asks for one.
        this.Core.AddControl(this);
        if (this.EditControl != null)
        {
          this.EditControl.FocusedEditControl();
        }
      }
    }

		public override void OnMouseEnter(EventArgs e)
		{
      base.OnMouseEnter(e);
      if (this.Property != null && Property.IsValid)
      {
        // This should must be done before handle the event, to trigger a Recalculation
        // of the GridView.
        this.OwnDrawCell.OnMouseEnter(e);
      }
    }
		
		public override void OnMouseLeave(EventArgs e)
		{
      base.OnMouseLeave(e);
      if (this.Property != null && Property.IsValid)
      {
        // This should must be done before handle the event, to trigger a Recalculation
        // of the GridView.
        this.OwnDrawCell.OnMouseLeave(e);
      }
    }
		
		public override void OnMouseMove(MouseEventArgs e)
		{
      base.OnMouseMove(e);
      if (this.Property != null && Property.IsValid)
      {
        // This should must be done before handle the event, to trigger a Recalculation
        // of the GridView.
        this.OwnDrawCell.OnMouseMove(e);
      }
    }
		
		public override void OnMouseUp(MouseEventArgs e)
		{
      if (this.Property != null && Property.IsValid)
      {
        // This should must be done before handle the event, to trigger a Recalculation
        // of the GridView.
			  this.OwnDrawCell.OnMouseUp(e);
      }
		}
		
		public override void OnMouseClick(MouseEventArgs e)
		{
      if (this.Property != null && Property.IsValid)
      {
        // This should must be done before handle the event, to trigger a Recalculation
        // of the GridView.
        this.OwnDrawCell.OnMouseClick(this,e);
      }
		}

    #endregion

    #region IPropertyGridCell Members
		public bool Capture
		{
			get
			{
				bool result = false;
				// Capture is shared through the grid: setting it takes over from any other
				// captured cell, and clearing it releases capture regardless of owner.
				if(this.Core.CapturedValueItem == this)
				{
					result = true;
				}
				return result;
			}
			set
			{
				if(value == true)
				{
					this.Core.CapturedValueItem = this;
				}
				else
				{
					this.Core.CapturedValueItem = null;
				}
			}
    }
    Control IPropertyGridCell.EditControl
    {
      get
      {
        Control result = this.EditControl;

        // A custom edit control hands out the control it wraps rather than itself.
        CustomEditControl ctrl = this.EditControl as CustomEditControl;
        if(ctrl != null)
        {
          result = ctrl.ControlProvider as System.Windows.Forms.Control;
        }

        return result;
      }
    }

    IPropertyHolder IPropertyGridCell.PropertyHolder
    {
      get
      {
        return this.Property;
      }
    }
    #endregion
	}
}
