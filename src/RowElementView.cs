/*
 * Lays out, draws and handles keyboard input for one row of a table: a description cell at the
 * left, followed by one value cell per browsable child of the row's container. The row gets its
 * container and table from its context, takes column widths from the table's separator region, and
 * sends key and mouse input to the cell at the table's selected column index. Initialize, called
 * by the constructor, builds the cells and hooks their context-menu and mouse events, and Dispose
 * unhooks them. Moving, adding and removing rows is left to the table.
 */
namespace torneTec.Visualization.PropertyGrid
{
	using System.Collections.Generic;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Windows.Forms;

	/// <summary>
	/// This is the view for objects within a <see cref="TableView"/>.
	/// </summary>
	internal class RowElementView : ElementView
	{
		#region Construction and Destruction
		/// <summary>
		/// Initializes a new instance of the <see cref="RowElementView"/> class.
		/// </summary>
		/// <param name="context">Describes the environment in wich this <see cref="ElementView"/> is embedded.
		/// </param>
		/// <param name="index">The index.</param>
		public RowElementView(ElementViewContext context, int index) : base(context)
		{
			this.Index = index;
			this.Cells = new List<ValueElementView>();
			this.Initialize();
		}

		#endregion

		#region Auto-Implemented Properties

		public List<ValueElementView> Cells { get; private set; }

		/// <summary>
		/// Gets the description.
		/// </summary>
		/// <value>The description.</value>
		public RowElementDescriptionView Description { get; private set; }

