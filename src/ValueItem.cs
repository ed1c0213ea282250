/*
 * Abstract grid cell that shows one property holder's value and links it to Core's in-place
 * editing. Assigning Property subscribes the item to the holder's value-change, editor-request and
 * validation-failure events. The last two ask Core to attach an edit control and then focus it,
 * while a value change may close an active editor and repaints the owning item. Mouse and key
 * input arrive through the virtual On... methods, which select the owning item in Core and route
 * Ctrl+A/C/X/V to the edit control. Subclasses supply Draw and may override the input handlers.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace torneTec.Visualization.PropertyGrid
{
	internal abstract partial class ValueItem : IGridItem, IDisposable, ISupportPropertyAccess
	{
		#region Private members

		/// <summary>
		/// Guards Dispose so that unsubscribing and disposing happen at most once, whether Dispose
		/// is called directly or from the finalizer.
		/// </summary>
		private bool m_Disposed = false;
		private BasePropertyHolder m_PropertyHolder;
		private bool m_IsSelected;
		private StringFormat m_StringFormat;
		private Rectangle m_Bounds;
		private Core m_Core;
		private BaseEditControl m_EditControl;
		private Color m_BackgroundColor;
		/// <summary>
		/// The grid item this cell belongs to; selection and repainting use its bounds rather than
		/// the cell's own.
		/// </summary>
		private IGridItem m_OwningItem;


		#endregion
		
		#region Constructors, Destructors

		public ValueItem()
		{
			Initialize();
			// The background is the system window colour until BackgroundColor is set.
			m_BackgroundColor = SystemColors.Window;
		}

		~ValueItem() 
		{
			// The finalizer runs the same Dispose, so an item that was never disposed still
			// detaches from its holder and disposes it when collected.
			Dispose();
		}

		#endregion
		
		#region Overrideable protected methods

		//////////////////////////////////////////////////////////////////////////
		internal event EventHandler EditControlRemoved;

		//////////////////////////////////////////////////////////////////////////
		public virtual void OnSizeChanged()
		{

		}

		//////////////////////////////////////////////////////////////////////////
		protected internal virtual void OnEditControlRemoved()
		{
			if (EditControlRemoved != null) 
			{
				EditControlRemoved(this, new EventArgs());
			}
		}

		#endregion
		
		#region Public properties

		//////////////////////////////////////////////////////////////////////////
		public Rectangle Bounds
		{
			get
			{
				return(m_Bounds);
			}		
			set
			{
				// OnSizeChanged fires only when the rectangle actually differs, so assigning equal
				// bounds again does nothing.
				if (!m_Bounds.Equals(value)) 
				{
					m_Bounds = value;
					OnSizeChanged();
				}
			}
		}

		//////////////////////////////////////////////////////////////////////////
		public StringFormat StringFormat
		{
			get
			{
				return(m_StringFormat);
			}
			set
			{
				m_StringFormat = value;
			}
		}

		//////////////////////////////////////////////////////////////////////////
		public BaseEditControl EditControl
		{
			get
			{
				return(m_EditControl);
			}
			set
			{
				// The old control's back-link is cleared only when null is assigned, and any
				// control assigned is pointed back at this item. Assigning null raises
				// EditControlRemoved even if no control was set before.
				if (value == null && m_EditControl != null) 
				{
					m_EditControl.OwningValueItem = null;
				}
				m_EditControl = value;
				if (m_EditControl != null) 
				{
					m_EditControl.OwningValueItem = this;
				}
				if (m_EditControl == null) 
				{
					OnEditControlRemoved();
				}
			}		
		}
		
		//////////////////////////////////////////////////////////////////////////
		public Color BackgroundColor
		{
			get
			{
				return(m_BackgroundColor);
			}
			set
			{
				m_BackgroundColor = value;
			}
		}
		//////////////////////////////////////////////////////////////////////////
		public void DrawBackground(PaintEventArgs e, Rectangle rec)
		{
			SolidBrush backgroundBrush = new SolidBrush(BackgroundColor);
			
			e.Graphics.FillRectangle(backgroundBrush, rec);

			backgroundBrush.Dispose();
		}

		//////////////////////////////////////////////////////////////////////////
		public virtual BasePropertyHolder Property
		{
			get
			{
				return(m_PropertyHolder);
			}
			// The handlers on an earlier holder are detached before they are attached to the new
			// one, so assigning the same holder twice runs each event once.
			set
			{
				if (m_PropertyHolder != null)
				{
					m_PropertyHolder.InternalValueChanged -= new ValueChangeEventHandler(OnValueChanged);
					m_PropertyHolder.EditorRequested -= new EventHandler(PropertyHolder_EditorRequested);
					m_PropertyHolder.SetValueFailedByValidator -= new EventHandler(m_PropertyHolder_SetValueFailedByValidator);
				}
				m_PropertyHolder = value;
				
				if (m_PropertyHolder != null)
				{
					m_PropertyHolder.InternalValueChanged += new ValueChangeEventHandler(OnValueChanged);
					m_PropertyHolder.EditorRequested += new EventHandler(PropertyHolder_EditorRequested);
					m_PropertyHolder.SetValueFailedByValidator += new EventHandler(m_PropertyHolder_SetValueFailedByValidator);
				}
			}
		}

		//////////////////////////////////////////////////////////////////////////
		private void m_PropertyHolder_SetValueFailedByValidator(object sender, EventArgs e)
		{
			// A validator rejected the value, so Core is asked to attach an editor to this cell.
			// If one was attached, it is focused with all its content selected.
			Core.AddControl(this);
			
			if (EditControl != null)
			{
				BaseEditControl edit = EditControl;
				edit.FocusedEditControl();
				edit.SelectAll();
			}
		}

		//////////////////////////////////////////////////////////////////////////
		private void PropertyHolder_EditorRequested(object sender, EventArgs e)
		{
			// Same as the validator path, but without selecting the content.
			Core.AddControl(this);

			if (EditControl != null)
			{
				EditControl.FocusedEditControl();
			}
		}


		//////////////////////////////////////////////////////////////////////////
		/// <!doctext ValueItem_OnValueChanged>
		///		Handles the OnValueChanged events from PropertyHolder.<br/>
		///		Ingores the event while value item is loading.
		/// <param name="sender">
		///		Requesting object.
		///	</param>
		///	<param name="eventArgs">
		///		Value change arguments.
		///	</param>
		/// </!doctext>
		public virtual void OnValueChanged(object sender, ValueChangeEventArgs eventArgs)
		{
			if (Property != null) 
			{
				// If the property has become read-only through its parent or its dependencies and
				// this cell holds the active editor, the editor is removed with false, the same
				// argument Escape passes in BaseEditControl.
				if (Property.IsReadOnlyByParent || Property.IsReadOnlyByDependencies) 
				{
					if (Core != null && Core.CurrentActiveCell != null && Core.CurrentActiveCell == this) 
					{
						Core.RemoveControl(false);
					}
				}
			}
			// Without an owning item, nothing is repainted.
			if (OwningItem != null) 
			{
				Core.Invalidate(OwningItem.Bounds);
			}
		}
		#endregion
		
		#region Public methods
		//////////////////////////////////////////////////////////////////////////
		public virtual void OnMouseClick(MouseEventArgs e)
		{

		}

		//////////////////////////////////////////////////////////////////////////
		public virtual IGridItem QueryHitPoint(int x, int y)
		{
			IGridItem hitItem = null;

			// Hit-testing checks only the cell's own bounds. For example, bounds (100,20,80,18)
			// contain (150,30) but not (180,30), because the right edge is exclusive.
			if (this.Bounds.Contains(x, y)) 
			{
				hitItem = this;
			}
			return(hitItem);
		}

		//////////////////////////////////////////////////////////////////////////
		public virtual bool NeedEditControl
		{
			get
			{
				// Cells want an editor by default; OnKeyDown attaches one for clipboard shortcuts
				// only when this is true.
				return(true);
			}
		}

		//////////////////////////////////////////////////////////////////////////
		public virtual bool IsReadOnly
		{
			get
			{
				// Reads straight through to the holder, so Property must be set first.
				return(Property.IsReadOnly);
			}
		}
		#endregion

		#region Private methods

		private void Initialize()
		{
			// Values draw on a single line, left-aligned and centred vertically.
			m_StringFormat = new StringFormat();
			m_StringFormat.FormatFlags = StringFormatFlags.NoWrap;
			m_StringFormat.Alignment = StringAlignment.Near;
			m_StringFormat.LineAlignment = StringAlignment.Center;
		}
		//////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// Mouse down event.
		/// </summary>
		public event MouseEventHandler MouseDown;
		/// <summary>
		/// Mouse up event.
		/// </summary>
		public event MouseEventHandler MouseUp;
		/// <summary>
		/// Context menu needed event.
		/// </summary>
		public event ContextMenuRequiredHandler ContextMenuRequired;
		//////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// Invokes MouseUp event.
		/// </summary>
		public virtual void OnMouseUp(MouseEventArgs e)
		{
			if (MouseUp != null) 
			{
				MouseUp(this, e);
			}
		}
	
		public virtual void OnMouseDown(MouseEventArgs e)
		{
			
			// An invalid value still selects the owning item and repaints, but it neither marks
			// the value dirty nor raises MouseDown.
			if (Property != null && !Property.IsValid)
			{
				Rectangle newInvalLargeRect;
				Rectangle oldSelectedBounds = Rectangle.Empty;

				// The bounds are read before SelectItem, so they belong to the previous selection.
				if (Core.SelectedItem != null)
				{
					oldSelectedBounds = Core.SelectedItem.Bounds;
				}
				// Repainting the union covers both the item losing and the item gaining selection.
				// For example, old bounds (0,0,200,18) and new bounds (0,36,200,18) give
				// (0,0,200,54). An old selection whose bounds are empty is treated as no
				// selection.
				if (oldSelectedBounds != Rectangle.Empty) 
				{
					newInvalLargeRect = Rectangle.Union (oldSelectedBounds, OwningItem.Bounds);
				}
				else 
				{
					newInvalLargeRect = OwningItem.Bounds;
				}
				Core.SelectItem(OwningItem);
				Core.Invalidate(newInvalLargeRect);
			}
			else
			{
				// A valid value is marked dirty on every mouse-down, before selection and before
				// MouseDown subscribers run.
				if (Property != null) Property.IsValueDirty = true;
				if (OwningItem != null) 
				{
					Rectangle newInvalLargeRect;
					Rectangle oldSelectedBounds = Rectangle.Empty;

					if (Core.SelectedItem != null)
					{
						oldSelectedBounds = Core.SelectedItem.Bounds;
					}
					if (oldSelectedBounds != Rectangle.Empty) 
					{
						newInvalLargeRect = Rectangle.Union (oldSelectedBounds, OwningItem.Bounds);
					}
					else 
					{
						newInvalLargeRect = OwningItem.Bounds;
					}

					Core.SelectItem(OwningItem);
					Core.Invalidate(newInvalLargeRect);
				}

				if (MouseDown != null) 
				{
					MouseDown(this, e);
				}
			}
		}

		//////////////////////////////////////////////////////////////////////////
		public virtual void OnMouseEnter(System.EventArgs e)
		{
			// The tooltip shows the property description one cell height below the cell's top
			// edge. With Bounds.Y at 40 and CellHeight at 18, it appears at Y 58.
			Core.ToolTip.SetToolTip(Core, Property.Description, new Point(Bounds.X, Bounds.Y + Core.CellHeight));
		}

		//////////////////////////////////////////////////////////////////////////
		public virtual void OnMouseLeave(System.EventArgs e)
		{
			Core.ToolTip.RemoveAll();
		}

		//////////////////////////////////////////////////////////////////////////
		public virtual void OnMouseMove(MouseEventArgs e)
		{
		}

		//////////////////////////////////////////////////////////////////////////
		/// <summary>
		///	Dispose all allocated resources.
		/// </summary>
		public virtual void Dispose()
		{
			if (!m_Disposed) 
			{
				// The same three handlers that the Property setter attached are removed before the
				// holder itself is disposed, so disposing the item also ends its holder.
				if (Property != null) 
				{
					Property.InternalValueChanged -= new ValueChangeEventHandler(OnValueChanged);
					Property.EditorRequested -= new EventHandler(PropertyHolder_EditorRequested);
					Property.SetValueFailedByValidator -= new EventHandler(m_PropertyHolder_SetValueFailedByValidator);
					Property.Dispose();
				}
				m_StringFormat.Dispose();

				m_Disposed = true;
			}
		}

		//////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// KeyUp Event
		/// </summary>
		public virtual void OnKeyUp(KeyEventArgs e)
		{
		}
		//////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// KeyPress Event
		/// </summary>
		public virtual void OnKeyPress(KeyPressEventArgs e)
		{
		}
		//////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// KeyDown Event
		/// </summary>
		public virtual void OnKeyDown(KeyEventArgs e)
		{
			// Modifiers must equal Control exactly, so Ctrl+Shift+C and similar combinations pass
			// through.
			if (e.Modifiers == Keys.Control) 
			{
				if (e.KeyCode == Keys.A || e.KeyCode == Keys.C || e.KeyCode == Keys.X || e.KeyCode == Keys.V)
				{
					if (NeedEditControl) 
					{
						Core.AddControl(this);
					}
					// The editor is focused before the clipboard action runs. If no editor exists,
					// the keys are still marked handled and suppressed.
					if (EditControl != null) 
					{

						EditControl.FocusedEditControl();
						switch (e.KeyCode) 
						{
							case Keys.A:
								EditControl.SelectAll();
								break;
							case Keys.C:
								EditControl.CopyAll();
								break;
							case Keys.X:
								EditControl.CutAll();
								break;
							case Keys.V:
								EditControl.PasteAll();
								break;
						}
					}
					e.Handled = true;
					e.SuppressKeyPress = true;
				}
			}
		}
		#endregion

//////////////////////////////////////////////////////////////////////////
		#region IGridItem implementation
		private int m_Index = -1;

		#region Public methods
		public bool IsSelected
		{
			get
			{
				return(m_IsSelected);
			}
			set
			{
				m_IsSelected = value;
			}
		}
		/// <summary>
		/// A value cell has no siblings: both links read null, and assignments are dropped.
		/// </summary>
		public IGridItem PrevSibling
		{
			get
			{
				return (null);
			}
			set
			{
			}
		}
		public IGridItem NextSibling
		{
			get
			{
				return (null);
			}
			set
			{
			}
		}
		public abstract void Draw(PaintEventArgs e);

		//////////////////////////////////////////////////////////////////////////
		public virtual void OnMouseDoubleClick(System.Windows.Forms.MouseEventArgs e)
		{

		}

		//////////////////////////////////////////////////////////////////////////
		public ContextMenuStrip GetContexteMenu(Point p)
		{
			ContextMenuStrip strip = null;

			// Without a ContextMenuRequired subscriber, no menu is returned; otherwise the
			// subscriber's strip, possibly null, is returned as is.
			if (ContextMenuRequired != null) 
			{
				strip = ContextMenuRequired(this, new ContextMenuRequiredEventArgs(p));
			}
			return(strip);
		}

		//////////////////////////////////////////////////////////////////////////
		public ContextMenuStrip GetContexteMenuAndPosition(out Point p)
		{
			// Always reports no menu at an empty point.
			p = Point.Empty;
			return(null);
		}
		//////////////////////////////////////////////////////////////////////////
		public virtual Core Core
		{
			get
			{
				return(m_Core);
			}
			set
			{
				m_Core = value;
			}
		}

		//////////////////////////////////////////////////////////////////////////
		public int Index
		{
			get
			{
				return(m_Index);
			}
			set
			{
				m_Index = value;
			}
		}

		//////////////////////////////////////////////////////////////////////////
		public IGridItem OwningItem
		{
			get
			{
				return(m_OwningItem);
			}
			set
			{
				m_OwningItem = value;
			}
		}

		//////////////////////////////////////////////////////////////////////////
		BasePropertyHolder ISupportPropertyAccess.Property
		{
			get
			{
				// Explicit interface access goes through the virtual Property, so overrides in
				// subclasses apply.
				return (Property);
			}
		}
		#endregion
		#endregion
	}
}
