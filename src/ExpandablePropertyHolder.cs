/*
 * Builds and maintains the child holders of a property whose value has its own sub-properties, so
 * the grid can show it as an expandable tree. Update reads the property's value from each edited
 * object, asks ReflectionHelper for the converter's child properties, and creates one nested
 * expandable, value-type or plain holder per child, each linked back through Parent. When every
 * edited object's value is an IPropertyGridBaseList with the same item type, a TablePropertyHolder
 * is added as one more child. Read-only state flows down to the children through the
 * IsReadOnlyByParent setter and through the IsReadOnlyByDependencies getter. Old children are
 * disposed on each Update and on Dispose.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace torneTec.Visualization.PropertyGrid
{
    internal class ExpandablePropertyHolder : BasePropertyHolder
    {
        public ExpandablePropertyHolder(object[] reflectedObject,
                                        Type reflectedObjectType,
                                        PropertyDescriptor[] propertyDescriptors,
                                        ICore core)
            : base(reflectedObject, reflectedObjectType, propertyDescriptors, core)
        {

        }

        /// <summary>
        /// Last result returned by IsReadOnlyByDependencies. It starts false, so a first read that
        /// yields true pushes read-only to the children, while a first read that yields false
        /// pushes nothing.
        /// </summary>
        private bool m_LastReadOnlyDependencyState;

        private List<BasePropertyHolder> m_Childs = new List<BasePropertyHolder>();
        /// <summary>
        /// Filled on the first read of BrowsableChildProperties and returned unchanged on every
        /// later read.
        /// </summary>
        private List<BasePropertyHolder> m_VisibleChilds;

        private bool m_IsInitialized = false;
        /// <summary>
        /// Set from an ExpandedAttribute in InitializeAttribute; stays false when no such attribute
        /// is seen.
        /// </summary>
        private bool m_IsInitialExanded = false;

        /// <summary>
        /// The base handles every attribute first; only an ExpandedAttribute adds anything here.
        /// </summary>
        protected internal override void InitializeAttribute(Attribute attribute, bool overrideExist)
        {
            base.InitializeAttribute(attribute, overrideExist);
            ExpandedAttribute expandedAttribute = attribute as ExpandedAttribute;

            if (expandedAttribute != null)
            {
                IsInitialExanded = expandedAttribute.IsExpanded;
            }
        }

        /// <summary>
        /// Set to true at the end of Update, after the children and any table holder exist.
        /// </summary>
        public bool IsInitialized
        {
            get { return m_IsInitialized; }
            set { m_IsInitialized = value; }
        }

        public bool IsInitialExanded
        {
            get { return m_IsInitialExanded; }
            set { m_IsInitialExanded = value; }
        }

        /// <summary>
        /// List.Sort without a comparer uses BasePropertyHolder's default comparison, so the order
        /// is whatever that comparison defines.
        /// </summary>
        public void Sort()
        {
            Childs.Sort();
        }

        public virtual List<BasePropertyHolder> Childs
        {
            get { return m_Childs; }
        }

        /// <summary>
        /// Builds the child holders from the converter's property list. If the value is a grid list
        /// of the same item type on every edited object, a table holder is added as well. Children
        /// of an earlier call are disposed first.
        /// </summary>
        internal override void Update()
        {
            // Old children are disposed before the list is cleared, so a previous
            // TablePropertyHolder removes the list event handlers it added in its constructor.
            foreach (BasePropertyHolder holder in Childs)
            {
                holder.Dispose();
            }
            Childs.Clear();
            // Both arrays are indexed like ReflectedObjects: entry i holds the value and context
            // of edited object i.
            object[] propertyValues = new object[ReflectedObjects.Length];
            TypeDescriptorContext[] descriptorContexts = new TypeDescriptorContext[ReflectedObjects.Length];
            for (int i = 0; i < ReflectedObjects.Length; i++)
            {
                // The descriptor is looked up again by name on each object's own properties, so
                // every object is read through the descriptor its own instance reports.
                PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(ReflectedObjects[i]);
                PropertyDescriptor property = properties[PropertyDescriptor.Name];

                propertyValues[i] = property.GetValue(ReflectedObjects[i]);
                descriptorContexts[i] = new TypeDescriptorContext(null, PropertyDescriptor, ReflectedObjects[i]);
            }
            Dictionary<string, PropertyDescriptor> hiddenChildDescriptors = new Dictionary<string, PropertyDescriptor>();
            // Interface-declared descriptors are collected from the first object's value type
            // only; if that value is null, none are collected and no child gets a base-class
            // descriptor.
            if (propertyValues != null && propertyValues[0] != null)
            {
                ReflectionHelper.GetPropertiesDeclaredInInterfaces(PropertyDescriptor, propertyValues[0].GetType(), ref hiddenChildDescriptors);
            }
            // Each PropertyDescriptorInfo gives one representative descriptor, used to choose the
            // holder kind, and the descriptor array handed to the child. Every child receives the
            // whole propertyValues array as its edited objects.
            foreach (PropertyDescriptorInfo descriptor in ReflectionHelper.GetPropertiesFromConverter(descriptorContexts, propertyValues))
            {
                BasePropertyHolder childProperty = null;

                // A child whose converter reports sub-properties becomes a nested expandable
                // holder. Font is excluded even though its converter supports properties, so it
                // falls to the non-expandable branch and, being a class, becomes a
                // BasePropertyHolder.
                if (descriptor.PropertyDescriptor.Converter.GetPropertiesSupported()
                    && descriptor.PropertyDescriptor.PropertyType != typeof(Font))
                {
                    childProperty = new ExpandablePropertyHolder(propertyValues, 
                                                                 descriptor.PropertyDescriptor.PropertyType, 
                                                                 descriptor.PropertyDescriptors, 
                                                                 Core);
                }
                else
                {
                    if (descriptor.PropertyDescriptor.PropertyType.IsValueType)
                    {
                        childProperty = new ValueTypePropertyHolder(propertyValues, 
                                                                    descriptor.PropertyDescriptor.PropertyType, 
                                                                    descriptor.PropertyDescriptors, 
                                                                    Core);
                    }
                    else
                    {
                        childProperty = new BasePropertyHolder(propertyValues, 
                                                               descriptor.PropertyDescriptor.PropertyType, 
                                                               descriptor.PropertyDescriptors, 
                                                               Core);
                    }

                    // Only non-expandable children are marked here, and only when this holder's
                    // type is a value type and this holder is read-only. Expandable children of
                    // such a holder are not marked by this step.
                    if (PropertyType.IsValueType && this.IsReadOnly)
                    {
                        childProperty.IsReadOnlyByParent = true;
                    }
                }

                if (childProperty != null)
                {
                    childProperty.Parent = this;

                    // TryGetValue leaves the descriptor null on a miss, so only a child whose name
                    // matches an interface-declared property gets PropertyDescriptorBaseClass set.
                    PropertyDescriptor hiddenChildDescriptor = null;
                    hiddenChildDescriptors.TryGetValue(childProperty.Name, out hiddenChildDescriptor);
                    if (hiddenChildDescriptor != null)
                    {
                        childProperty.PropertyDescriptorBaseClass = hiddenChildDescriptor;
                    }

                    Childs.Add(childProperty);
                }
            }

            object singleValue = this.GetSingleValue(0);
            Type propertyValueType = null;

            bool allListsEqual = false;

            if (singleValue != null)
            {
                propertyValueType = singleValue.GetType();

                IPropertyGridBaseList propertyGridList = singleValue as IPropertyGridBaseList;
                if (propertyGridList != null)
                {
                    Type listItemType = propertyGridList.ListItemType;
                    // Assumed true, then cleared at the first object whose value is not a grid
                    // list or has another item type. With item types A, A, B it turns false at i =
                    // 2. With one edited object the loop does not run, so a single grid list is
                    // enough.
                    allListsEqual = true;
                    
                    for (int i = 1; i < ReflectedObjects.Length; i++)
                    {
                        IPropertyGridBaseList currentPropertyGridList = this.GetSingleValue(i) as IPropertyGridBaseList;
                        if(currentPropertyGridList == null)
                        {
                            allListsEqual = false;
                            break;
                        }

                        if(currentPropertyGridList.ListItemType != listItemType)
                        {
                            allListsEqual = false;
                            break;
                        }
                    }
                }
            }

            if (allListsEqual)
            {
                object[] reflectedObjects = new object[ReflectedObjects.Length];
                // Set when any one value is null, so a single null list on any edited object means
                // no table holder is added.
                bool allItemsNull = false;

                for (int i = 0; i < ReflectedObjects.Length; i++)
                {
                    object referencedObject = null;
                    // Per-object descriptors are used when present; otherwise the shared
                    // descriptor reads every object.
                    if (PropertyDescriptors != null)
                    {
                        referencedObject = PropertyDescriptors[i].GetValue(ReflectedObjects[i]);
                    }
                    else
                    {
                        referencedObject = PropertyDescriptor.GetValue(ReflectedObjects[i]);
                    }
                    if (referencedObject == null)
                    {
                        allItemsNull = true;
                    }
                    reflectedObjects[i] = referencedObject;
                }
                if (allItemsNull == false)
                {
                    // Each virtual descriptor pairs this holder's PropertyType with the descriptor
                    // of the matching edited object, index for index with reflectedObjects.
                    VirtualPropertyDescriptor[] virtualPropertyDescriptors = new VirtualPropertyDescriptor[ReflectedObjects.Length];
                    for (int i = 0; i < ReflectedObjects.Length; i++)
                    {
                        virtualPropertyDescriptors[i] = new VirtualPropertyDescriptor(PropertyType, PropertyDescriptors[i]);
                    }

                    // The table holder's edited objects are the list values themselves, so its
                    // constructor subscribes to events on those lists. Disposing the children at
                    // the start of the next Update removes those handlers.
                    TablePropertyHolder tableHolder = new TablePropertyHolder(reflectedObjects, 
                                                                              PropertyDescriptor.PropertyType, 
                                                                              virtualPropertyDescriptors, 
                                                                              Core);
                    // Must be set before Update and before TableDisplayName is first read, because
                    // that name is taken from this type's attributes.
                    tableHolder.PropertyValueType = propertyValueType;
                    tableHolder.Update();
                    Childs.Add(tableHolder);
                }
            }
            // Sorting after the table holder is added puts it in the same order as the other
            // children.
            Childs.Sort();
            IsInitialized = true;
        }
        public bool LastReadOnlyDependencyState
        {
            get { return m_LastReadOnlyDependencyState; }
            set { m_LastReadOnlyDependencyState = value; }
        }
        /// <summary>
        /// Pushes the read-only state down to the children only when it differs from the last value
        /// read. The push happens as a side effect of reading this property. Children of a holder
        /// read-only by its parent stay read-only.
        /// </summary>
        public override bool IsReadOnlyByDependencies
        {
            get
            {
                bool readonlyByDependencies = base.IsReadOnlyByDependencies; 

                if (this.LastReadOnlyDependencyState != readonlyByDependencies)
                {
                    foreach (BasePropertyHolder holder in Childs)
                    {
                        // Children combine the new dependency state with this holder's own parent
                        // state. For example, with dependencies true and parent false the children
                        // become read-only; when dependencies later turn false, the children turn
                        // writable again.
                        holder.IsReadOnlyByParent = readonlyByDependencies || IsReadOnlyByParent;
                    }
                }
                LastReadOnlyDependencyState = readonlyByDependencies;

                return readonlyByDependencies;
            }
        }
        public override bool IsReadOnlyByParent
        {
            get { return base.IsReadOnlyByParent; }
            // Children get exactly this value, overwriting whatever IsReadOnlyByDependencies last
            // pushed. That getter pushes again only when its own result changes.
            set
            {
                foreach(BasePropertyHolder holder in Childs)
                {
                    holder.IsReadOnlyByParent = value;
                }
                base.IsReadOnlyByParent = value;
            }
        }

        /// <summary>
        /// Counted afresh on every read, unlike BrowsableChildProperties, which keeps the list from
        /// its first read.
        /// </summary>
        public int VisibleChildCount
        {
            get
            {
                int result = 0;
                foreach (BasePropertyHolder holder in Childs)
                {
                    if (holder.IsBrowsable)
                    {
                        result++;
                    }
                }
                return result;
            }
        }

        public List<BasePropertyHolder> BrowsableChildProperties
        {
            get
            {
                if (m_VisibleChilds == null)
                {
                    m_VisibleChilds = new List<BasePropertyHolder>();
                    foreach (BasePropertyHolder holder in Childs)
                    {
                        if (holder.IsBrowsable)
                        {
                            m_VisibleChilds.Add(holder);
                        }
                    }
                }

                return m_VisibleChilds;
            }
        }

        /// <summary>
        /// Children are disposed before the base, so nested table holders remove their list event
        /// handlers first.
        /// </summary>
        public override void Dispose()
        {
            foreach (BasePropertyHolder holder in Childs)
            {
                holder.Dispose();
            }
            
            base.Dispose();
        }
    }
}