		/// <summary>
		/// Gets or sets the index.
		/// </summary>
		/// <value>The index.</value>
		public int Index { get; private set; }

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the bounds of the graphical element.
		/// </summary>
		/// <value>The new bounds of the graphical element.</value>
		public override Rectangle Bounds
		{
			get
			{
				return base.Bounds;
			}
				
			set
			{
				// The row height always comes from the row container; the height passed in is
				// discarded.
				value.Height = this.Property.CellHeight;

				Rectangle elementBounds = value;

				// Now adjust the display area for the borders and the RowElementDescriptionView.
				elementBounds.Y += 1;
				elementBounds.Height -= 1;
				elementBounds.X += 1;
				elementBounds.Width -= 1;

				// Separator 0 holds the description column width, which replaces the width
				// adjusted above, minus the table's left border; with separator 0 at 120 and a
				// left border of 10, the description is 110 wide.
				elementBounds.Width = this.Table.Seperators.GetSeperatorPosition(0);
				elementBounds.Width -= this.Table.LeftBorderSize;

				// With a visible scroll bar, the description is shifted right by the scroll value,
				// and the cell start subtracts it again below. For example, value.X 0, scroll 30
				// and width 110 put the description at X 31 and the first cell after X 111.
				int offset = 0;
				if (this.Table.ScrollBar != null)
				{
					if (this.Table.ScrollBar.Visible)
					{
						offset = this.Table.ScrollBar.Value;
					}
				}

				// A row without cells lets the description stretch to the right edge of the
				// visible area.
				if (this.Cells.Count == 0)
				{
					this.Description.Bounds = new Rectangle(
						elementBounds.X + offset, 
						elementBounds.Y, 
						this.Core.VisibleBounds.Width - (elementBounds.X + offset), 
						elementBounds.Height);
				}
				else
				{
					this.Description.Bounds = new Rectangle(
						elementBounds.X + offset, 
						elementBounds.Y, 
						elementBounds.Width, 
						elementBounds.Height);
				}

				elementBounds.X = this.Description.Bounds.X + this.Description.Bounds.Width - offset;

				// Cell i takes its width from separator i+1, minus one for the grid line, and
				// starts one pixel right of the previous cell's end; separators [120, 80, 60] give
				// cells 79 and 59 wide.
				int anchorIndex = 1;
				foreach (ValueElementView cell in this.Cells)
				{
					cell.Bounds = new Rectangle(
						elementBounds.X + 1,
						elementBounds.Y, 
						this.Table.Seperators.GetSeperatorPosition(anchorIndex) - 1,
						this.Core.CellHeight - 1);
					elementBounds.X = cell.Bounds.X + cell.Bounds.Width;
					anchorIndex++;
				}

				// The row's own width then reaches from the incoming X to the end of the last
				// cell.
				value.Width = elementBounds.X - value.X;
				base.Bounds = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this instance is selected.
		/// </summary>
		/// <value><c>true</c> if this instance is selected; otherwise, <c>false</c>.</value>
		public override bool IsSelected
		{
			get
			{
				return base.IsSelected;
			}
				
			set
			{
				// The table's selection callback fires only on a real change: with this row's
				// index when selected, and with an empty array when deselected. The base value is
				// stored in either case.
				if (base.IsSelected != value)
				{
					if (this.Table.Property.SupportsSelectionCallBack)
					{
						if (value)	
						{
							this.Table.Property.SelectionChanged(new int[] { this.Index });
						}
						else
						{
							this.Table.Property.SelectionChanged(new int[] { });				
						}
					}
				}
				base.IsSelected = value;
			}
		}

		/// <summary>
		/// Gets the property holding the information to build the <see cref="RowElementView" />.
		/// </summary>
		internal RowPropertyContainer Property
		{
			get
			{
				// Null when there is no context or the context's property is not a
				// RowPropertyContainer.
				if (this.Context == null)
				{
					return null;
				}

				return this.Context.Property as RowPropertyContainer;
			}
		}

		public TableView Table
		{
			get
			{
				// Null when there is no context or the context's parent is not a TableView.
				if (this.Context == null)
				{
					return null;
				}
				
				return this.Context.Parent as TableView;
			}
		}
				
		#endregion
		
		#region Public Methods

		/// <summary>
		/// Releases all resources used by this instance.
		/// </summary>
		public override void Dispose()
		{
			// Unhooks the handlers added in Initialize before disposing each cell, then disposes
			// the row container as well.
			foreach (ValueElementView cell in this.Cells)
			{
				cell.ContextMenuRequired -= this.cell_ContextMenuRequired;
				cell.MouseDown -= this.cell_MouseDown;
				cell.MouseUp -= this.cell_MouseUp;

				cell.Dispose();
			}

			this.Property.Dispose();

			base.Dispose();
		}

		/// <summary>
		/// This method handles the update of the graphical element.
		/// </summary>
		/// <param name="e">This are the graphic context in wich the <see cref="RowElementView"/> is embedded.</param>
		public override void Draw(PaintEventArgs e)
		{
			// Nothing is painted unless the clip rectangle reaches the row; the description border
			// is drawn one pixel up and left of it and grown by one pixel.
			if (e.ClipRectangle.IntersectsWith(this.Bounds))
			{
				Rectangle tmpRect = this.Description.Bounds;
				tmpRect.X -= 1;
				tmpRect.Y -= 1;
				tmpRect.Height += 1;
				tmpRect.Width += 1;
				e.Graphics.DrawRectangle(SystemPens.Control, tmpRect);

				int columnIndex = 0;
				foreach (ValueElementView cell in this.Cells)
				{
					// Null cells are skipped but still counted, so columnIndex stays aligned with
					// the table's selected column index.
					if (cell == null)
					{
					}
					else
					{
						if (e.ClipRectangle.IntersectsWith(cell.Bounds))
						{
							tmpRect = cell.Bounds;
							tmpRect.Y -= 1;
							tmpRect.Height += 1;
							e.Graphics.DrawRectangle(SystemPens.Control, tmpRect);

							if (cell.Property != null)
							{
								// Cell content is drawn only when the row's value is accessible,
								// clipped to the cell; saving and restoring the graphics state
								// keeps that clip from affecting later cells and the description.
								if (this.Property.IsValueAccessible)
								{
									GraphicsState gState = e.Graphics.Save();

									e.Graphics.SetClip(cell.Bounds);
									cell.Draw(e);

									e.Graphics.Restore(gState);
								}
							}

							// The dashed border marks the selected cell only within the selected
							// row.
							if (this.IsSelected && columnIndex == this.Table.SelectedColummIndex)
							{
								ControlPaint.DrawBorder(e.Graphics, cell.Bounds, SystemColors.ControlText, ButtonBorderStyle.Dashed);
							}
						}
					}

					columnIndex++;
				}
				
				// The description is drawn after the cells.
				if (e.ClipRectangle.IntersectsWith(this.Description.Bounds))
				{
					this.Description.Draw(e);
				}
			}
		}
		/// <summary>
		/// Gets the context menu for the given point.
		/// </summary>
		/// <param name="p">The point.</param>
		/// <returns>The <see cref="ContextMenuStrip"/>.</returns>
		public override ContextMenuStrip GetContexteMenu(Point p)
		{
			return this.Table.GetContexteMenu(p);
		}

		/// <summary>
		/// Gets the context menu and the related position.
		/// </summary>
		/// <param name="p">The point.</param>
		/// <returns>The <see cref="ContextMenuStrip"/>.</returns>
		public override ContextMenuStrip GetContexteMenuAndPosition(out Point p)
		{
			p = this.Bounds.Location;
			return this.Table.GetContexteMenu(p);
		}

		/// <summary>
		/// Initializes this <see cref="RowElementView"/>.
		/// </summary>
		public void Initialize()
		{
			// The description shows a remove icon only when the table supports removal.
			this.Description =
				new RowElementDescriptionView(new ElementViewContext(this.Core, this, this.Property));
			this.Description.HasRemoveIcon = this.Table.Property.SupportsRemove;

			// Cells follow the order of the container's Children, skipping non-browsable ones;
			// each cell reports context-menu and mouse events back to this row.
			foreach (PropertyContainer child in this.Property.Children)
			{
				if (child.IsBrowsable)
				{
					ValueElementView view = this.Core.TypeFactory.CreateValueItem(this.Core, this, child);

					view.ContextMenuRequired += this.cell_ContextMenuRequired;
					view.MouseDown += this.cell_MouseDown;
					view.MouseUp += this.cell_MouseUp;
					this.Cells.Add(view);
				}
			}
		}
		
		public override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			
			// Nothing happens when the base handler has already handled the key, or when the row
			// is read-only through dependencies.
			if (!e.Handled && !this.Property.IsReadOnlyByDependencies)
			{
				switch (e.KeyCode)
				{
					case Keys.Down:
						// In a sortable table, Ctrl+Down moves this row one place down unless it
						// is the last row; the key counts as handled even when no move is
						// possible.
						if (this.Table.Property.IsSortable)
						{
							if (e.Modifiers == Keys.Control)
							{
								e.Handled = true;
								
								if (this.Index + 1 < this.Table.Childs.Count)
								{
									this.Table.MoveDown(this.Index);
									this.Core.Invalidate(this.Table.Bounds);
								}
							}
						}

						// Alt+Down is passed on to the selected cell, but only when the selected
						// column index points at an existing cell.
						if (e.Modifiers == Keys.Alt)
						{
							if (this.Table.SelectedColummIndex >= 0 && this.Cells.Count > this.Table.SelectedColummIndex)
							{
								this.Cells[this.Table.SelectedColummIndex].OnKeyDown(e);
							}
						}
					
						break;
						
					case Keys.Up:
						// Ctrl+Up mirrors Ctrl+Down; the first row (index 0) is never moved.
						if (this.Table.Property.IsSortable)
						{
							if (e.Modifiers == Keys.Control)
							{
								e.Handled = true;

								if (this.Index != 0)
								{
									this.Table.MoveUp(this.Index);
									this.Core.Invalidate(this.Table.Bounds);
								}
							}
						}

						break;
						
					case Keys.Delete:
						// Delete is always marked handled, but the row is removed only when the
						// table both supports removal and allows it now.
						e.Handled = true;
					
						if (this.Table.Property.SupportsRemove && this.Table.Property.IsRemovePossible)
						{
							this.Table.RemoveItem(this);
						}

						break;
						
					case Keys.Insert:
						e.Handled = true;
					
						// The index is read before adding, and after the table is expanded,
						// whichever child then sits at that index is selected, if there is one.
						int index = this.Index;
						
						if (!this.Table.Property.IsAddPossible)
						{
							break;
						}
					
						this.Table.AddNewItem();
						
						this.Table.Expand();
						
						if (this.Table.Childs.Count > index)
						{
							this.Core.SelectItem(this.Table.Childs[index]);
						}
						
						break;

					case Keys.Left:
						e.Handled = true;
					
						// Left and Right first remove any open editor. With Ctrl, the selected
						// column is resized by 2 pixels through separator SelectedColummIndex+1;
						// if that separator is at 80, Ctrl+Left sets it to 78. The separator
						// region clamps the width to at least 16.
						this.Core.RemoveControl(true);
					
						if (e.Modifiers == Keys.Control)
						{
							int width = this.Table.Seperators.GetSeperatorPosition(this.Table.SelectedColummIndex + 1);
							this.Table.Seperators.SetSeperatorPositionRelative(this.Table.SelectedColummIndex + 1, width - 2);
							
							this.Core.UpdateInternalBounds();
						}
						else
						{
							// Without Ctrl, Left can lower the index to -1, meaning no cell is
							// selected; SetCellPosition does nothing then.
							if (this.Table.SelectedColummIndex > -1)
							{
								this.Table.SelectedColummIndex--;
								this.SetCellPosition();
								this.Core.Invalidate(this.Bounds);
							}
						}

						break;
						
					case Keys.Right:
						e.Handled = true;

						this.Core.RemoveControl(true);

						if (e.Modifiers == Keys.Control)
						{
							int width =
								this.Table.Seperators.GetSeperatorPosition(this.Table.SelectedColummIndex + 1);
							this.Table.Seperators.SetSeperatorPositionRelative(
								this.Table.SelectedColummIndex + 1, width + 2);
							
							this.Core.UpdateInternalBounds();
						}
						else
						{
							// Right stops at the last cell.
							if (this.Table.SelectedColummIndex < this.Cells.Count - 1)
							{
								this.Table.SelectedColummIndex++;
								this.SetCellPosition();
								this.Core.Invalidate(this.Bounds);
							}
						}

						break;
						
					case Keys.Tab:
						// Tab moves to the next cell and wraps from the last one back to column 0;
						// from -1 it also reaches 0.
						if (this.Table.SelectedColummIndex < this.Cells.Count - 1)
						{
							this.Table.SelectedColummIndex++;
							this.SetCellPosition();
							this.Core.Invalidate(this.Bounds);
						}
						else
						{
							this.Table.SelectedColummIndex = 0;
							this.SetCellPosition();
							this.Core.Invalidate(this.Bounds);
						}
						
						e.Handled = true;

						break;
						
					case Keys.Return:
						// Return opens the editor of the selected cell when the cell needs one,
						// focuses it, and activates it when it is not editable.
						if (this.Table.SelectedColummIndex != -1
							&& this.Cells.Count > this.Table.SelectedColummIndex)
						{
							ValueElementView cell = this.Cells[this.Table.SelectedColummIndex];

							if (cell.NeedEditControl)
							{
								this.Core.AddControl(cell);
		
								if (cell.EditControl != null)
								{
									cell.EditControl.FocusedEditControl();
								
									if (cell.EditControl.EditableEditControl == false)
									{
										cell.EditControl.ActivateEditControl();
									}
								}
							}
						}

						break;
						
					default:
						// Any other key goes to the selected cell, if the index points at an
						// existing cell.
						if (this.Table.SelectedColummIndex >= 0 &&
							this.Cells.Count > this.Table.SelectedColummIndex)
						{
							this.Cells[this.Table.SelectedColummIndex].OnKeyDown(e);
						}

						break;
				}
			}
		}
		
		public override void OnKeyPress(KeyPressEventArgs e)
		{
			base.OnKeyPress(e);
			
			// Key presses are forwarded only to an existing, non-null selected cell.
			if (this.Table.SelectedColummIndex != -1
				&& this.Cells.Count > this.Table.SelectedColummIndex)
			{
				ValueElementView cell = this.Cells[this.Table.SelectedColummIndex];
				if (cell != null)
				{
					cell.OnKeyPress(e);
				}
			}
		}
		
		public override void OnKeyUp(KeyEventArgs e)
		{
			base.OnKeyUp(e);
			
			// Navigation, insert, delete and Control key releases are marked handled here and
			// never reach the cell; other keys go to the selected cell.
			switch (e.KeyCode)
			{
				case Keys.Left:
				case Keys.Up:
				case Keys.Right:
				case Keys.Down:
				case Keys.Insert:
				case Keys.Delete:
				case Keys.ControlKey:
					e.Handled = true;
					break;

				default:
					if (this.Table.SelectedColummIndex >= 0 &&
						this.Cells.Count > this.Table.SelectedColummIndex)
					{
						this.Cells[this.Table.SelectedColummIndex].OnKeyUp(e);
					}

					break;
			}
		}

		/// <summary>
		/// Determines whether the specified coordinates are contained within the graphical element.
		/// </summary>
		/// <param name="x">The x coordinate.</param>
		/// <param name="y">The y coordinate.</param>
		/// <returns>An <see cref="ElementView"/> with the requested element or <c>null</c>.</returns>
		public override ElementView QueryHitPoint(int x, int y)
		{
			// The description is tested first, then the cells in order; the first hit wins, and
			// the result is null when nothing is hit.
			ElementView retVal = 
				this.Description.QueryHitPoint(x, y);

			if (retVal == null)
			{
				foreach (ValueElementView cell in this.Cells)
				{
					retVal = cell.QueryHitPoint(x, y);
					if (retVal != null)
					{
						break;
					}
				}
			}

			return retVal;
		}

		#endregion

		private void SetCellPosition()
		{
			// Scrolls the table so the selected cell comes into view. If the cell is not fully
			// visible, it scrolls right by how far the cell's right edge passes the visible width:
			// width 400 with a cell at X 350, 100 wide, adds 50. If the cell then starts left of
			// the description's right edge, it scrolls back by that overlap plus one: edge 140 and
			// cell X 120 subtract 21.
			if (this.Table.SelectedColummIndex != -1
				&& this.Table.ScrollBar.Visible)
			{
				ValueElementView cell = this.Cells[this.Table.SelectedColummIndex];

				if (!this.Core.VisibleBounds.Contains(cell.Bounds))
				{
					this.Table.ScrollBar.Value = 
						this.Table.ScrollBar.Value
						+ System.Math.Max(0, (cell.Bounds.X + cell.Bounds.Width) - this.Core.VisibleBounds.Width);
				}

				int hiddenWidth = this.Description.Bounds.X + this.Description.Bounds.Width - cell.Bounds.X;
				if (hiddenWidth > 0)
				{
					this.Table.ScrollBar.Value -= hiddenWidth + 1;
				}
			}
		}

		private ContextMenuStrip cell_ContextMenuRequired(object sender, ContextMenuRequiredEventArgs args)
		{
			// A context menu requested on a cell first selects this row and repaints, then returns
			// the table's menu for the point.
			this.Core.SelectItem(this);
			this.Core.Invalidate();
			return this.Table.GetContexteMenu(args.Point);
		}

		private void cell_MouseDown(object sender, MouseEventArgs e)
		{
			// The sender's position in Cells becomes the table's selected column, and its name and
			// description become the help text.
			int index = 0;

			foreach (ValueElementView cell in this.Cells)
			{
				if ((object)cell == sender)
				{
					this.Table.SelectedColummIndex = index;
					this.Core.HelpText = cell.Property.DisplayName;
					this.Core.HelpDescription = cell.Property.Description;
				}

				index++;
			}
		}

		private void cell_MouseUp(object sender, MouseEventArgs e)
		{
			// Mouse up only refreshes the help text for the cell that sent it.
			foreach (ValueElementView cell in this.Cells)
			{
				if ((object)cell == sender)
				{
					this.Core.HelpText = cell.Property.DisplayName;
					this.Core.HelpDescription = cell.Property.Description;
				}
			}
		}
	}
}
