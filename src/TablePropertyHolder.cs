/*
 * Shows one list-valued property as a table of rows and edits the same list across several objects
 * at once. Its edited objects are the list objects themselves, and what the table can do is found
 * by testing them against interfaces such as IPropertyGridBaseList, IPropertyGridList,
 * IProvideAdd, IProvideRemove, their Ex forms and IPropertyGridSortableList. Update reads these
 * abilities from the first list, gathers column headers, widths and hidden flags from the item
 * type and its interfaces, then builds one RowPropertyHolder per index up to the shortest list's
 * count. Add, remove, move and selection calls go to every list in turn. A list change event
 * rebuilds the rows and is passed on through ListChanged, unless it is suppressed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;

namespace torneTec.Visualization.PropertyGrid
{
    internal class TablePropertyHolder : ExpandablePropertyHolder
    {
        /// <summary>
        /// Raised after OnListChanged has rebuilt the rows. AddStateChanged and RemoveStateChanged
        /// are raised after the matching flag has been recomputed.
        /// </summary>
        internal event EventHandler ListChanged;
        internal event EventHandler AddStateChanged;
        internal event EventHandler RemoveStateChanged;

        /// <summary>
        /// Handler attached to each list's ListChanged. It passes this holder as sender, which
        /// OnListChanged does not use.
        /// </summary>
        private void notifyListChanged_ListChanged(object sender, EventArgs e)
        {
            this.OnListChanged(this, new EventArgs());
        }

        private List<RowPropertyHolder> m_Rows = new List<RowPropertyHolder>();

        /// <summary>
        /// Both start true. The constructor narrows them from the Ex wrappers, and the state-change
        /// handlers recompute them.
        /// </summary>
        private bool m_IsAddPossible = true;
        private bool m_IsRemovePossible = true;
        private Type m_ListMemberType;
        private Type m_PropertyValueType;

        private bool m_SupportsAdd;
        private bool m_SupportsRemove;
        private bool m_SupportsSelectionCallBack;

        /// <summary>
        /// Column descriptors keyed by property name. Update only adds entries and never clears
        /// them, and the first descriptor seen for a name is kept.
        /// </summary>
        private Dictionary<string, PropertyDescriptor> m_VisibleProperties = new Dictionary<string, PropertyDescriptor>();
        private PropertyDescriptorCollection m_ListMemberPropertyDescriptors;
        /// <summary>
        /// Replaced on each Update with the item type's SortOrder attributes, keyed by property
        /// name.
        /// </summary>
        private Dictionary<string, Attribute> m_SortOrderAttributes = new Dictionary<string, Attribute>();

        /// <summary>
        /// Default column width per property name. Widths from interfaces never replace an entry,
        /// while widths from the item properties do.
        /// </summary>
        private Dictionary<string, int> m_TableCellDefaultWidth = new Dictionary<string, int>();
        /// <summary>
        /// Column captions from non-empty DisplayName attributes on the item type's interfaces. The
        /// first interface that names a property wins.
        /// </summary>
        private Dictionary<string, string> m_HeaderText = new Dictionary<string, string>();

        /// <summary>
        /// Marks that m_TableDisplayNameString has been computed; nothing here resets it.
        /// </summary>
        private bool m_TableDisplayNameInit = false;
        private bool m_IsSortable;
        private bool m_IsConfigurable;
        private string m_TableDisplayNameString = String.Empty;
        private int m_RowDescriptionDefaultWidth;
        /// <summary>
        /// Set around this holder's own add and remove calls, so the list's change event does not
        /// trigger a rebuild.
        /// </summary>
        private bool m_IgnoreItemCountChangedEvent;

        /// <summary>
        /// Subscribes to change and capability events on every edited list. Dispose must
        /// unsubscribe from the same set. The add flag is set only when every wrapper allows
        /// adding; the remove flag ends up matching the last wrapper found, not all of them.
        /// </summary>
        public TablePropertyHolder(object[] reflectedObject,
                                   Type reflectedObjectType,
                                   PropertyDescriptor[] propertyDescriptions,
                                   ICore core)
            : base(reflectedObject, reflectedObjectType, propertyDescriptions, core)
        {
            foreach (object o in reflectedObject)
            {
                INotifyListChanged notifyingList = o as INotifyListChanged;
                if (notifyingList != null)
                {
                    notifyingList.ListChanged += new EventHandler(notifyListChanged_ListChanged);
                }

                IProvideAddEx addableWrapper = o as IProvideAddEx;
                if (addableWrapper != null)
                {
                    addableWrapper.AddStateChanged += new EventHandler(this.OnAddStateChanged);
                    // Add stays possible only while every Ex wrapper allows it. For example, true,
                    // true, false gives false.
                    this.IsAddPossible = this.IsAddPossible && addableWrapper.IsAddPossible;
                }

                IProvideRemoveEx removableWrapper = o as IProvideRemoveEx;
                if (removableWrapper != null)
                {
                    removableWrapper.RemoveStateChanged += new EventHandler(this.OnRemoveStateChanged);
                    this.IsRemovePossible = removableWrapper.IsRemovePossible;
                }
            }
        }

        internal bool SupportsRemove
        {
            get { return m_SupportsRemove; }
            set { m_SupportsRemove = value; }
        }

        internal bool SupportsAdd
        {
            get { return m_SupportsAdd; }
            set { m_SupportsAdd = value; }
        }

        internal bool SupportsSelectionCallBack
        {
            get { return m_SupportsSelectionCallBack; }
            private set { m_SupportsSelectionCallBack = value; }
        }

        /// <summary>
        /// The same indices go to every list that implements the callback; the other lists are
        /// skipped.
        /// </summary>
        internal void SelectionChanged(int[] indices)
        {
            foreach (object o in ReflectedObjects)
            {
                ISelectionChangedCallback selectionChangedCallback = o as ISelectionChangedCallback;

                if (selectionChangedCallback != null)
                {
                    selectionChangedCallback.SelectionChanged(indices);
                }
            }
        }

        internal Dictionary<string, string> HeaderText
        {
            get { return m_HeaderText; }
        }

        internal bool IgnoreItemCountChangedEvent
        {
            get { return m_IgnoreItemCountChangedEvent; }
            set { m_IgnoreItemCountChangedEvent = value; }
        }

        protected internal PropertyDescriptorCollection ListMemberPropertyDescriptors
        {
            get { return m_ListMemberPropertyDescriptors; }
            private set { m_ListMemberPropertyDescriptors = value; }
        }

        internal bool IsSortable
        {
            get { return m_IsSortable; }
            set { m_IsSortable = value; }
        }

        #region Move Up and Down
        /// <summary>
        /// When the first list is an IConfigurableSortableList, every list must allow moving down;
        /// for example, true, false, true gives false. Otherwise the result is always true.
        /// </summary>
        internal bool MoveDownEnabled
        {
            get
            {
                bool result = false;
                if (IsMovingConfigurable)
                {
                    result = true;
                    foreach (object o in ReflectedObjects)
                    {
                        IConfigurableSortableList list = o as IConfigurableSortableList;
                        if (list.MoveDownEnabled == false)
                        {
                            result = false;
                        }
                    }
                }
                else
                {
                    result = true;
                }
                return result;
            }
        }

        /// <summary>
        /// Same rule as MoveDownEnabled, applied to each list's MoveUpEnabled.
        /// </summary>
        internal bool MoveUpEnabled
        {
            get
            {
                bool result = false;
                if (IsMovingConfigurable)
                {
                    result = true;
                    foreach (object o in ReflectedObjects)
                    {
                        IConfigurableSortableList list = o as IConfigurableSortableList;
                        if (list.MoveUpEnabled == false)
                        {
                            result = false;
                        }
                    }
                }
                else
                {
                    result = true;
                }
                return result;
            }
        }

        /// <summary>
        /// The same index is moved in every sortable list. IgnoreItemCountChangedEvent is not set
        /// here, so a list that raises ListChanged while moving makes OnListChanged rebuild the
        /// rows.
        /// </summary>
        internal void MoveDown(int itemIndex)
        {
            foreach (object o in ReflectedObjects)
            {
                IPropertyGridSortableList sortableList = o as IPropertyGridSortableList;
                if (sortableList != null)
                {
                    sortableList.MoveDown(itemIndex);
                }
            }
        }

        internal void MoveUp(int itemIndex)
        {
            foreach (object o in ReflectedObjects)
            {
                IPropertyGridSortableList sortableList = o as IPropertyGridSortableList;
                if (sortableList != null)
                {
                    sortableList.MoveUp(itemIndex);
                }
            }
        }

        /// <summary>
        /// Set only in UpdateTableProperties, from the first list.
        /// </summary>
        private bool IsMovingConfigurable
        {
            get { return m_IsConfigurable; }
            set { m_IsConfigurable = value; }
        }

        #endregion

        internal Type ListItemType
        {
            get { return m_ListMemberType; }
            set { m_ListMemberType = value; }
        }

        /// <summary>
        /// Taken from a TableCellDefaultWidthAttribute on the item type in Update; stays 0 when the
        /// type has none.
        /// </summary>
        internal int RowDescriptionDefaultWidth
        {
            get { return m_RowDescriptionDefaultWidth; }
        }

        /// <summary>
        /// Assigned by the parent ExpandablePropertyHolder before Update and read by
        /// TableDisplayName.
        /// </summary>
        internal Type PropertyValueType
        {
            get { return m_PropertyValueType; }
            set { m_PropertyValueType = value; }
        }

        internal Dictionary<string, PropertyDescriptor> VisibleProperties
        {
            get { return m_VisibleProperties; }
        }

        /// <summary>
        /// Returns null when no attribute is stored for the name or the stored one is not a
        /// SortOrder. For example, a property with SortOrder Order 2 yields 2.
        /// </summary>
        internal int? GetSortOrderByPropertyName(string propertyName)
        {
            int? result = null;
            SortOrder attribute = null;
            if (m_SortOrderAttributes != null)
            {
                Attribute att = null;
                m_SortOrderAttributes.TryGetValue(propertyName, out att);
                if (att != null)
                {
                    attribute = att as SortOrder;
                }
            }

            if (attribute != null)
            {
                result = attribute.Order;
            }

            return result;
        }

        internal override void Update()
        {
            // The list abilities and ListItemType are refreshed from the first list before the
            // rows are rebuilt.
            UpdateTableProperties();
            // Old rows are disposed before the list is cleared, so they release what they hold
            // before new rows replace them.
            foreach (RowPropertyHolder row in Rows)
            {
                row.Dispose();
            }
            Rows.Clear();

            // ListItemType stays null when the first object has never been a grid list, and then
            // no rows are built.
            if (ListItemType != null)
            {
                Dictionary<string, PropertyDescriptor> hiddenProperties = new Dictionary<string, PropertyDescriptor>();
                m_SortOrderAttributes = ReflectionHelper.GetAttributeFromType(ListItemType, typeof(SortOrder));
                // Interfaces are read before the item properties. This gives interface captions
                // and hidden flags, and widths added without override, so widths on the item
                // properties win later.
                foreach (Type t in ListItemType.GetInterfaces())
                {
                    foreach (PropertyDescriptor prop in TypeDescriptor.GetProperties(t))
                    {
                        DisplayNameAttribute displayNameAttribute = prop.Attributes[typeof(DisplayNameAttribute)] as DisplayNameAttribute;
                        if (displayNameAttribute != null && !HeaderText.ContainsKey(prop.Name)
                            && !String.Equals(displayNameAttribute.DisplayName, string.Empty))
                        {
                            HeaderText.Add(prop.Name, displayNameAttribute.DisplayName);
                        }

                        if (prop.IsBrowsable == false && hiddenProperties.ContainsKey(prop.Name) == false)
                        {
                            hiddenProperties.Add(prop.Name, prop);
                        }

                        TableCellDefaultWidthAttribute tableCellDefaultWidthAttribute = prop.Attributes[typeof(TableCellDefaultWidthAttribute)] as TableCellDefaultWidthAttribute;
                        if (tableCellDefaultWidthAttribute != null)
                        {
                            AddDefaultWidth(prop.Name, tableCellDefaultWidthAttribute.Width, false);
                        }
                    }
                }

                Type[] itemTypes = new Type[ReflectedObjects.Length];
                int index = 0;
                foreach (object o in ReflectedObjects)
                {
                    // Every edited object must be an IPropertyGridBaseList at this point; the cast
                    // throws otherwise.
                    itemTypes[index] = ((IPropertyGridBaseList)o).ListItemType;
                    index++;
                }
                foreach (PropertyDescriptor prop in ReflectionHelper.GetPropertiesFromTypes(itemTypes))
                {
                    bool hidden = false;
                    // A Browsable(false) attribute hides the property. Any other attribute hides
                    // it when an interface declares a non-browsable property of the same name. So
                    // a property carrying only Browsable(true), or no attributes at all, stays
                    // visible even if an interface hides that name.
                    foreach (Attribute attribute in prop.Attributes)
                    {
                        BrowsableAttribute browsableAttribute = attribute as BrowsableAttribute;
                        if (browsableAttribute != null)
                        {
                            if (browsableAttribute.Browsable == false)
                            {
                                hidden = true;
                            }
                        }
                        else
                        {
                            PropertyDescriptor hiddenPropertyWithSameName = null;
                            hiddenProperties.TryGetValue(prop.Name, out hiddenPropertyWithSameName);
                            if (hiddenPropertyWithSameName != null && hiddenPropertyWithSameName.IsBrowsable == false)
                            {
                                hidden = true;
                            }
                        }

                        TableCellDefaultWidthAttribute tableCellDefaultWidthAttribute = attribute as TableCellDefaultWidthAttribute;
                        if (tableCellDefaultWidthAttribute != null)
                        {
                            // Widths on the item properties replace any width gathered from the
                            // interfaces.
                            AddDefaultWidth(prop.Name, tableCellDefaultWidthAttribute.Width, true);
                        }
                    }
                    if (!hidden)
                    {
                        if (!VisibleProperties.ContainsKey(prop.Name))
                        {
                            VisibleProperties.Add(prop.Name, prop);
                        }
                    }
                }
                // A width attribute on the item type itself sets the default width of the row
                // description column.
                TableCellDefaultWidthAttribute att = Attribute.GetCustomAttribute(ListItemType,
                                                                                   typeof(TableCellDefaultWidthAttribute)) as TableCellDefaultWidthAttribute;
                if (att != null)
                {
                    this.m_RowDescriptionDefaultWidth = att.Width;
                }

                // Built from the first list's item type only, while VisibleProperties merges all
                // item types.
                ListMemberPropertyDescriptors = new PropertyDescriptorCollection(ReflectionHelper.GetPropertiesFromTypes(new Type[] { ListItemType }).ToArray());
                // The row count is the smallest list count. With counts 5, 3 and 4, three rows are
                // built, and the extra items of the longer lists are not shown.
                int rowCount = ((IPropertyGridBaseList)ReflectedObjects[0]).Count;
                for (int i = 0; i < ReflectedObjects.Length; i++)
                {
                    int compareCount = ((IPropertyGridBaseList)ReflectedObjects[i]).Count;
                    if(compareCount < rowCount)
                    {
                        rowCount = compareCount;
                    }
                }

                for (int i = 0; i < rowCount; i++)
                {
                    // items[j] is item i of list j. GetItem would give null past the end, but
                    // rowCount keeps i below every count.
                    object[] items = new object[ReflectedObjects.Length];
                    for (int j = 0; j < ReflectedObjects.Length; j++)
                    {
                        items[j] = GetItem(j, i);
                    }

                    // Parent and Index are set before row.Update, so the row can reach the table
                    // and its own position while it builds.
                    RowPropertyHolder row = new RowPropertyHolder(items, ListItemType, PropertyDescriptors, Core);
                    row.Parent = this;
                    row.Index = i;
                    row.Update();
                    Rows.Add(row);
                }
            }
        }

        /// <summary>
        /// Rebuilds the rows and raises ListChanged, except while this holder's own add or remove
        /// is running or while PropertyGridValueChangeLock is set. The sender and args received are
        /// not used.
        /// </summary>
        protected internal void OnListChanged(object sender, EventArgs e)
        {
            if (!this.IgnoreItemCountChangedEvent && !PropertyGridValueChangeLock)
            {
                this.Update();
                if (this.ListChanged != null)
                {
                    ListChanged(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// Returns -1 when no width was recorded for the name.
        /// </summary>
        internal int GetDefaultWidth(string propertyName)
        {
            int retVal = -1;
            if (TableCellDefaultWidth.ContainsKey(propertyName))
            {
                retVal = TableCellDefaultWidth[propertyName];
            }

            return retVal;
        }

        /// <summary>
        /// The index counts only the browsable properties of PropertyType. With browsable A, hidden
        /// B and browsable C, index 1 yields C's display name. An out-of-range index returns the
        /// empty string.
        /// </summary>
        internal string GetChildName(int index)
        {
            string name = string.Empty;
            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(this.PropertyType);
            int visiblePropertyIndex = 0;
            foreach (PropertyDescriptor property in properties)
            {
                if (property.IsBrowsable)
                {
                    if (visiblePropertyIndex == index)
                    {
                        name = property.DisplayName;
                    }
                    visiblePropertyIndex++;
                }
            }
            return name;
        }

        /// <summary>
        /// Computed once. It uses the first DisplayNameAttribute on PropertyValueType, and falls
        /// back to PropertyType.Name when there is none or its text is empty.
        /// </summary>
        internal string TableDisplayName
        {
            get
            {
                if (m_TableDisplayNameInit == false)
                {
                    string displayName = String.Empty;

                    foreach (Attribute att in TypeDescriptor.GetAttributes(PropertyValueType))
                    {
                        DisplayNameAttribute displayNameAttribute = att as DisplayNameAttribute;
                        if (displayNameAttribute != null)
                        {
                            displayName = displayNameAttribute.DisplayName;
                            break;
                        }
                    }
                    if (String.Equals(displayName, String.Empty))
                    {
                        displayName = PropertyType.Name;
                    }
                    m_TableDisplayNameInit = true;
                    m_TableDisplayNameString = displayName;
                }
                return m_TableDisplayNameString;
            }
        }

        internal List<RowPropertyHolder> Rows
        {
            get { return m_Rows; }
        }

        /// <summary>
        /// IPropertyGridList is tried before IProvideAdd. The suppress flag keeps each list's
        /// change event from rebuilding, and nothing here calls Update, so the rows stay as they
        /// were until Update runs.
        /// </summary>
        internal void AddListItem()
        {
            foreach (object o in ReflectedObjects)
            {
                IPropertyGridList list = o as IPropertyGridList;
                if (list != null)
                {
                    this.IgnoreItemCountChangedEvent = true;
                    list.Add();
                    this.IgnoreItemCountChangedEvent = false;
                }
                else
                {
                    IProvideAdd listWrapper = o as IProvideAdd;
                    if (listWrapper != null)
                    {
                        this.IgnoreItemCountChangedEvent = true;
                        listWrapper.Add();
                        this.IgnoreItemCountChangedEvent = false;
                    }
                }
            }
        }

        /// <summary>
        /// The same index is removed from every list, with rebuilds suppressed as in AddListItem.
        /// </summary>
        internal void RemoveListItem(int index)
        {
            foreach (object o in ReflectedObjects)
            {
                IPropertyGridList list = o as IPropertyGridList;
                if (list != null)
                {
                    this.IgnoreItemCountChangedEvent = true;
                    list.Remove(index);
                    this.IgnoreItemCountChangedEvent = false;
                }
                else
                {
                    IProvideRemove listWrapper = o as IProvideRemove;
                    if (listWrapper != null)
                    {
                        this.IgnoreItemCountChangedEvent = true;
                        listWrapper.Remove(index);
                        this.IgnoreItemCountChangedEvent = false;
                    }
                }
            }
        }

        internal bool IsAddPossible
        {
            get { return m_IsAddPossible; }
            set { m_IsAddPossible = value; }
        }

        /// <summary>
        /// Also false while read-only by dependencies. Reading that getter can push read-only state
        /// to the children as a side effect.
        /// </summary>
        internal bool IsRemovePossible
        {
            get { return m_IsRemovePossible && !this.IsReadOnlyByDependencies; }
            set { m_IsRemovePossible = value; }
        }

        /// <summary>
        /// Recomputed from scratch and stops at the first wrapper that refuses. With no Ex wrapper
        /// the result is false. With wrappers true and true, plus one list without the interface,
        /// it is true. The original sender is forwarded.
        /// </summary>
        internal void OnAddStateChanged(object sender, EventArgs e)
        {
            bool valid = false;
            foreach (object o in ReflectedObjects)
            {
                IProvideAddEx addableWrapper = o as IProvideAddEx;

                if (addableWrapper != null)
                {
                    valid = addableWrapper.IsAddPossible;
                    if (!valid)
                    {
                        break;
                    }
                }
            }

            this.IsAddPossible = valid;

            if (this.AddStateChanged != null)
            {
                this.AddStateChanged(sender, e);
            }
        }

        /// <summary>
        /// Same recomputation as OnAddStateChanged, for removal. The result replaces the value the
        /// constructor set.
        /// </summary>
        internal void OnRemoveStateChanged(object sender, EventArgs e)
        {
            bool valid = false;
            foreach (object o in ReflectedObjects)
            {
                IProvideRemoveEx removableWrapper = o as IProvideRemoveEx;

                if (removableWrapper != null)
                {
                    valid = removableWrapper.IsRemovePossible;
                    if (!valid)
                    {
                        break;
                    }
                }
            }

            this.IsRemovePossible = valid;

            if (this.RemoveStateChanged != null)
            {
                this.RemoveStateChanged(sender, e);
            }
        }

        /// <summary>
        /// An existing entry is replaced only when overrideInfo is true. For example, an interface
        /// width of 80 followed by an item-property width of 120 gives 120; in the reverse order,
        /// the 80 is ignored.
        /// </summary>
        private void AddDefaultWidth(string propertyName, int width, bool overrideInfo)
        {
            if (TableCellDefaultWidth.ContainsKey(propertyName))
            {
                if (overrideInfo)
                {
                    TableCellDefaultWidth[propertyName] = width;
                }
            }
            else
            {
                TableCellDefaultWidth.Add(propertyName, width);
            }
        }

        private Dictionary<string, int> TableCellDefaultWidth
        {
            get { return m_TableCellDefaultWidth; }
            set { m_TableCellDefaultWidth = value; }
        }

        /// <summary>
        /// Returns null when the object is not a grid list or itemIndex is not below its Count.
        /// </summary>
        private object GetItem(int reflectObjectIndex, int itemIndex)
        {
            object retVal = null;
            IPropertyGridBaseList propertyGridList = this.ReflectedObjects[reflectObjectIndex] as IPropertyGridBaseList;
            if (propertyGridList != null)
            {
                if (propertyGridList.Count > itemIndex)
                {
                    retVal = propertyGridList.Item(itemIndex);
                }
            }

            return retVal;
        }

        /// <summary>
        /// All abilities come from the first list only. If that object is not a grid list, the
        /// previous values are kept.
        /// </summary>
        private void UpdateTableProperties()
        {
            IPropertyGridBaseList list = ReflectedObjects[0] as IPropertyGridBaseList;
            if (list != null)
            {
                this.ListItemType = list.ListItemType;

                object o = ReflectedObjects[0];
                this.IsSortable = o is IPropertyGridSortableList;
                this.IsMovingConfigurable = (o is IConfigurableSortableList);

                this.SupportsAdd = (o is IPropertyGridList) || (o is IProvideAdd);
                this.SupportsRemove = (o is IPropertyGridList) || (o is IProvideRemove);
                this.SupportsSelectionCallBack = (o is ISelectionChangedCallback);
            }
        }

        /// <summary>
        /// Each handler is removed with a new delegate that equals the one added, having the same
        /// target and method. The base then disposes the children.
        /// </summary>
        public override void Dispose()
        {
            foreach (object o in ReflectedObjects)
            {
                INotifyListChanged notifyingList = o as INotifyListChanged;
                if (notifyingList != null)
                {
                    notifyingList.ListChanged -= new EventHandler(notifyListChanged_ListChanged);
                }

                IProvideAddEx addableWrapper = o as IProvideAddEx;
                if (addableWrapper != null)
                {
                    addableWrapper.AddStateChanged -= new EventHandler(this.OnAddStateChanged);
                }

                IProvideRemoveEx removableWrapper = o as IProvideRemoveEx;
                if (removableWrapper != null)
                {
                    removableWrapper.RemoveStateChanged -= new EventHandler(this.OnRemoveStateChanged);
                }
            }

            base.Dispose();
        }
    }
}
