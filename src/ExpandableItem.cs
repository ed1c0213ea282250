/*
 * Builds and lays out one expandable row of the property grid: a description cell left of the
 * separator, an optional value item right of it, and child rows built from the property holder's
 * children. Initialize turns each browsable child holder into a Table, a nested ExpandableItem
 * (initialized at once, so the subtree is built recursively) or a SimpleItem, linking siblings as
 * they are appended and reusing stored expand states. Setting Bounds places the description, the
 * value item and, when expanded, each child one below the other, then sizes this row to cover
 * them. Draw and QueryHitPoint depend on those bounds, and Expand, OnMouseDown and the Bounds
 * setter run Initialize first if it has not run yet.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace torneTec.Visualization.PropertyGrid
{
	/// <summary>
	/// Exposes its value item and property holder through ISupportValueItem and
	/// ISupportPropertyAccess, so callers can reach them without knowing the concrete row type.
	/// </summary>
	internal class ExpandableItem : GridBaseExpandableItem, ISupportValueItem, ISupportPropertyAccess
	{
		private DescriptionCell m_Description;
		private ExpandablePropertyHolder m_ExpandablePropertyHolder;
		private ValueItem m_ValueItem;
		private Rectangle m_ExpandableButtonBound;
        /// <summary>
        /// Tested by Expand, OnMouseDown and the Bounds setter so that child rows are built lazily,
        /// on first need.
        /// </summary>
        private bool m_IsInitailized = false;

		public ExpandableItem(DescriptionCell description, ExpandablePropertyHolder propHolder, Core core, IGridExpandable parent)
			: base(core, parent)
		{
			m_Description = description;
			// The cell gets this row as its owner before anything else uses it.
			m_Description.OwningItem = this;
			m_ExpandablePropertyHolder = propHolder;
			
			// Only the value item is created here; child rows wait for Initialize.
			InitializeNew();
		}

		public override void Update()
		{
			// Initialize all, the holder's children included, over the value now set.
			foreach (GridBaseItem item in Childs)
			{
				item.Dispose();
			}
			// Clearing the holder's flag makes Initialize re-read the property through
			// Property.Update instead of reusing the old child holders.
			Property.IsInitialized = false;
			Initialize();
			// The child rows were rebuilt, so the grid's total extent has to be recomputed.
			Core.UpdateExtent();
		}

        public bool IsInitailized
        {
            get { return m_IsInitailized; }
            set { m_IsInitailized = value; }
        }

		private void InitializeNew()
		{
			// A null result leaves the row without a value part; Draw, QueryHitPoint, OnKeyDown
			// and the Bounds setter all check for it.
			ValueItem = Core.ParentGrid.TypeFactory.GetValueItem(Property);
			if (m_ValueItem != null)
			{
				ValueItem.Core = this.Core;
				ValueItem.Property = this.Property;
				ValueItem.OwningItem = this;
			}
		}

		/// <summary>
		/// EventHandler for showing a Tooltip when mouse enters
		/// </summary>
		/// <param name="e"></param>
		public override void OnMouseEnter(EventArgs e)
		{
			if (Property.Description != null)
			{
				this.SetToolTip(Property.Description);
			}
			
			base.OnMouseEnter (e);
		}

		public void Initialize()
		{
            // Set before anything is built, so a nested Expand or Bounds call made while building
            // sees the row as initialized and does not start a second pass.
            m_IsInitailized = true;

            if (!Property.IsInitialized)
            {
				Property.Update();
				// Fires only when the holder had to be re-read, not on every Initialize.
				Core.PropertyIdentifierCollector.FireEndCollecting();
            }
            
			// Clearing first keeps a repeated pass from appending to the previous child list.
			this.Childs.Clear();
			
			foreach (BasePropertyHolder bpHolder in Property.Childs)
			{
				ExpandablePropertyHolder eBpHolder = bpHolder as ExpandablePropertyHolder;

				if (eBpHolder != null)
				{
					// Nested expandable holders are brought up to date before their visible child
					// count and children are examined below.
					if (!eBpHolder.IsInitialized)
					{
						eBpHolder.Update();
					}
				}

				if (bpHolder.IsBrowsable)
				{
					if (bpHolder is TablePropertyHolder)
					{
						Table newTable = new Table(bpHolder as TablePropertyHolder, Core, this);
						if(ExpandStateHolder != null)
						{
							ExpandStateHolder expandHolder = null;
                            // Expand state is looked up by name, type and the first reflected
                            // object, so a table reopens as it was left; if none is stored, a new
                            // state starts from the holder's initial-expanded flag.
                            if (!ExpandStateHolder.TryGetState(bpHolder.Name, bpHolder.PropertyType, bpHolder.ReflectedObjects[0], out expandHolder))
							{
								expandHolder = this.ExpandStateHolder.CreateStateHolder(bpHolder.Name, bpHolder.PropertyType, ((TablePropertyHolder)bpHolder).IsInitialExanded);
							}
							newTable.ExpandStateHolder = expandHolder;
						}
						
						AddChild(newTable);
					}
					else if (bpHolder is ExpandablePropertyHolder && ((ExpandablePropertyHolder)bpHolder).VisibleChildCount == 1 && ((ExpandablePropertyHolder)bpHolder).BrowsableChildProperties[0] is TablePropertyHolder)
					{
						TablePropertyHolder tableProperty = ((ExpandablePropertyHolder)bpHolder).BrowsableChildProperties[0] as TablePropertyHolder;

						Table newTable = new Table(tableProperty, Core, this);
						if (ExpandStateHolder != null)
						{
							ExpandStateHolder expandHolder = null;
                            if (!ExpandStateHolder.TryGetState(bpHolder.Name, bpHolder.PropertyType, tableProperty.ReflectedObjects[0], out expandHolder))
							{
								expandHolder = this.ExpandStateHolder.CreateStateHolder(bpHolder.Name, bpHolder.PropertyType, tableProperty.IsInitialExanded);
							}
							newTable.ExpandStateHolder = expandHolder;
						}
						
						AddChild(newTable);
					}
					else if (bpHolder is ExpandablePropertyHolder &&	((ExpandablePropertyHolder)bpHolder).VisibleChildCount == 0 &&
																	((ExpandablePropertyHolder)bpHolder).Childs.Count == 1 &&
																	((ExpandablePropertyHolder)bpHolder).Childs[0].Name == "Count")
					{

					}
					else if (bpHolder is ExpandablePropertyHolder)
					{
						// Any other expandable holder becomes a nested ExpandableItem that is
						// initialized right away, so its whole subtree exists before it is added.
						ExpandablePropertyHolder expBpHolder = bpHolder as ExpandablePropertyHolder;
						DescriptionCell newDescription = new DescriptionCell(bpHolder, Core, this);
						
						ExpandableItem newItem = new ExpandableItem(newDescription, expBpHolder, this.Core, this);
						if (ExpandStateHolder != null)
						{
							ExpandStateHolder expandHolder = null;
                            if (!ExpandStateHolder.TryGetState(expBpHolder.Name, expBpHolder.PropertyType, expBpHolder.ReflectedObjects[0], out expandHolder))
							{
								expandHolder = this.ExpandStateHolder.CreateStateHolder( expBpHolder.Name, expBpHolder.PropertyType, expBpHolder.IsInitialExanded);
							}
							newItem.ExpandStateHolder = expandHolder;
						}
						newItem.Initialize();

						AddChild(newItem);
					}
					else if (bpHolder != null)
					{
						// Plain holders become SimpleItem rows; a null value item is passed on
						// unchanged.
						BasePropertyHolder simpleBpHolder = bpHolder;
						ValueItem sValueItem = Core.ParentGrid.TypeFactory.GetValueItem(simpleBpHolder);
						DescriptionCell sDescription = new DescriptionCell(bpHolder, Core, this);
						if (sValueItem != null)
						{
							sValueItem.Property = simpleBpHolder;
							sValueItem.Core = this.Core;
						}
						SimpleItem newSimpleItem = new SimpleItem(sDescription, sValueItem, this.Core, this);
						AddChild(newSimpleItem);
					}
				}
			}
		}
		
		/// <summary>
		/// adds a subordinate 'Child'
		/// </summary>
		/// <param name="nextItem"></param>
		private void AddChild(GridBaseItem nextItem)
		{
			// Links the new item with the current last child in both directions; the first child
			// gets no PrevSibling.
			if (this.Childs.Count != 0)
			{
				this.Childs[Childs.Count - 1].NextSibling = nextItem;
				nextItem.PrevSibling = this.Childs[Childs.Count - 1];
			}
			this.Childs.Add(nextItem);
		}

		public ExpandablePropertyHolder Property
		{
			get
			{
				return m_ExpandablePropertyHolder;
			}
		}
				
		public override void Draw(PaintEventArgs e)
		{
			Rectangle fullSizedBounds = this.Bounds;
			// In flat style this row paints no header of its own; only its children are drawn.
			if(this.FlatChildStyle == true)
			{
				fullSizedBounds.Height = 0;
			}
			if(!this.FlatChildStyle)
			{
				e.Graphics.DrawRectangle(SystemPens.ActiveBorder, fullSizedBounds);
			
				if(this.IsSelected)
				{
					Rectangle selectionBound = fullSizedBounds;
					// The selection covers only the description side, from the row's left edge to
					// the separator, and one cell high.
					selectionBound.Width = this.Core.SeperatorPosition - selectionBound.X ;
					selectionBound.Height = this.Core.CellHeight;
					if (Core.HasFocus)
					{
						e.Graphics.FillRectangle(SystemBrushes.Highlight, selectionBound);
					}
					else
					{
						e.Graphics.FillRectangle(SystemBrushes.Control, selectionBound);
					}
					
				}

				m_Description.IsSelected = this.IsSelected;
				// The description is shown read-only when dependencies or the parent lock the
				// property, or when its validator rejects the value.
				if (Property.IsReadOnlyByDependencies || Property.IsReadOnlyByParent || !Property.IsValidByValidator)
				{
					m_Description.IsReadOnly = true;
				}
				else
				{
					m_Description.IsReadOnly = false;
				}

				if (this.IsSelected)
				{
					m_Description.BackgroundColor = SystemColors.Highlight;
				}
				else
				{
					m_Description.BackgroundColor = this.BackgroundColor;
				}
				m_Description.Draw(e);

				e.Graphics.DrawRectangle(
					SystemPens.ActiveBorder, 
					new Rectangle(this.Bounds.X, this.Bounds.Y,
					this.Core.SeperatorPosition - this.Bounds.X,
					this.Core.CellHeight)
				);

				XGridRenderer.DrawGlyph(e.Graphics, m_ExpandableButtonBound, this.IsExpanded, this.IsSelected);
				e.Graphics.DrawLine(SystemPens.ActiveBorder, this.Core.SeperatorPosition, this.Bounds.Y, this.Core.SeperatorPosition, this.Bounds.Y + this.Core.CellHeight);

				// The value area starts one pixel past the separator and one below the top, so
				// border lines stay visible, and runs to the row's right edge: X 0, width 200,
				// separator 80 gives x 81, width 119, ending at 200.
				Rectangle valueBounds = new Rectangle(this.Core.SeperatorPosition + 1, Bounds.Y + 1, Bounds.Width - this.Core.SeperatorPosition + Bounds.X -1 , this.Core.CellHeight - 1);
				SolidBrush valueBrush = new SolidBrush(Core.BackColor);
				e.Graphics.FillRectangle(valueBrush, valueBounds);
				valueBrush.Dispose();
			    // The value is painted only while the holder reports it valid; otherwise the area
			    // stays blank.
			    if (ValueItem != null && ValueItem.Property.IsValid==true)
				{
					ValueItem.Draw(e);
				}
			}

			if (this.IsExpanded)
			{
				foreach (GridBaseItem item in Childs)
				{
					Rectangle itemBound = item.Bounds;
					// Children lie top to bottom, so drawing stops at the first child that starts
					// below the clip area.
					if(itemBound.Y >= e.ClipRectangle.Height + e.ClipRectangle.Y)
					{
						break;
					}
					item.Draw(e);
				}
				if(!this.FlatChildStyle)
				{
					// The left stripe runs beside the children, starting just below this row's
					// header cell.
					Rectangle stripe = this.Bounds;
					stripe.Width = this.LeftBorderSize;
					stripe.Height -= this.Core.CellHeight;
					stripe.Y = this.Bounds.Y + this.Core.CellHeight+1;
					XGridRenderer.DrawLeftBorder(e.Graphics, stripe);
				}
			}
		}

		/// <summary>
		/// Returns the value item when the point lies on it, else the deepest child hit, else this
		/// row; returns null when the point lies outside the row.
		/// </summary>
		public override IGridItem QueryHitPoint  (int x, int y)
		{
			IGridItem hitted = null;
			Rectangle clientArea = this.Bounds;
			if (clientArea.Contains(x, y))
			{
				hitted = this;
				if(!FlatChildStyle)
				{
					if (ValueItem != null && ValueItem.Bounds.Contains(x,y))
					{
						return ValueItem;
					}
				}
				if (this.IsExpanded)
				{
					foreach (GridBaseItem childItem in this.Childs)
					{
						IGridItem retItem;
						if ((retItem = childItem.QueryHitPoint(x, y)) != null)
						{
							return retItem;
						}
					}
				}
			}
			return hitted;
		}

		public override void OnMouseDown(MouseEventArgs e)
		{
            if (!m_IsInitailized)
            {
                Initialize();
            }
 
            // While an edit control is open, a click on this row only writes its value back and
            // does nothing else.
            if (ValueItem != null && ValueItem.EditControl != null)
            {
                ValueItem.EditControl.WriteValue();
                return;
            }
 
            base.OnMouseClick(e);
            
			this.Core.SelectItem(this);
			// The glyph rectangle is in client coordinates, like the mouse position. A position of
			// (-1,-1) counts as a toggle request that does not come from a real mouse position.
			if (m_ExpandableButtonBound.Contains(e.X, e.Y) || (e.X == -1 && e.Y == -1))
			{
                if (IsExpanded)
                {
                    Collapse();
                }
                else
				{
					this.Expand();
				}
			}
		}

		public override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown (e);

			// Keys the base class leaves unhandled are passed on to the value item.
			if(!e.Handled && ValueItem != null)
			{
				ValueItem.OnKeyDown(e);
			}
		}

		public ValueItem ValueItem
		{
			get
			{
				return m_ValueItem;
			}
			set
			{
				m_ValueItem = value;
			}
		}

		public override void Expand()
		{
            // Children are built before base.Expand, so the expanded row has items to show.
            if (!m_IsInitailized)
            {
                Initialize();
            }
			
            base.Expand();
		}

		public override void Collapse()
		{
			base.Collapse();
		}

		internal DescriptionCell Description
		{
			get
			{
				return m_Description;
			}
			set
			{
				m_Description = value;
			}
		}

		#region IGridItem

		public override Rectangle Bounds
		{
			get
			{
				return base.Bounds;
			}
			set
			{
				// The description sits right of the 14-pixel glyph area, up to the separator:
				// value (10, 40, 300, 20) with separator 120 gives (24, 41, 96, 19).
				if (Description != null)
				{
					Rectangle bound = value;
					bound.Width = Core.SeperatorPosition - value.X;
					bound.X += 14;
					bound.Width -= 14;
					bound.Y += 1;
					bound.Height -= 1;
					Description.Bounds = bound;
				}

				if (ValueItem != null)
				{
					// With the same values the value item gets (121, 41, 189, 19), ending at the
					// row's right edge 310.
					Rectangle bound = new Rectangle(Core.SeperatorPosition, value.Y, value.Width - Core.SeperatorPosition + value.X, value.Height);
					bound.X += 1;
					bound.Width -= 1;
					bound.Y += 1;
					bound.Height -= 1;
					ValueItem.Bounds = bound;
				}
			
				Rectangle bounds = value;
				
				// The first child goes one cell below the row's top, indented by the left border
				// stripe; in flat style it starts at the row's own top.
				Rectangle nextChildBound = new Rectangle(bounds.X, bounds.Y + this.Core.CellHeight, bounds.Width, this.Core.CellHeight);
				nextChildBound.X += this.LeftBorderSize;
				nextChildBound.Width -= this.LeftBorderSize;

				if (this.FlatChildStyle)
				{
					nextChildBound = new Rectangle(bounds.X, bounds.Y , bounds.Width, this.Core.CellHeight);
				}

				if (this.IsExpanded)
				{
					if (! this.IsInitailized)
					{
						this.Initialize();
					}
					foreach (GridBaseItem child in this.Childs)
					{
						child.Bounds = nextChildBound;
						// Each child's height is read back after it is set, because an expanded
						// child grows to cover its own children.
						nextChildBound.Y += child.Bounds.Height;
					}
				}
				
				// The height ignores the incoming one: one CellHeight plus all children when
				// expanded, just CellHeight when collapsed, and zero in flat style when collapsed.
				bounds.Height = nextChildBound.Y - value.Y;
				
				base.Bounds = bounds;
				// The 12 by 12 glyph box sits 4 pixels in from the left; with CellHeight 20 its
				// top is Y + 5.
				m_ExpandableButtonBound = new Rectangle(Bounds.X + 4, this.Bounds.Y + Core.CellHeight / 2 - 5, 12, 12);
			}
		}


		#endregion

		#region ISupporPropertyAccess Members

		/// <summary>
		/// The explicit implementation hands out the same holder typed as BasePropertyHolder.
		/// </summary>
		BasePropertyHolder ISupportPropertyAccess.Property
		{
			get { return Property; }
		}

		#endregion
	}
}
