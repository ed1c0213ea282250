/*
 * Draws and drives the property grid. Setting SelectedObjects tears down the old items, collects
 * the browsable properties shared by all selected objects, wraps each in a holder and builds
 * category, expandable, table or simple rows under a root item. Layout places the root at a
 * negative Y equal to the scroll value, and UpdateExtent sizes the scrollbar from the root's
 * height, laying out again when the scrollbar's visibility changes the usable width. Mouse and key
 * input goes to the innermost item hit, except while a separator or the splitter is dragged or a
 * value item holds the mouse capture. At most one edit control is open: AddControl closes the
 * current one first, and RemoveControl can write its value, then notify queued tables and refresh
 * every holder.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using torneTec.Common.UndoService;
using torneTec.Visualization.PropertyGrid.Properties;

namespace torneTec.Visualization.PropertyGrid
{
	/// <summary>
	/// The drawing surface of the grid. It builds the items for the selected objects, lays them out
	/// in client coordinates (scrolled by moving the root up), routes mouse and key input to the
	/// items, and hosts at most one edit control at a time.
	/// </summary>
	internal class Core : UserControl, ICore, IServiceProvider
	{
		#region Private members

		/// <summary>
		/// Owning grid; it supplies the type factory, the expand-state provider, the undo stack and
		/// the footer texts.
		/// </summary>
		private XGrid m_ParentGrid;
		/// <summary>
		/// Top of the item tree; its Bounds.Y carries the scroll offset, and its height changes
		/// trigger UpdateExtent.
		/// </summary>
		private ItemRoot m_RootItem;
		/// <summary>
		/// Filled during Build: GetCategory adds a category for every holder and then reads back
		/// the one stored under that name.
		/// </summary>
		private CategoryCollection m_Categories;
		private VScrollBar m_Scrollbar;
		private XGridToolTip m_ToolTip = new XGridToolTip();
		private EditorService m_EditorService;

		private DependencyBindingCollector m_DependencyBindingCollector = new DependencyBindingCollector();
		private DependencyMasterCollector m_DependencyMasterCollector = new DependencyMasterCollector();
		private PropertyIdentifierCollector m_PropertyIdentifierCollector = new PropertyIdentifierCollector();
		private PropertySynchronizationManager m_PropertySynchronizationManager = new PropertySynchronizationManager();

		/// <summary>
		/// An empty array, not null, so Build can test Length before any selection has been set.
		/// </summary>
		private object[] m_SelectedObjects = new object[0];
		/// <summary>
		/// Holders of the top-level properties, sorted after building; SetAllDirty walks them and,
		/// recursively, their children.
		/// </summary>
		private List<BasePropertyHolder> m_Holders = new List<BasePropertyHolder>();
		private List<SeperatorRegion> m_SeperatorRegions = new List<SeperatorRegion>();
		/// <summary>
		/// Tables queued through AddTableUpdateStorage; RemoveControl fires their OnListChanged
		/// once no value write is running.
		/// </summary>
		private List<TablePropertyHolder> m_TableUpdateStorage = new List<TablePropertyHolder>();
		private IGridItem m_SelectedItem;
		private IGridItem m_HoverItem;
		private ValueItem m_CurrentActiveCell;
		/// <summary>
		/// While set, mouse move and mouse up go only to this item, wherever the pointer is.
		/// </summary>
		private ValueItem m_CapturedValueItem;

		/// <summary>
		/// -1 means no position has been chosen yet, so SeperatorPosition falls back to 40 % of the
		/// width.
		/// </summary>
		private int m_SeperatorPosition = -1;
		private bool m_MovingSplitter;
		private SeperatorRegion m_MovingRegion;
		/// <summary>
		/// Which separator of m_MovingRegion is being dragged; it is set together with the region
		/// on mouse down.
		/// </summary>
		private int m_MovingIndex = -1;

		/// <summary>
		/// Font for which m_FontPtr was made; FontPtr makes a new handle only when the control's
		/// Font object differs.
		/// </summary>
		private Font m_FontPtrFont;
		private IntPtr m_FontPtr = IntPtr.Zero;
		/// <summary>
		/// True during Build, so UpdateExtent and UpdateScrollPosition skip their work until the
		/// tree is complete.
		/// </summary>
		private bool m_Building;
		/// <summary>
		/// Keeps UpdateExtent from running again from a call that its own layout or scrollbar
		/// changes trigger.
		/// </summary>
		private bool m_InUpdateExtent;
		/// <summary>
		/// Makes a RemoveControl call that arrives while the editor writes or is disposed return at
		/// once.
		/// </summary>
		private bool m_Removing;
		/// <summary>
		/// False while any selected IActivatable object reports itself inactive;
		/// UpdateActivationStateFlag recomputes it.
		/// </summary>
		private bool m_IsActive = true;
		private bool m_ScrollbarVisible;
		/// <summary>
		/// Non-zero while RemoveControl is inside WriteValue; the table notification and refresh
		/// wait for zero.
		/// </summary>
		private int m_PropertyChangeCounter;

		#endregion

		#region Constructor

		public Core(XGrid parentGrid)
		{
			m_ParentGrid = parentGrid;
			m_EditorService = new EditorService(this);
			m_RootItem = new ItemRoot(this);
			// Any change in the tree's height runs UpdateExtent again, so the scrollbar follows
			// the content.
			m_RootItem.HeightChanged += new EventHandler(RootItem_HeightChanged);
			m_Categories = new CategoryCollection(this);

			m_Scrollbar = new VScrollBar();
			m_Scrollbar.Dock = DockStyle.Right;
			// Stays hidden until UpdateExtent finds the tree taller than the client area.
			m_Scrollbar.Visible = false;
			m_Scrollbar.Scroll += new ScrollEventHandler(Scrollbar_Scroll);
			this.Controls.Add(m_Scrollbar);

			// Double buffering paints each Invalidate off screen; Selectable lets the control take
			// focus and receive keys.
			this.DoubleBuffered = true;
			this.SetStyle(ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
			this.BackColor = SystemColors.Window;
		}

		#endregion

		#region Properties

		public XGrid ParentGrid
		{
			get { return m_ParentGrid; }
		}

		public ItemRoot RootItem
		{
			get { return m_RootItem; }
		}

		public int CellHeight
		{
			// Font height plus 5, at least 18: a 13-pixel font gives 18, a 16-pixel font gives 21.
			get { return Math.Max(18, this.Font.Height + 5); }
		}

		public int LeftCellMargin
		{
			get { return 3; }
		}

		/// <summary>
		/// Absolute client X of the name/value splitter; it starts at 40 % of the width and is kept
		/// 40 pixels away from both edges.
		/// </summary>
		public int SeperatorPosition
		{
			get
			{
				// Width 400 with no stored position gives 160; a stored 380 is clamped to 360; at
				// width 70 the lower bound wins and 40 is returned.
				int width = InternalClientRectangle.Width;
				int position = (m_SeperatorPosition < 0) ? width * 2 / 5 : m_SeperatorPosition;
				return Math.Max(40, Math.Min(position, width - 40));
			}
			set
			{
				// The raw value is kept, and the getter clamps it against the current width on
				// every read.
				m_SeperatorPosition = value;
				UpdateExtent();
			}
		}

		public Rectangle InternalClientRectangle
		{
			get
			{
				Rectangle r = this.ClientRectangle;
				if (m_ScrollbarVisible)
				{
					// The scrollbar covers the right edge, so rows are laid out and hit-tested in
					// the narrower area.
					r.Width -= m_Scrollbar.Width;
				}
				return r;
			}
		}

		public VScrollBar Scrollbar
		{
			get { return m_Scrollbar; }
		}

		public int VerticalScrollOffset
		{
			// A hidden scrollbar counts as offset zero whatever its Value holds.
			get { return m_ScrollbarVisible ? m_Scrollbar.Value : 0; }
		}

		public bool HasFocus
		{
			get { return this.ContainsFocus; }
		}

		public IntPtr FontPtr
		{
			get
			{
				// Compared by reference; a handle is made per Font object and reused until the
				// control's Font object changes.
				if (m_FontPtrFont != this.Font)
				{
					m_FontPtrFont = this.Font;
					m_FontPtr = this.Font.ToHfont();
				}
				return m_FontPtr;
			}
		}

		public Image IconRemove
		{
			get { return Resources.RemoveItem; }
		}

		public Point DesktopPosition
		{
			get { return this.PointToScreen(Point.Empty); }
		}

		public XGridToolTip ToolTip
		{
			get { return m_ToolTip; }
		}

		public object[] SelectedObjects
		{
			get { return m_SelectedObjects; }
			set
			{
				// Any assignment, even of the same array, rebuilds the whole item tree.
				m_SelectedObjects = value;
				Build();
			}
		}

		public IGridItem SelectedItem
		{
			get { return m_SelectedItem; }
		}

		public ValueItem CurrentActiveCell
		{
			get { return m_CurrentActiveCell; }
		}

		public ValueItem CapturedValueItem
		{
			get { return m_CapturedValueItem; }
			set { m_CapturedValueItem = value; }
		}

		public SperatorRegionStorage SeperatorRegionStorage
		{
			get { return m_ParentGrid.SeperatorRegionStorage; }
		}

		/// <summary>
		/// Together with CallPopUpContainer and IsDialogShownUp, this keeps CellLostFocus from
		/// closing the editor while a pop-up or dialog is up.
		/// </summary>
		public PopUpContainer PopUpContainer { get; set; }

		public PopUpContainer ExtendetPopUpContainer { get; set; }

		public bool CallPopUpContainer { get; set; }

		public bool IsDialogShownUp { get; set; }

		public UITypeEditor ActiveUITypeEditor { get; set; }

		public BaseEditControl ActiveUITypeEditorCell { get; set; }

		public event EventHandler ItemSelected;

		#endregion

		#region ICore

		public DependencyBindingCollector DependencyBindingCollector
		{
			get { return m_DependencyBindingCollector; }
		}

		public DependencyMasterCollector DependencyMasterCollector
		{
			get { return m_DependencyMasterCollector; }
		}

		public PropertyIdentifierCollector PropertyIdentifierCollector
		{
			get { return m_PropertyIdentifierCollector; }
		}

		public PropertySynchronizationManager PropertySynchronizationManager
		{
			get { return m_PropertySynchronizationManager; }
		}

		public IUndoStack UndoStack
		{
			get { return m_ParentGrid.UndoStack; }
		}

		public bool UndoStackEnabled
		{
			get { return m_ParentGrid.UndoStackEnabled; }
			set { m_ParentGrid.UndoStackEnabled = value; }
		}

		public int PropertyChangeCounter
		{
			get { return m_PropertyChangeCounter; }
		}

		public bool IsActive
		{
			get { return m_IsActive; }
		}

		public bool PreventGetValue
		{
			get { return false; }
		}

		public bool PreventSetValue
		{
			get { return false; }
		}

		public void AddTableUpdateStorage(TablePropertyHolder tablePropertyHolder)
		{
			// Duplicates are skipped, so each table gets one OnListChanged per flush.
			if (!m_TableUpdateStorage.Contains(tablePropertyHolder))
			{
				m_TableUpdateStorage.Add(tablePropertyHolder);
			}
		}

		/// <summary>
		/// The grid is inactive while any selected IActivatable object is inactive.
		/// </summary>
		public void UpdateActivationState()
		{
			UpdateActivationStateFlag();
			// Marks every holder dirty so their values are read again on the next paint.
			SetAllDirty();
			// An editor on a cell that has become read-only is closed without writing its value.
			if (m_CurrentActiveCell != null && m_CurrentActiveCell.IsReadOnly)
			{
				RemoveControl(false);
			}
			Invalidate();
		}

		public void SetAllDirty()
		{
			SetDirty(m_Holders);
		}

		public void ErrorMessage(string text)
		{
			// Modal over the grid, captioned with the parent grid's Text.
			MessageBox.Show(this, text, this.ParentGrid.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		public void OnValueChanged(object obj, string propertyName)
		{
			m_ParentGrid.OnPropertyValueChanged(obj, propertyName);
		}

		/// <summary>
		/// Holders cache their values, so a refresh marks them all dirty before repainting.
		/// </summary>
		public override void Refresh()
		{
			SetAllDirty();
			base.Refresh();
		}

		private static void SetDirty(List<BasePropertyHolder> holders)
		{
			foreach (BasePropertyHolder holder in holders)
			{
				holder.IsValueDirty = true;
				ExpandablePropertyHolder expandable = holder as ExpandablePropertyHolder;
				if (expandable != null)
				{
					// Recursion reaches nested holders of expandable properties at any depth.
					SetDirty(expandable.Childs);
				}
			}
		}

		#endregion

		#region Building the items

		private void Build()
		{
			// Set before TearDown so that layout calls during removal and building do nothing;
			// finally resets it even when building throws.
			m_Building = true;
			try
			{
				TearDown();
				if (m_SelectedObjects.Length == 0)
				{
					// An empty selection leaves right after the teardown, so the UpdateExtent and
					// Invalidate below do not run for it.
					return;
				}
				// The active flag is settled before any holder or item is created.
				UpdateActivationStateFlag();

				foreach (PropertyDescriptor[] pds in GetCommonProperties())
				{
					m_Holders.Add(CreateHolder(pds));
				}
				// Sorted by the holders' own comparison; categories are sorted separately once
				// every item is added.
				m_Holders.Sort();

				Type type = m_SelectedObjects[0].GetType();
				// Expand states are keyed by the first object's type; a new state holder is made
				// when the provider has none yet.
				ExpandStateHolder rootState = m_ParentGrid.ExpandStateProvider.GetExpandStateFromType(type) ?? m_ParentGrid.ExpandStateProvider.CreateExpandStateHolder(type);

				foreach (BasePropertyHolder holder in m_Holders)
				{
					if (holder.IsBrowsable)
					{
						AddItem(holder, GetCategory(holder, rootState), rootState);
					}
				}
				m_Categories.Sort();

				if (IsActivatableSelection())
				{
					// An activatable selection gets an extra row placed before every category.
					m_RootItem.Childs.Add(new ActivatableItem(this, m_RootItem));
				}
				foreach (Category category in m_Categories)
				{
					m_RootItem.Childs.Add(category);
				}
				// Fired once per build, after all categories have been attached to the root.
				m_PropertyIdentifierCollector.FireEndCollecting();
			}
			finally
			{
				m_Building = false;
			}
			UpdateExtent();
			Invalidate();
		}

		private void TearDown()
		{
			RemoveControl(false);
			m_RootItem.Dispose();
			m_RootItem.ClearChilds();
			m_Categories.Clear();
			m_Holders.Clear();
			m_SeperatorRegions.Clear();
			m_SelectedItem = null;
			m_HoverItem = null;
			m_ToolTip.RemoveAll();
			m_CapturedValueItem = null;
			m_TableUpdateStorage.Clear();
			m_DependencyBindingCollector = new DependencyBindingCollector();
			m_DependencyMasterCollector = new DependencyMasterCollector();
			m_PropertyIdentifierCollector = new PropertyIdentifierCollector();
			m_PropertySynchronizationManager = new PropertySynchronizationManager();
			// The new selection starts scrolled to the top.
			m_Scrollbar.Value = 0;
			m_ParentGrid.FooterHeaderText = String.Empty;
			m_ParentGrid.FooterText = String.Empty;
		}

		/// <summary>
		/// The browsable properties that every selected object has (same name and type), with one
		/// descriptor per object.
		/// </summary>
		private List<PropertyDescriptor[]> GetCommonProperties()
		{
			List<PropertyDescriptor[]> result = new List<PropertyDescriptor[]>();
			Attribute[] filter = new Attribute[] { BrowsableAttribute.Yes };
			foreach (PropertyDescriptor first in TypeDescriptor.GetProperties(m_SelectedObjects[0], filter))
			{
				PropertyDescriptor[] pds = new PropertyDescriptor[m_SelectedObjects.Length];
				pds[0] = first;
				// The loop stops at the first object lacking a match, leaving later slots null.
				// With three objects where the second has Name as int and the first as string,
				// pds[1] stays null, pds[2] is never filled, and the property is dropped. With one
				// object the loop does not run and every property is kept.
				for (int i = 1; i < m_SelectedObjects.Length && pds[i - 1] != null; i++)
				{
					PropertyDescriptor other = TypeDescriptor.GetProperties(m_SelectedObjects[i], filter)[first.Name];
					// A matching name is not enough; the property type must be exactly the same.
					if (other != null && other.PropertyType == first.PropertyType)
					{
						pds[i] = other;
					}
				}
				if (pds[pds.Length - 1] != null)
				{
					result.Add(pds);
				}
			}
			return result;
		}

		private BasePropertyHolder CreateHolder(PropertyDescriptor[] pds)
		{
			PropertyDescriptor pd = pds[0];
			// A converter that supports sub-properties makes the property expandable, except for
			// Font, which stays a single value.
			if (pd.Converter.GetPropertiesSupported() && pd.PropertyType != typeof(Font))
			{
				return new ExpandablePropertyHolder(m_SelectedObjects, pd.PropertyType, pds, this);
			}
			// A bool IsActive property on an activatable selection gets its own holder type.
			if (pd.Name == "IsActive" && pd.PropertyType == typeof(bool) && IsActivatableSelection())
			{
				return new ActivationPropertyHolder(m_SelectedObjects, pd.PropertyType, pds, this);
			}
			return new BasePropertyHolder(m_SelectedObjects, pd.PropertyType, pds, this);
		}

		private bool IsActivatableSelection()
		{
			foreach (object obj in m_SelectedObjects)
			{
				if (obj is IActivatable)
				{
					return true;
				}
			}
			return false;
		}

		private void UpdateActivationStateFlag()
		{
			m_IsActive = true;
			foreach (object obj in m_SelectedObjects)
			{
				IActivatable activatable = obj as IActivatable;
				if (activatable != null && !activatable.IsActive)
				{
					m_IsActive = false;
				}
			}
		}

		private Category GetCategory(BasePropertyHolder holder, ExpandStateHolder rootState)
		{
			// A holder without a category goes to the category named by the
			// CATEGORY_DISPLAYNAME_MISC resource.
			string name = holder.Category ?? Resources.CATEGORY_DISPLAYNAME_MISC;
			m_Categories.Add(new Category(name, this));
			Category category = m_Categories[name];
			// Only a category met for the first time in this build has no state yet; it reuses the
			// stored state for its name under the first object, else starts expanded.
			if (category.ExpandStateHolder == null)
			{
				ExpandStateHolder state;
				if (!rootState.TryGetState(category.Name, typeof(Category), m_SelectedObjects[0], out state))
				{
					state = rootState.CreateStateHolder(category.Name, typeof(Category), true);
				}
				category.ExpandStateHolder = state;
			}
			return category;
		}

		/// <summary>
		/// Builds the item of one top-level holder the way ExpandableItem.Initialize builds child
		/// rows.
		/// </summary>
		private void AddItem(BasePropertyHolder holder, Category category, ExpandStateHolder rootState)
		{
			GridBaseItem item = null;
			ExpandablePropertyHolder expandable = holder as ExpandablePropertyHolder;
			if (expandable != null)
			{
				if (!expandable.IsInitialized)
				{
					expandable.Update();
				}
				// An expandable property whose single visible child is a table is shown as that
				// table directly, without its own row.
				TablePropertyHolder tableHolder = (expandable.VisibleChildCount == 1) ? expandable.BrowsableChildProperties[0] as TablePropertyHolder : null;
				if (tableHolder != null)
				{
					Table table = new Table(tableHolder, this, category);
					table.ExpandStateHolder = GetState(rootState, holder, tableHolder.IsInitialExanded);
					item = table;
				}
				else if (expandable.VisibleChildCount == 0 && expandable.Childs.Count == 1 && expandable.Childs[0].Name == "Count")
				{
					// No visible child and only a Count child: no row is added for this property.
					return;
				}
				else
				{
					ExpandableItem expItem = new ExpandableItem(new DescriptionCell(holder, this, category), expandable, this, category);
					expItem.ExpandStateHolder = GetState(rootState, holder, expandable.IsInitialExanded);
					// Children are built now only for an expanded item; a collapsed one stays
					// uninitialized here.
					if (expItem.IsExpanded)
					{
						expItem.Initialize();
					}
					item = expItem;
				}
			}
			else
			{
				// The type factory picks the value cell for the holder; Property and Core are set
				// before the row is built.
				ValueItem valueItem = m_ParentGrid.TypeFactory.GetValueItem(holder);
				valueItem.Property = holder;
				valueItem.Core = this;
				item = new SimpleItem(new DescriptionCell(holder, this, category), valueItem, this, category);
			}

			// Items of a category are linked both ways as siblings, in build order.
			if (category.Childs.Count != 0)
			{
				category.Childs[category.Childs.Count - 1].NextSibling = item;
				item.PrevSibling = category.Childs[category.Childs.Count - 1];
			}
			category.Childs.Add(item);
		}

		private ExpandStateHolder GetState(ExpandStateHolder rootState, BasePropertyHolder holder, bool isExpanded)
		{
			ExpandStateHolder state;
			// A stored state for this property under the first object wins; otherwise the holder's
			// initial expansion decides.
			if (!rootState.TryGetState(holder.Name, holder.PropertyType, m_SelectedObjects[0], out state))
			{
				state = rootState.CreateStateHolder(holder.Name, holder.PropertyType, isExpanded);
			}
			return state;
		}

		#endregion

		#region Layout and scrolling

		private void LayoutItems()
		{
			// Only the root's bounds are set; scrolling moves the root up, so a scroll value of 54
			// puts it at Y = -54.
			m_RootItem.Bounds = new Rectangle(0, -VerticalScrollOffset, InternalClientRectangle.Width, CellHeight);
		}

		public void UpdateExtent()
		{
			if (m_Building || m_InUpdateExtent)
			{
				return;
			}
			m_InUpdateExtent = true;
			try
			{
				LayoutItems();
				// Compared with the full client height, scrollbar area included.
				bool needed = m_RootItem.Bounds.Height > this.ClientSize.Height;
				m_Scrollbar.Visible = needed;
				// Showing or hiding the scrollbar changes the usable width, so layout runs again
				// at the new width.
				if (needed != m_ScrollbarVisible)
				{
					m_ScrollbarVisible = needed;
					LayoutItems();
				}
				if (needed)
				{
					m_Scrollbar.Maximum = m_RootItem.Bounds.Height - 1;
					m_Scrollbar.LargeChange = Math.Max(1, this.ClientSize.Height);
					m_Scrollbar.SmallChange = CellHeight;
					// A 500-pixel tree in a 400-pixel client gives Maximum 499 and LargeChange
					// 400, so the largest Value is 100, which brings the last row to the bottom.
					int maxValue = Math.Max(0, m_Scrollbar.Maximum - m_Scrollbar.LargeChange + 1);
					// When the content has shrunk, a Value past the end is pulled back and the
					// root laid out again.
					if (m_Scrollbar.Value > maxValue)
					{
						m_Scrollbar.Value = maxValue;
						LayoutItems();
					}
				}
				else
				{
					m_Scrollbar.Value = 0;
				}
				// Layout moved the cells, so the open editor follows its cell or closes.
				MoveEditControl();
				Invalidate();
			}
			finally
			{
				m_InUpdateExtent = false;
			}
		}

		public void UpdateScrollPosition()
		{
			if (m_Building)
			{
				return;
			}
			// The same upper bound as in UpdateExtent, Maximum - LargeChange + 1, with 0 as the
			// lower bound.
			int maxValue = Math.Max(0, m_Scrollbar.Maximum - m_Scrollbar.LargeChange + 1);
			m_Scrollbar.Value = Math.Max(0, Math.Min(m_Scrollbar.Value, maxValue));
			LayoutItems();
			MoveEditControl();
			Invalidate();
		}

		private void ScrollTo(int value)
		{
			if (m_ScrollbarVisible)
			{
				// First clamped to the scrollbar's full range, since setting Value outside it
				// throws; UpdateScrollPosition then applies the tighter bound. Nothing happens
				// while the scrollbar is hidden.
				m_Scrollbar.Value = Math.Max(m_Scrollbar.Minimum, Math.Min(value, m_Scrollbar.Maximum));
				UpdateScrollPosition();
				// The rows moved under a resting pointer: leave the item it was over, so its tooltip goes.
				if (m_HoverItem != null)
				{
					m_HoverItem.OnMouseLeave(EventArgs.Empty);
					m_HoverItem = null;
				}
			}
		}

		/// <summary>
		/// Keeps the open editor on its cell, and closes it when the cell is no longer shown.
		/// </summary>
		private void MoveEditControl()
		{
			ValueItem cell = m_CurrentActiveCell;
			if (cell == null || cell.EditControl == null)
			{
				return;
			}
			Rectangle r = cell.Bounds;
			Point center = new Point(r.X + r.Width / 2, r.Y + r.Height / 2);
			// The editor stays only while its cell's centre is in the client area and still hits
			// the same cell; otherwise it closes with its value written.
			if (!InternalClientRectangle.Contains(center) || HitTest(center.X, center.Y) != cell)
			{
				RemoveControl(true);
			}
			else
			{
				cell.EditControl.Bounds = r;
			}
		}

		private void RootItem_HeightChanged(object sender, EventArgs e)
		{
			UpdateExtent();
		}

		private void Scrollbar_Scroll(object sender, ScrollEventArgs e)
		{
			// Scroll events that keep the value skip the relayout.
			if (e.NewValue != e.OldValue)
			{
				m_Scrollbar.Value = e.NewValue;
				UpdateScrollPosition();
			}
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);
			// Each notch moves three rows: any positive delta gives Sign 1, so with 18-pixel rows
			// the value drops by 54 and the content moves down.
			ScrollTo(m_Scrollbar.Value - Math.Sign(e.Delta) * 3 * CellHeight);
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			UpdateExtent();
		}

		protected override void OnFontChanged(EventArgs e)
		{
			base.OnFontChanged(e);
			UpdateExtent();
		}

		#endregion

		#region Selection

		public void SelectItem(IGridItem item)
		{
			// Only a different previous item is deselected, so selecting the same item again keeps
			// it selected.
			if (m_SelectedItem != null && m_SelectedItem != item)
			{
				m_SelectedItem.IsSelected = false;
			}
			m_SelectedItem = item;
			if (item != null)
			{
				item.IsSelected = true;
			}
			if (ItemSelected != null)
			{
				ItemSelected(this, EventArgs.Empty);
			}
			// An editor of another row is closed with its value written; it stays open when the
			// new item is the active cell or its owning row.
			if (m_CurrentActiveCell != null && m_CurrentActiveCell.OwningItem != item && m_CurrentActiveCell != item)
			{
				RemoveControl(true);
			}
			if (item != null)
			{
				ScrollIntoView(item.Bounds);
				ISupportPropertyAccess access = item as ISupportPropertyAccess;
				Category category = item as Category;
				// The footer shows the property's name and description, or a category's name with
				// empty text; for any other item it keeps its old text.
				if (access != null && access.Property != null)
				{
					m_ParentGrid.FooterHeaderText = access.Property.DisplayName;
					m_ParentGrid.FooterText = access.Property.Description;
				}
				else if (category != null)
				{
					m_ParentGrid.FooterHeaderText = category.Name;
					m_ParentGrid.FooterText = String.Empty;
				}
			}
			Invalidate();
		}

		private void ScrollIntoView(Rectangle bounds)
		{
			// Only the first row of a taller item must fit: an item at Y = 390 with height 18 in a
			// 400-pixel client scrolls the view down by 8.
			int height = Math.Min(bounds.Height, CellHeight);
			if (bounds.Y < 0)
			{
				ScrollTo(m_Scrollbar.Value + bounds.Y);
			}
			else if (bounds.Y + height > this.ClientSize.Height)
			{
				ScrollTo(m_Scrollbar.Value + bounds.Y + height - this.ClientSize.Height);
			}
		}

		public void ExpandAllChilds(GridBaseExpandableItem item)
		{
			item.Expand();
			// The item is expanded before its children are read, and the loop walks a snapshot
			// array of them.
			foreach (GridBaseItem child in item.Childs.ToArray())
			{
				GridBaseExpandableItem expandable = child as GridBaseExpandableItem;
				if (expandable != null)
				{
					ExpandAllChilds(expandable);
				}
			}
		}

		/// <summary>
		/// The rows a person sees from top to bottom; flat rows show only their children.
		/// </summary>
		private void CollectVisibleItems(GridBaseExpandableItem parent, List<IGridItem> items)
		{
			foreach (GridBaseItem child in parent.Childs)
			{
				GridBaseExpandableItem expandable = child as GridBaseExpandableItem;
				// A flat-style item adds no row of its own, only its children when it is expanded.
				if (expandable == null || !expandable.FlatChildStyle)
				{
					items.Add(child);
				}
				if (expandable != null && expandable.IsExpanded)
				{
					CollectVisibleItems(expandable, items);
				}
			}
		}

		#endregion

		#region Edit control

		public void AddControl(ValueItem valueItem)
		{
			// Does nothing for a cell that already has an editor, needs none or is read-only;
			// otherwise any other open editor is closed with its value written first.
			if (valueItem.EditControl != null || !valueItem.NeedEditControl || valueItem.IsReadOnly)
			{
				return;
			}
			RemoveControl(true);
			BaseEditControl control = m_ParentGrid.TypeFactory.GetEditControl(valueItem, this);
			if (control == null)
			{
				// A null from the factory leaves no editor open, since the previous one is already
				// closed.
				return;
			}
			valueItem.EditControl = control;
			control.Bounds = valueItem.Bounds;
			this.Controls.Add(control);
			m_CurrentActiveCell = valueItem;
		}

		public void RemoveControl(bool writeValue)
		{
			ValueItem cell = m_CurrentActiveCell;
			// Also returns while a removal runs, so a call made while the editor writes or is
			// disposed does nothing.
			if (cell == null || m_Removing)
			{
				return;
			}
			m_Removing = true;
			try
			{
				BaseEditControl control = cell.EditControl;
				m_CurrentActiveCell = null;
				cell.EditControl = null;
				if (control != null)
				{
					// Detached first, so that a refused value can reopen the cell; the control still
					// knows its cell while it writes and is disposed.
					control.OwningValueItem = cell;
					if (writeValue && !control.IgnoreWriteValue)
					{
						// Raised for the duration of the write and restored in finally even when
						// WriteValue throws.
						m_PropertyChangeCounter++;
						try
						{
							control.WriteValue();
						}
						finally
						{
							m_PropertyChangeCounter--;
						}
					}
					this.Controls.Remove(control);
					control.Dispose();
				}
			}
			finally
			{
				m_Removing = false;
			}
			// After a write, queued tables are copied and the queue cleared before notifying, so a
			// table queued during the notification waits for the next flush; then every holder is
			// refreshed. A removal without a write refreshes only when tables are pending.
			if (m_PropertyChangeCounter == 0 && (writeValue || m_TableUpdateStorage.Count > 0))
			{
				List<TablePropertyHolder> tables = new List<TablePropertyHolder>(m_TableUpdateStorage);
				m_TableUpdateStorage.Clear();
				foreach (TablePropertyHolder table in tables)
				{
					table.OnListChanged(table, EventArgs.Empty);
				}
				Refresh();
			}
			// Focus returns to the grid only when no editor was opened again during the write.
			if (m_CurrentActiveCell == null)
			{
				this.Focus();
			}
			Invalidate();
		}

		public void CellLostFocus()
		{
			// Focus moved to a child control inside the grid, not to the grid itself, so the
			// editor stays open.
			if (this.ContainsFocus && !this.Focused)
			{
				return;
			}
			// A dialog or pop-up taking focus belongs to the edit, so the value is not written
			// yet.
			if (IsDialogShownUp || PopUpContainer != null || CallPopUpContainer)
			{
				return;
			}
			// Otherwise focus has left the grid or returned to the grid itself, and the value is
			// written.
			RemoveControl(true);
		}

		#endregion

		#region Seperator regions

		public void AddSeperatorRegion(SeperatorRegion region)
		{
			if (!m_SeperatorRegions.Contains(region))
			{
				m_SeperatorRegions.Add(region);
			}
		}

		public void RemoveSeperatorRegion(SeperatorRegion region)
		{
			m_SeperatorRegions.Remove(region);
		}

		private SeperatorRegion HitSeperatorRegion(int x, int y, out int index)
		{
			foreach (SeperatorRegion region in m_SeperatorRegions)
			{
				// The first visible region containing the point wins when its HitTest finds a
				// separator; -1 from HitTest lets the search go on.
				if (region.Visible && region.Bounds.Contains(x, y))
				{
					index = region.HitTest(x);
					if (index >= 0)
					{
						return region;
					}
				}
			}
			index = -1;
			return null;
		}

		/// <summary>
		/// The innermost item under the point; the root itself is never hit.
		/// </summary>
		private IGridItem HitTest(int x, int y)
		{
			// Top-level children are asked in order, and the first non-null answer wins.
			foreach (GridBaseItem child in m_RootItem.Childs)
			{
				IGridItem hit = child.QueryHitPoint(x, y);
				if (hit != null)
				{
					return hit;
				}
			}
			return null;
		}

		private bool IsOnSplitter(int x, int y)
		{
			// A 7-pixel band: with the splitter at 160, X from 157 to 163 counts, but only above
			// the bottom of the tree.
			return Math.Abs(x - SeperatorPosition) <= 3 && y < m_RootItem.Bounds.Bottom;
		}

		#endregion

		#region Painting

		protected override void OnPaint(PaintEventArgs e)
		{
			using (SolidBrush brush = new SolidBrush(this.BackColor))
			{
				// The whole client area is filled first, including the space below the last row;
				// the items then draw themselves over it.
				e.Graphics.FillRectangle(brush, this.ClientRectangle);
			}
			m_RootItem.Draw(e);
		}

		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			Invalidate();
		}

		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus(e);
			Invalidate();
		}

		#endregion

		#region Mouse

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			// The grid takes focus on every press before the press is routed.
			this.Focus();
			int index;
			SeperatorRegion region = HitSeperatorRegion(e.X, e.Y, out index);
			// A table separator is tested before the main splitter, and both before any item; only
			// the left button starts a drag.
			if (e.Button == MouseButtons.Left && region != null)
			{
				m_MovingRegion = region;
				m_MovingIndex = index;
				region.FireStartSeperatorMove();
				return;
			}
			if (e.Button == MouseButtons.Left && IsOnSplitter(e.X, e.Y))
			{
				m_MovingSplitter = true;
				return;
			}
			IGridItem hit = HitTest(e.X, e.Y);
			if (hit != null)
			{
				hit.OnMouseDown(e);
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (m_MovingRegion != null)
			{
				Table table = m_MovingRegion.Table;
				// Table-relative X; separators after the first add the table's horizontal scroll
				// back. With the table at X 20, the pointer at 220 and scroll 50, separator 1 goes
				// to 250 and separator 0 to 200.
				m_MovingRegion.SetSeperatorPosition(m_MovingIndex, e.X - table.Bounds.X + (m_MovingIndex >= 1 ? table.HorizontalScrollOffset : 0));
				Invalidate();
				return;
			}
			if (m_MovingSplitter)
			{
				// The open editor is closed with its value written before the columns move.
				RemoveControl(true);
				// The same 40-pixel margins that the SeperatorPosition getter applies.
				this.SeperatorPosition = Math.Max(40, Math.Min(e.X, InternalClientRectangle.Width - 40));
				return;
			}
			if (m_CapturedValueItem != null)
			{
				m_CapturedValueItem.OnMouseMove(e);
				return;
			}
			int index;
			bool onSeperator = HitSeperatorRegion(e.X, e.Y, out index) != null || IsOnSplitter(e.X, e.Y);
			// The split cursor shows over any separator, even when no drag is running.
			this.Cursor = onSeperator ? Cursors.VSplit : Cursors.Default;

			IGridItem hit = HitTest(e.X, e.Y);
			// Enter and leave go out only when the item under the pointer changes.
			if (hit != m_HoverItem)
			{
				if (m_HoverItem != null)
				{
					m_HoverItem.OnMouseLeave(EventArgs.Empty);
				}
				m_HoverItem = hit;
				if (hit != null)
				{
					hit.OnMouseEnter(EventArgs.Empty);
				}
			}
			if (hit != null)
			{
				hit.OnMouseMove(e);
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (m_MovingRegion != null)
			{
				// Ends a drag begun in OnMouseDown; this release does not reach any item.
				m_MovingRegion.FireEndSeperatorMove();
				m_MovingRegion = null;
				return;
			}
			if (m_MovingSplitter)
			{
				m_MovingSplitter = false;
				return;
			}
			if (m_CapturedValueItem != null)
			{
				m_CapturedValueItem.OnMouseUp(e);
				return;
			}
			IGridItem hit = HitTest(e.X, e.Y);
			if (hit != null)
			{
				hit.OnMouseUp(e);
			}
			if (e.Button == MouseButtons.Right && hit != null)
			{
				// The editor the press opened would write its value over a menu entry's change.
				RemoveControl(true);
				ShowContextMenu(hit, e.Location);
			}
		}

		protected override void OnMouseClick(MouseEventArgs e)
		{
			base.OnMouseClick(e);
			IGridItem hit = HitTest(e.X, e.Y);
			// Clicks are not passed on while a table separator is being dragged.
			if (hit != null && m_MovingRegion == null)
			{
				hit.OnMouseClick(e);
			}
		}

		protected override void OnMouseDoubleClick(MouseEventArgs e)
		{
			base.OnMouseDoubleClick(e);
			int index;
			SeperatorRegion region = HitSeperatorRegion(e.X, e.Y, out index);
			if (region != null)
			{
				// A double-click on a separator asks for that column's optimal size and does not
				// reach the items.
				region.FireOptimalSizeRequested(index);
				return;
			}
			IGridItem hit = HitTest(e.X, e.Y);
			if (hit != null)
			{
				hit.OnMouseDoubleClick(e);
			}
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			if (m_HoverItem != null)
			{
				m_HoverItem.OnMouseLeave(e);
				m_HoverItem = null;
			}
		}

		/// <summary>
		/// Shows the item's own menu merged with the items the objects supply for the property.
		/// </summary>
		private void ShowContextMenu(IGridItem item, Point p)
		{
			ContextMenuStrip menu = item.GetContexteMenu(p);
			ISupportPropertyAccess access = item as ISupportPropertyAccess;
			if (access != null && access.Property != null)
			{
				ContextMenuStrip custom = access.Property.GetCustomContextMenu(p);
				if (custom != null && menu != null)
				{
					// Copied into an array first, since adding a ToolStripItem to another strip
					// removes it from the collection it came from.
					ToolStripItem[] items = new ToolStripItem[custom.Items.Count];
					custom.Items.CopyTo(items, 0);
					menu.Items.AddRange(items);
				}
				else if (custom != null)
				{
					menu = custom;
				}
			}
			if (menu != null)
			{
				menu.Show(this, p);
			}
		}

		#endregion

		#region Keys

		protected override bool IsInputKey(Keys keyData)
		{
			// Arrows, Tab and Enter reach OnKeyDown and the items instead of being taken for
			// dialog navigation.
			switch (keyData & Keys.KeyCode)
			{
				case Keys.Up:
				case Keys.Down:
				case Keys.Left:
				case Keys.Right:
				case Keys.Tab:
				case Keys.Enter:
					return true;
			}
			return base.IsInputKey(keyData);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if (m_SelectedItem == null)
			{
				return;
			}
			// The selected item sees the key first and can stop the grid's own handling by setting
			// Handled.
			m_SelectedItem.OnKeyDown(e);
			if (e.Handled)
			{
				return;
			}
			switch (e.KeyCode)
			{
				case Keys.Up:
				case Keys.Down:
					List<IGridItem> items = new List<IGridItem>();
					CollectVisibleItems(m_RootItem, items);
					// IndexOf gives -1 for an item not in the visible list, so Down then selects
					// the first row and Up does nothing.
					int index = items.IndexOf(m_SelectedItem) + (e.KeyCode == Keys.Up ? -1 : 1);
					if (index >= 0 && index < items.Count)
					{
						SelectItem(items[index]);
					}
					e.Handled = true;
					break;
				case Keys.Enter:
					ExpandableItem expandable = m_SelectedItem as ExpandableItem;
					if (expandable != null)
					{
						// Enter on an expandable row is replayed as a left press at (-1, -1).
						expandable.OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, -1, -1, 0));
						e.Handled = true;
					}
					break;
				case Keys.Apps:
					Point p;
					// An item can supply its own menu and point; otherwise the merged menu opens
					// at the middle of the row's first line.
					ContextMenuStrip menu = m_SelectedItem.GetContexteMenuAndPosition(out p);
					if (menu != null)
					{
						menu.Show(this, p);
					}
					else
					{
						Rectangle r = m_SelectedItem.Bounds;
						ShowContextMenu(m_SelectedItem, new Point(r.X + r.Width / 2, r.Y + CellHeight / 2));
					}
					e.Handled = true;
					break;
			}
		}

		/// <summary>
		/// F1 asks for the help of the selected row's property, when it has a HelpID.
		/// </summary>
		protected override void OnHelpRequested(HelpEventArgs hevent)
		{
			ISupportPropertyAccess access = m_SelectedItem as ISupportPropertyAccess;
			// A HelpID of 0 means no help; base handling runs in either case.
			if (access != null && access.Property != null && access.Property.HelpID != 0)
			{
				m_ParentGrid.FireHelpRequest(access.Property.HelpID);
				hevent.Handled = true;
			}
			base.OnHelpRequested(hevent);
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			base.OnKeyPress(e);
			if (m_SelectedItem != null)
			{
				m_SelectedItem.OnKeyPress(e);
			}
		}

		protected override void OnKeyUp(KeyEventArgs e)
		{
			base.OnKeyUp(e);
			if (m_SelectedItem != null)
			{
				m_SelectedItem.OnKeyUp(e);
			}
		}

		#endregion

		#region IServiceProvider

		object IServiceProvider.GetService(Type serviceType)
		{
			// Only the editor service is provided; any other service type yields null.
			if (serviceType == typeof(IWindowsFormsEditorService))
			{
				return m_EditorService;
			}
			return null;
		}

		/// <summary>
		/// Editor service handed to UITypeEditors: drop-downs open in the preset pop-up container
		/// (or one made here) below the open cell, dialogs are shown modal over the grid.
		/// </summary>
		private class EditorService : IWindowsFormsEditorService
		{
			private Core m_Core;
			private PopUpContainer m_Container;

			public EditorService(Core core)
			{
				m_Core = core;
			}

			public void DropDownControl(Control control)
			{
				// A container made here is removed again once the drop-down closes; a preset one
				// is kept.
				bool created = (m_Core.PopUpContainer == null);
				if (created)
				{
					m_Core.PopUpContainer = new PopUpContainer(m_Core);
				}
				m_Container = m_Core.PopUpContainer;
				// Positioned from the active cell's screen rectangle, or from the whole client
				// area when no cell is active.
				Rectangle cell = (m_Core.CurrentActiveCell != null) ? m_Core.CurrentActiveCell.Bounds : m_Core.ClientRectangle;
				m_Container.Show(control, m_Core.RectangleToScreen(cell));
				// DropDownControl must block until the drop-down ends, so messages are pumped,
				// with a 1 ms sleep, while the container is visible; CloseDropDown ends the wait
				// by closing it.
				while (m_Container != null && m_Container.Visible)
				{
					Application.DoEvents();
					System.Threading.Thread.Sleep(1);
				}
				m_Container.Close();
				m_Container = null;
				if (created)
				{
					m_Core.PopUpContainer = null;
				}
			}

			public void CloseDropDown()
			{
				if (m_Container != null)
				{
					m_Container.Close();
				}
			}

			public DialogResult ShowDialog(Form dialog)
			{
				// Modal, with the grid as owner.
				return dialog.ShowDialog(m_Core);
			}
		}

		#endregion
	}
}
