/*
 * Holds the property state for one row of a table, built from the row's reflected objects. Update
 * creates one child holder per member descriptor of the parent TablePropertyHolder. Each child is
 * mapped to a same-named interface descriptor, and the children are then sorted by SortOrderID and
 * display name. Reflected objects that implement INotifyListItemChanged are subscribed in the
 * constructor and unsubscribed in Dispose, and their changes are raised again from this holder
 * through ListItemChanged. DisplayName reduces several objects to a single string, or to a
 * placeholder when they differ.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using torneTec.Visualization.PropertyGrid;

namespace torneTec.Visualization.PropertyGrid
{
    internal class RowPropertyHolder : ExpandablePropertyHolder
    {
        private int m_Index;
        /// <summary>
        /// Backing delegate for ListItemChanged; the custom add and remove accessors combine
        /// handlers into it so the relay can raise it with this holder as sender.
        /// </summary>
        private EventHandler ListItemChangedEventdHandler;
        List<BasePropertyHolder> m_ChildPropertyHolder = new List<BasePropertyHolder>();
        
       
        public RowPropertyHolder(object[] objects, Type type, PropertyDescriptor[] propertyDescriptors, ICore core) : base(objects, type, propertyDescriptors, core)
        {
            foreach (object obj in objects)
            {
                INotifyListItemChanged notifyingItem = obj as INotifyListItemChanged;
                if (notifyingItem != null)
                {
                    notifyingItem.ListItemChanged += new EventHandler(ReflectedObject_ListItemChanged);
                }
            }
        }

        // This method is necessary to "repaint" the new selection.
        private void ReflectedObject_ListItemChanged(object sender, EventArgs e)
        {
            // The sender is replaced by this holder, so listeners see the row rather than the
            // changed item.
            if (ListItemChangedEventdHandler != null)
            {
                ListItemChangedEventdHandler(this, new EventArgs());
            }
        }

        internal event EventHandler ListItemChanged
        {
            add { ListItemChangedEventdHandler = (EventHandler)System.Delegate.Combine(ListItemChangedEventdHandler, value); }
            remove { ListItemChangedEventdHandler = (EventHandler)System.Delegate.Remove(ListItemChangedEventdHandler, value); }
        }

        public override int CompareTo(object obj)
        {
            return base.CompareTo(obj);
        }

        protected internal int Index
        {
            get
            {
                return m_Index;
            }
            set
            {
                m_Index = value;
            }
        }

        /// <summary>
        /// Null when the parent is not a TablePropertyHolder; Update needs it to be one.
        /// </summary>
        private TablePropertyHolder ParentTableHolder
        {
            get
            {
                return Parent as TablePropertyHolder;
            }
        }

        /// <summary>
        /// Needs at least one reflected object, because the first object's runtime type supplies
        /// the interface descriptors and the converter lookup. Children are appended to the
        /// existing list on each call, not replaced.
        /// </summary>
        internal override void Update()
        {
            Dictionary<string, PropertyDescriptor> interfaceDescriptors = new Dictionary<string, PropertyDescriptor>();
            ReflectionHelper.GetPropertiesDeclaredInInterfaces(PropertyDescriptor, ReflectedObjects[0].GetType(), ref interfaceDescriptors);


            foreach (PropertyDescriptor listMemberProperty in ParentTableHolder.ListMemberPropertyDescriptors)
            {
                PropertyDescriptorCollection properties = listMemberProperty.Converter.GetProperties(ReflectedObjects[0]);
                // The same member descriptor is repeated once per reflected object, so one child
                // cell covers that member across every selected row.
                PropertyDescriptor[] propertyDescriptors = new PropertyDescriptor[ReflectedObjects.Length];
                for (int i = 0; i < ReflectedObjects.Length; i++)
                {
                    propertyDescriptors[i] = listMemberProperty;
                }

                if (properties == null)
                {
                    BasePropertyHolder cell = new BasePropertyHolder(ReflectedObjects, ReflectedObjectType, propertyDescriptors, Core);
                    cell.Parent = this;
                    PropertyDescriptor baseDescr = null;
                    // When no interface declares a property of that name,
                    // PropertyDescriptorBaseClass stays null.
                    interfaceDescriptors.TryGetValue(cell.Name, out baseDescr);
                    cell.PropertyDescriptorBaseClass = baseDescr;
                    m_ChildPropertyHolder.Add(cell);
                }
                else
                {
                    BasePropertyHolder cell = new BasePropertyHolder(ReflectedObjects, ReflectedObjectType, propertyDescriptors, Core);
                    cell.Parent = this;
                    PropertyDescriptor baseDescr = null;
                    interfaceDescriptors.TryGetValue(cell.Name, out baseDescr);
                    cell.PropertyDescriptorBaseClass = baseDescr;
                    m_ChildPropertyHolder.Add(cell);
                }
            }
            m_ChildPropertyHolder.Sort(CellSort);
        }

        /// <summary>
        /// Larger SortOrderID comes first, and a null id sorts after positive ids but ahead of zero
        /// or negative ones. Display names decide only when both ids are null. Equal non-null ids
        /// return 0, so List.Sort, which is unstable, leaves their order unspecified.
        /// </summary>
        private int CellSort(BasePropertyHolder h1, BasePropertyHolder h2)
        {
            if (h2.SortOrderID.HasValue)
            {
                if (h1.SortOrderID.HasValue)
                {
                    if (h2.SortOrderID > h1.SortOrderID && h2.SortOrderID.HasValue && h1.SortOrderID.HasValue)
                    {
                        return 1;
                    }
                    else if (h2.SortOrderID == h1.SortOrderID && h2.SortOrderID.HasValue && h1.SortOrderID.HasValue)
                    {
                        return 0;
                    }
                    else
                    {
                        return -1;
                    }
                }
                else
                {
                    if (h2.SortOrderID > 0 && h2.SortOrderID.HasValue)
                    {
                        return 1;
                    }
                    else
                    {
                        return -1;
                    }
                }
            }
            else
            {
                if (h1.SortOrderID.HasValue)
                {
                    if (h1.SortOrderID > 0 && h1.SortOrderID.HasValue)
                    {
                        return -1;
                    }
                    else
                    {
                        return 1;
                    }
                }
            }

            return h1.DisplayName.CompareTo(h2.DisplayName);
        }

        public override List<BasePropertyHolder> Childs
        {
            get
            {
                return m_ChildPropertyHolder;
            }
        }

        internal override bool IsValueDirty 
        {
            set
            {
                base.IsValueDirty = value;
                foreach (BasePropertyHolder child in Childs)
                {
                    child.IsValueDirty = true;
                }
            }
        }

        /// <summary>
        /// Each object's ToString is compared. Example: "A" and "A" gives "A", "A" and "B" gives
        /// "---" at the first mismatch, and no reflected objects gives null.
        /// </summary>
        internal override string DisplayName
        {
            get
            {
                string current = null;
                foreach(object item in ReflectedObjects)
                {
                    string currentItem = item.ToString();
                    if (current == null)
                    {
                        current = currentItem;
                    }
                    else if (currentItem != current)
                    {
                        current = "---";
                        break;
                    }
                }
                return current;
            }
        }

        /// <summary>
        /// Each notifying object is unsubscribed with a fresh delegate, which matches the one added
        /// in the constructor because delegate equality compares target and method.
        /// </summary>
        public override void Dispose()
        {
            
            foreach (object obj in ReflectedObjects)
            {
                INotifyListItemChanged notifyingItem = obj as INotifyListItemChanged;
                if (notifyingItem != null)
                {
                    notifyingItem.ListItemChanged -= new EventHandler(ReflectedObject_ListItemChanged);
                }
            }
            base.Dispose();
        }
    }
}
