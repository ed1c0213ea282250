/*
 * Presents one or more list objects as a table for the property grid. It builds one
 * RowPropertyContainer per item index and collects the column set, header texts, column widths and
 * sort orders from the attributes of the list item types. Each reflected object is treated as a
 * list: add, remove, move and selection calls go to every object that implements the matching
 * interface, and the add and remove flags are combined across them. UpdateChildren rebuilds the
 * table and is driven by list change notifications through OnListChanged. OnListChanged skips
 * changes this class caused itself and defers to Core while a value is being changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Reflection;

namespace torneTec.Visualization.PropertyGrid
{
	internal class TablePropertyContainer : ExpandablePropertyContainer
	{
		/// <summary>
		/// Maps property names to column header text taken from DisplayNameAttribute on the item
		/// type's interfaces; this class only adds entries, so the first non-empty name per
		/// property is kept across rebuilds.
		/// </summary>
		private readonly Dictionary<string, string> m_HeaderText = new Dictionary<string, string>();
		private readonly List<RowPropertyContainer> m_Rows = new List<RowPropertyContainer>();
		/// <summary>
		/// Columns shown in the table, keyed by property name; UpdateChildren adds names it has not
		/// seen yet, and this class never removes any.
		/// </summary>
		private readonly Dictionary<string, PropertyDescriptor> m_VisibleProperties = new Dictionary<string, PropertyDescriptor>();
		private bool m_IsAddPossible = true;
		private bool m_IsRemovePossible = true;
		/// <summary>
		/// Width of the row description column, taken from a TableCellDefaultWidthAttribute on the
		/// list item type itself; it stays 0 when the type has none.
		/// </summary>
		private int m_RowDescriptionDefaultWidth;
		/// <summary>
		/// Maps property names to the SortOrder attribute of the list item type; it is replaced on
		/// each rebuild and read by GetSortOrderByPropertyName.
		/// </summary>
		private Dictionary<string, Attribute> m_SortOrderAttributes = new Dictionary<string, Attribute>();
		/// <summary>
		/// Cache flag for TableDisplayName: once the name is computed it is kept, even if
		/// PropertyValueType changes later.
		/// </summary>
		private bool m_TableDisplayNameInit;
		private string m_TableDisplayNameString;

		public TablePropertyContainer (PropertyContainerContext context)
			: base (context)
		{
			TableCellDefaultWidth = new Dictionary<string, int> ();

			// Each reflected object subscribes on its own. The initial add flag is set only when
			// every object that provides it allows adding; the initial remove flag comes from the
			// last object that provides it. OnAddStateChanged and OnRemoveStateChanged combine
			// them later.
			foreach (object refItem in ReflectedObjects) {
				INotifyListChanged notifyList = refItem as INotifyListChanged;
				if (notifyList != null) {
					notifyList.ListChanged += notifyListChanged_ListChanged;
				}

				// register for IProvideAddEx and IProvideRemoveEx
				IProvideAddEx provideAdd = refItem as IProvideAddEx;
				if (provideAdd != null) {
					provideAdd.AddStateChanged += OnAddStateChanged;
					IsAddPossible = IsAddPossible && provideAdd.IsAddPossible;
				}
				IProvideRemoveEx provideRemove = refItem as IProvideRemoveEx;
				if (provideRemove != null) {
					provideRemove.RemoveStateChanged += OnRemoveStateChanged;
					IsRemovePossible = provideRemove.IsRemovePossible;
				}
			}
		}

		internal event EventHandler AddStateChanged;
		internal event EventHandler ListChanged;
		internal event EventHandler RemoveStateChanged;

		/// <summary>
		/// Gets the header text.
		/// </summary>
		internal Dictionary<string, string> HeaderText {
			get { return m_HeaderText; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether [ignore item count changed event].
		/// </summary>
		/// <value>
		/// 	<c>true</c> if [ignore item count changed event]; otherwise, <c>false</c>.
		/// </value>
		internal bool IgnoreItemCountChangedEvent {
			get;
			set;
		}

		internal bool IsAddPossible {
			get { return m_IsAddPossible; }
			set { m_IsAddPossible = value; }
		}

		/// <summary>
		/// Removal is refused while the table is read-only through its dependencies, whatever the
		/// stored flag says.
		/// </summary>
		internal bool IsRemovePossible {
			get {
				return m_IsRemovePossible && !IsReadOnlyByDependencies;
			}
			set { m_IsRemovePossible = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether this instance is sortable.
		/// </summary>
		/// <value><c>true</c> if this instance is sortable; otherwise, <c>false</c>.</value>
		internal bool IsSortable {
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the type of the list item.
		/// </summary>
		/// <value>The type of the list item.</value>
		internal Type ListItemType {
			get;
			set;
		}

		internal bool MoveDownEnabled {
			get {
				bool result = false;

				// Configurable lists can veto moving, and the result is true only if every
				// reflected object allows it; non-configurable lists always allow it. Each object
				// is cast to IConfigurableSortableList because the first one implemented it, as
				// set in UpdateTableProperties.
				if (IsMovingConfigurable) {
					result = true;
					foreach (object refItem in ReflectedObjects) {
						IConfigurableSortableList sortableList = refItem as IConfigurableSortableList;
						if (!sortableList.MoveDownEnabled) {
							result = false;
						}
					}
				}
				else {
					result = true;
				}

				return result;
			}
		}

		internal bool MoveUpEnabled {
			get {
				bool result = false;

				// Same rule as MoveDownEnabled, using each list's MoveUpEnabled.
				if (IsMovingConfigurable) {
					result = true;
					foreach (object refItem in ReflectedObjects) {
						IConfigurableSortableList sortableList = refItem as IConfigurableSortableList;
						if (!sortableList.MoveUpEnabled) {
							result = false;
						}
					}
				}
				else {
					result = true;
				}

				return result;
			}
		}

		/// <summary>
		/// Gets or sets the type of the property value.
		/// </summary>
		/// <value>The type of the property value.</value>
		internal Type PropertyValueType {
			get;
			set;
		}

		/// <summary>
		/// Gets the default width of the row description.
		/// </summary>
		/// <value>The default width of the row description.</value>
		internal int RowDescriptionDefaultWidth {
			get { return m_RowDescriptionDefaultWidth; }
		}

		internal List<RowPropertyContainer> Rows {
			get { return m_Rows; }
		}

		internal bool SupportsAdd {
			get;
			set;
		}

		internal bool SupportsRemove {
			get;
			set;
		}

		/// <summary>
		/// Gets a value indicating whether [supports selection call back].
		/// </summary>
		/// <value>
		/// 	<c>true</c> if [supports selection call back]; otherwise, <c>false</c>.
		/// </value>
		internal bool SupportsSelectionCallBack {
			get;
			private set;
		}

		internal string TableDisplayName {
			get {
				// The first DisplayNameAttribute on the value type gives the name; if there is
				// none, or its name is empty, the name of PropertyType is used.
				if (!m_TableDisplayNameInit) {
					string result = string.Empty;
					foreach (Attribute attribute in TypeDescriptor.GetAttributes(PropertyValueType)) {
						DisplayNameAttribute displayNameAttribut = attribute as DisplayNameAttribute;
						if (displayNameAttribut != null) {
							result = displayNameAttribut.DisplayName;
							break;
						}
					}
					if (result == string.Empty) {
						result = PropertyType.Name;
					}
					m_TableDisplayNameInit = true;
					m_TableDisplayNameString = result;
				}

				return m_TableDisplayNameString;
			}
		}

		/// <summary>
		/// Gets the visible properties.
		/// </summary>
		/// <value>The visible properties.</value>
		internal Dictionary<string, PropertyDescriptor> VisibleProperties {
			get { return m_VisibleProperties; }
		}

		/// <summary>
		/// Property descriptors of the list item type alone; UpdateChildren rebuilds them.
		/// </summary>
		protected internal PropertyDescriptorCollection ListMemberPropertyDescriptors {
			get;
			private set;
		}

		private bool IsMovingConfigurable {
			get;
			set;
		}

		private Dictionary<string, int> TableCellDefaultWidth {
			get;
			set;
		}

		public override void Dispose ()
		{
			foreach (object refItem in ReflectedObjects) {
				INotifyListChanged notifyList = refItem as INotifyListChanged;
				if (notifyList != null) {
					notifyList.ListChanged -= new EventHandler (notifyListChanged_ListChanged);
				}

				// unregister from IProvideAddEx
				IProvideAddEx provideAdd = refItem as IProvideAddEx;
				if (provideAdd != null) {
					provideAdd.AddStateChanged -= OnAddStateChanged;
				}

				// unregister from IProvideRemoveEx
				IProvideRemoveEx provideRemove = refItem as IProvideRemoveEx;
				if (provideRemove != null) {
					provideRemove.RemoveStateChanged -= OnRemoveStateChanged;
				}
			}

			base.Dispose ();
		}

		internal void AddListItem ()
		{
			// Each object is asked to add one item, and IPropertyGridList takes precedence over
			// IProvideAdd. The flag suppresses the notification the add itself raises, so
			// OnListChanged does not rebuild the rows while the loop is still running.
			foreach (object refItem in ReflectedObjects) {
				IPropertyGridList list = refItem as IPropertyGridList;
				if (list != null) {
					IgnoreItemCountChangedEvent = true;
					list.Add ();
					IgnoreItemCountChangedEvent = false;
				}
				else {
					IProvideAdd add = refItem as IProvideAdd;
					if (add != null) {
						IgnoreItemCountChangedEvent = true;
						add.Add ();
						IgnoreItemCountChangedEvent = false;
					}
				}
			}
		}

		/// <summary>
		/// Gets the name of the child.
		/// </summary>
		/// <param name="index">The index.</param>
		/// <returns></returns>
		internal string GetChildName (int index)
		{
			// Only browsable properties of PropertyType are counted, so index 1 means the second
			// browsable one. An index past the last browsable property returns an empty string.
			string result = string.Empty;

			int i = 0;

			PropertyDescriptorCollection properties = TypeDescriptor.GetProperties (PropertyType);

			foreach (PropertyDescriptor property in properties) {
				if (property.IsBrowsable) {
					if (i == index) {
						result = property.DisplayName;
					}

					i++;
				}
			}

			return result;
		}

		/// <summary>
		/// Gets the default width.
		/// </summary>
		/// <param name="propertyName">Name of the property.</param>
		/// <returns></returns>
		internal int GetDefaultWidth (string propertyName)
		{
			// -1 means that no width was declared for the property.
			int defaultWidth = -1;
			if (TableCellDefaultWidth.ContainsKey (propertyName)) {
				defaultWidth = TableCellDefaultWidth[propertyName];
			}

			return defaultWidth;
		}

		internal int? GetSortOrderByPropertyName (string propertyName)
		{
			// A property without a SortOrder entry yields null.
			int? result = null;

			SortOrder order = null;

			if (m_SortOrderAttributes != null) {
				Attribute attribute = null;
				m_SortOrderAttributes.TryGetValue (propertyName, out attribute);
				if (attribute != null) {
					order = attribute as SortOrder;
				}
			}

			if (order != null) {
				result = order.Order;
			}


			return result;
		}

		internal void MoveDown (int itemIndex)
		{
			// Every sortable list moves the same index, so all reflected lists stay in step.
			foreach (object refItem in ReflectedObjects) {
				IPropertyGridSortableList sortableList = refItem as IPropertyGridSortableList;
				if (sortableList != null) {
					sortableList.MoveDown (itemIndex);
				}
			}
		}

		internal void MoveUp (int itemIndex)
		{
			foreach (object refItem in ReflectedObjects) {
				IPropertyGridSortableList sortableList = refItem as IPropertyGridSortableList;
				if (sortableList != null) {
					sortableList.MoveUp (itemIndex);
				}
			}
		}

		internal void OnAddStateChanged (object sender, EventArgs e)
		{
			// The flag is recomputed from all providers rather than from its current value. The
			// loop stops at the first provider that refuses, and with no provider at all the
			// result is false. For providers answering true, false, true, the result is false
			// after the second one.
			bool result = false;

			foreach (object refItem in ReflectedObjects) {
				IProvideAddEx provideAdd = refItem as IProvideAddEx;
				if (provideAdd != null) {
					result = provideAdd.IsAddPossible;

					if (result == false) {
						break;
					}
				}
			}

			IsAddPossible = result;

			// The event passes on the original sender, not this container.
			if (AddStateChanged != null) {
				AddStateChanged (sender, e);
			}
		}

		internal void OnRemoveStateChanged (object sender, EventArgs e)
		{
			// Same rule as for adding: the first provider that refuses makes removal impossible,
			// and with no provider the result is false.
			bool result = false;

			foreach (object refItem in ReflectedObjects) {
				IProvideRemoveEx provideRemove = refItem as IProvideRemoveEx;
				if (provideRemove != null) {
					result = provideRemove.IsRemovePossible;

					if (result == false) {
						break;
					}
				}
			}

			IsRemovePossible = result;

			if (RemoveStateChanged != null) {
				RemoveStateChanged (sender, e);
			}
		}

		/// <summary>
		/// Removes the list item at the specified index.
		/// </summary>
		/// <param name="index">The index.</param>
		internal void RemoveListItem (int index)
		{
			// Removes the item at the same index from every list, preferring IPropertyGridList
			// over IProvideRemove, with the change notification suppressed as in AddListItem.
			foreach (object refItem in ReflectedObjects) {
				IPropertyGridList list = refItem as IPropertyGridList;
				if (list != null) {
					IgnoreItemCountChangedEvent = true;
					list.Remove (index);
					IgnoreItemCountChangedEvent = false;
				}
				else {
					IProvideRemove remove = refItem as IProvideRemove;
					if (remove != null) {
						IgnoreItemCountChangedEvent = true;
						remove.Remove (index);
						IgnoreItemCountChangedEvent = false;
					}
				}
			}
		}

		/// <summary>
		/// Selections the changed.
		/// </summary>
		/// <param name="indices">The indices.</param>
		internal void SelectionChanged (int[] indices)
		{
			// Passes the selected row indices to every reflected object that takes selection
			// callbacks.
			foreach (object refItem in ReflectedObjects) {
				ISelectionChangedCallback callback = refItem as ISelectionChangedCallback;
				if (callback != null) {
					callback.SelectionChanged (indices);
				}
			}
		}

		internal override void UpdateChildren ()
		{
			// The item type and the capability flags come from the first reflected object before
			// the rows are rebuilt. The old rows are disposed first so that they release their own
			// subscriptions.
			UpdateTableProperties ();

			foreach (RowPropertyContainer rowContainer in Rows) {
				rowContainer.Dispose ();
			}

			Rows.Clear ();

			if (ListItemType != null) {
				Dictionary<string, PropertyDescriptor> allItems = new Dictionary<string, PropertyDescriptor> ();

				// The interfaces of the item type supply header names, hidden properties and
				// first-choice column widths. Widths found later on the merged item properties
				// override these, because that call passes true to AddDefaultWidth.
				m_SortOrderAttributes = ReflectionHelper.GetAttributeFromType (ListItemType, typeof (SortOrder));

				foreach (Type type in ListItemType.GetInterfaces ()) {
					foreach (PropertyDescriptor propertyDescriptor in TypeDescriptor.GetProperties (type)) {
						DisplayNameAttribute displayNameAttribut = propertyDescriptor.Attributes[typeof (DisplayNameAttribute)] as DisplayNameAttribute;
						if (displayNameAttribut != null && !HeaderText.ContainsKey (propertyDescriptor.Name) && displayNameAttribut.DisplayName != string.Empty) {
							HeaderText.Add (propertyDescriptor.Name, displayNameAttribut.DisplayName);
						}

						// collect all items 
						if (!propertyDescriptor.IsBrowsable && !allItems.ContainsKey (propertyDescriptor.Name)) {
							allItems.Add (propertyDescriptor.Name, propertyDescriptor);
						}

						TableCellDefaultWidthAttribute defaultWidth = propertyDescriptor.Attributes[typeof (TableCellDefaultWidthAttribute)] as TableCellDefaultWidthAttribute;
						if (defaultWidth != null) {
							AddDefaultWidth (propertyDescriptor.Name, defaultWidth.Width, false);
						}
					}
				}

				// Each reflected object's own item type is gathered so that ReflectionHelper can
				// merge the properties of all of them.
				Type[] givenTypes = new Type[ReflectedObjects.Length];

				int reflectObjectgIndex = 0;
				foreach (object refItem in ReflectedObjects) {
					givenTypes[reflectObjectgIndex] = ((IPropertyGridBaseList)refItem).ListItemType;
					reflectObjectgIndex++;
				}

				PropertyDescriptor[] properties = ReflectionHelper.GetPropertiesFromTypes (givenTypes).ToArray ();
				foreach (PropertyDescriptor property in properties) {
					// check here if element is browsable
					bool isInVisible = false;
					// A property is hidden by BrowsableAttribute(false), or by a hidden interface
					// declaration. The interface check runs once for each attribute that is not a
					// BrowsableAttribute, so a property with no attributes is never hidden by it.
					foreach (Attribute attribute in property.Attributes) {
						BrowsableAttribute browsableAttribute = attribute as BrowsableAttribute;
						// does the attribute contain a BrowsableAttribute?
						// is it false?
						if (browsableAttribute != null) {
							if (browsableAttribute.Browsable == false) {
								isInVisible = true;
							}
						}
						else {
							// get the next attribute (which is from type data annotations)
							PropertyDescriptor interfaceDescriptor = null;
							allItems.TryGetValue (property.Name, out interfaceDescriptor);
							if (interfaceDescriptor != null && interfaceDescriptor.IsBrowsable == false) {
								isInVisible = true;
							}
						}

						TableCellDefaultWidthAttribute defaultWidth = attribute as TableCellDefaultWidthAttribute;
						if (defaultWidth != null) {
							AddDefaultWidth (property.Name, defaultWidth.Width, true);
						}
					}

					if (isInVisible == false && !m_VisibleProperties.ContainsKey (property.Name)) {
						m_VisibleProperties.Add (property.Name, property);
					}
				}

				TableCellDefaultWidthAttribute rowDefaultWidth = Attribute.GetCustomAttribute (ListItemType, typeof (TableCellDefaultWidthAttribute)) as TableCellDefaultWidthAttribute;
				if (rowDefaultWidth != null) {
					m_RowDescriptionDefaultWidth = rowDefaultWidth.Width;
				}


				ListMemberPropertyDescriptors = new PropertyDescriptorCollection (ReflectionHelper.GetPropertiesFromTypes (new[] { ListItemType }).ToArray ());
				// Rows are built only up to the shortest list's count: with lists of 5 and 3
				// items, 3 rows are created and the two extra items are not shown.
				// ReflectedObjects must hold at least one element here.
				int minCount = ((IPropertyGridBaseList)ReflectedObjects[0]).Count;
				for (int i = 0; i < ReflectedObjects.Length; i++) {
					int listCount = ((IPropertyGridBaseList)ReflectedObjects[i]).Count;
					if (listCount < minCount) {
						minCount = listCount;
					}
				}

				for (int i = 0; i < minCount; i++) {
					object[] items = new object[ReflectedObjects.Length];
					for (int j = 0; j < ReflectedObjects.Length; j++) {
						items[j] = GetItem (j, i);
					}

					// Each row's context holds the i-th item of every list in the order of
					// ReflectedObjects; GetItem returns null for a list that is too short.
					PropertyContainerContext context = new PropertyContainerContext (items, PropertyDescriptors, this, Core);
					RowPropertyContainer createdElement = new RowPropertyContainer (context);
					createdElement.Index = i;
					createdElement.UpdateChildren ();
					Rows.Add (createdElement);
				}
			}
		}

		protected internal void OnListChanged (object sender, EventArgs e)
		{
			// Changes caused by this class's own add or remove calls are ignored. While a value
			// edit is in progress, the rebuild is handed to Core instead of running at once.
			if (!IgnoreItemCountChangedEvent) {
				if (!IsValueChanging) {
					UpdateChildren ();

					if (ListChanged != null) {
						ListChanged (this, new EventArgs ());
					}
				}
				else {
					Core.RegisterForTableUpdate (this);
				}
			}
		}

		/// <summary>
		/// Adds the default width.
		/// </summary>
		/// <param name="propertyName">Name of the property.</param>
		/// <param name="width">The width.</param>
		/// <param name="overrideInfo">if set to <c>true</c> [override info].</param>
		private void AddDefaultWidth (string propertyName, int width, bool overrideInfo)
		{
			// Without overrideInfo an existing width is kept, so the first width registered for a
			// name wins; with overrideInfo the new width replaces the old one.
			if (TableCellDefaultWidth.ContainsKey (propertyName)) {
				if (overrideInfo) {
					TableCellDefaultWidth[propertyName] = width;
				}
			}
			else {
				TableCellDefaultWidth.Add (propertyName, width);
			}
		}

		private object GetItem (int reflectObjectIndex, int itemIndex)
		{
			object item = null;

			IPropertyGridBaseList list = ReflectedObjects[reflectObjectIndex] as IPropertyGridBaseList;
			// Returns null for an index out of range or for an object that is not a list.
			if (list != null && list.Count > itemIndex) {
				item = list.Item (itemIndex);
			}

			return item;
		}

		private void UpdateTableProperties ()
		{
			// Only the first reflected object decides the item type and which operations the table
			// supports; if it is not a list, the previous values remain.
			IPropertyGridBaseList list = ReflectedObjects[0] as IPropertyGridBaseList;
			if (list != null) {
				ListItemType = list.ListItemType;

				object value = ReflectedObjects[0];
				IsSortable = value is IPropertyGridSortableList;
				IsMovingConfigurable = value is IConfigurableSortableList;
				SupportsAdd = value is IPropertyGridList || value is IProvideAdd;
				SupportsRemove = value is IPropertyGridList || value is IProvideRemove;
				SupportsSelectionCallBack = value is ISelectionChangedCallback;
			}
		}

		void notifyListChanged_ListChanged (object sender, EventArgs e)
		{
			// Handler for INotifyListChanged; it passes this container on as the sender instead of
			// the list that raised the event.
			OnListChanged (this, new EventArgs ());
		}
	}
}
