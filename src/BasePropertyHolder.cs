/*
 * Wraps one property of one or more reflected objects for a property grid. The constructor reads
 * the property type and name from the first descriptor, scans the descriptor's attributes into
 * fields (editor, category, display name, dependency bindings, spin increments, validators, range
 * check, synchronization keys), and subscribes to the objects' change notifications. Reading Value
 * walks every object, caches a shared value in LastValue, and returns null with IsDirty set when
 * the objects disagree. Writing Value runs the set validators, then writes each object inside an
 * undo recording and a change lock, and raises notifications that reach synchronized holders and
 * the dependency collector. IsValueDirty and Initialized decide whether the cached value is reused
 * or read again, and Dispose undoes the subscriptions and registrations made during construction
 * and attribute scanning.
 */
using torneTec.Visualization.PropertyGrid.ContextMenu;
using torneTec.Visualization.PropertyGrid.Properties;
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;
using System.Reflection;
using System.Windows.Forms;
using System.Diagnostics;
using System.Drawing;

namespace torneTec.Visualization.PropertyGrid
{
    /// <summary>
    /// Base property holder
    /// </summary>
    /// <remarks>Should not be used directly in user code</remarks>
    internal class BasePropertyHolder : IPropertyHolder, IComparable, IDisposable
    {
        /// <summary>
        /// Objects whose property this holder shows. In the setters, and in the getter when
        /// descriptors are present, object i is paired with m_PropertyDescriptors[i].
        /// </summary>
        private Object[] m_ReflectedObjects;
        /// <summary>
        /// Shared value from the last full read. Value returns it while the value is not dirty and
        /// the holder is initialized, and it is reset to null when a read finds the objects holding
        /// different values.
        /// </summary>
        private object m_LastValue;
        private Type m_PropertyObjectType;
        private ICore m_Core;
        /// <summary>
        /// One descriptor per reflected object. The first one supplies the property type, the name,
        /// the attributes and the change-event subscription for every object.
        /// </summary>
        private PropertyDescriptor[] m_PropertyDescriptors;
        /// <summary>
        /// Extra descriptor whose attributes are scanned without overwriting. Its only effect is to
        /// fill fields that the constructor's scan left at their defaults.
        /// </summary>
        private PropertyDescriptor m_PropertyDescriptorBaseClass;
        private BasePropertyHolder m_Parent;
        /// <summary>
        /// Mixed-state flag. It is true when the last full read found objects holding different
        /// values. It does not mean a write is pending; that is m_IsValueDirty.
        /// </summary>
        private bool m_IsDirty;
        private bool m_UITypeEditorPaintSupported;
        /// <summary>
        /// Set only by a full read that finds one shared value. Until then, the Value and IsDirty
        /// getters keep reading the objects.
        /// </summary>
        private bool m_Initialized;
        private bool m_ReadOnlyByParent;
        private bool m_HasDependencyBindings;
        /// <summary>
        /// Guid.Empty means this holder is no dependency master. Dispose and OnPropertyValueChanged
        /// test against it before using the collectors.
        /// </summary>
        private Guid m_DependencyMaster;
        /// <summary>
        /// A local master only governs holders whose first reflected object is the same object as
        /// its own; see IsReadOnlyByDependencies.
        /// </summary>
        private bool m_IsLocalDependencyMaster;
        private List<DependencyBindingElement> m_DependencyBindings;
        private Type m_PropertyType;
        private Type m_UITypeEditorType;
        private int m_HelpID;
        private string m_DisplayName;
        private string m_Name;
        private string m_Category;
        private string m_Description;
        private Type m_OwnerDrawCellType;
        private Type m_CustomControlType;
        /// <summary>
        /// Null means no SortOrder attribute was read. CompareTo treats null differently from zero
        /// or negative values.
        /// </summary>
        private int? m_SortOrderID;
        private bool m_UseExtendedPropertyGrid;
        private ExtendedPropertyGridAttribute m_ExtendedPropertyGridAttribute;
        /// <summary>
        /// Held while this holder writes the objects. NotifyPropertyValueChanged ignores callbacks
        /// during that time unless IncrementSpecificChange is set.
        /// </summary>
        private bool m_PropertyGridValueChangeLock;
        /// <summary>
        /// When true, the next Value get reads the objects instead of returning LastValue.
        /// </summary>
        private bool m_IsValueDirty;
        private bool m_IsEnum;
        private IncrementInfo m_IncrementInfo;
        private Guid m_PropertyIdentifier;
        private IComparer m_CustomComparer;
        private bool m_IncrementSpecificChange;
        private string m_UnitString;
        /// <summary>
        /// Set only while the message box for a rejected value is open. PreventSetValue then blocks
        /// nested writes.
        /// </summary>
        private bool m_PreventSetValue;
        private RangeCheckAttribute m_RangeCheckAttribute;
        /// <summary>
        /// Rejected value kept only while the validator's message box is shown. The getter returns
        /// it, so the grid keeps displaying what the user typed.
        /// </summary>
        private object m_InvalideValue;
        /// <summary>
        /// Stays None unless an EditorAttribute yields an editor instance or an
        /// ExtendedPropertyGridAttribute forces DropDown.
        /// </summary>
        private UITypeEditorEditStyle m_UITypeEditorEditStyle = UITypeEditorEditStyle.None;
        /// <summary>
        /// Null means no BrowsableAttribute was seen. IsBrowsable then reports true, and the scan
        /// with overrideExist false may still fill it.
        /// </summary>
        private bool? m_IsBrowsable = null;
        private bool m_IsValid = true;
        private bool m_IsValidByValidator = true;
        /// <summary>
        /// Keys this holder registered with the synchronization manager, kept without duplicates.
        /// OnPropertyValueChanged synchronizes once per key, and Dispose removes each key.
        /// </summary>
        private List<string> m_PropertySynchronizationKeys = new List<string>();
        /// <summary>
        /// Validator methods found on the reflected objects' runtime types. IsGetValid and
        /// IsSetValid only run each method on objects of exactly that type.
        /// </summary>
        private List<MethodInfo> m_ValidatorGetMethods = new List<MethodInfo>();
        private List<MethodInfo> m_ValidatorSetMethods = new List<MethodInfo>();

        /// <summary>
        /// Initializes a new instance of the <see cref="BasePropertyHolder"/> class.
        /// </summary>
        /// <param name="reflectedObject">The reflected object collection.</param>
        /// <param name="reflectedObjectType">The object type of <paramref name="reflectedObject"/>.</param>
        /// <param name="propertyDescriptions">The property descriptions of <paramref name="reflectedObject"/>.</param>
        /// <param name="core">The core.</param>
        public BasePropertyHolder(Object[] reflectedObject, Type reflectedObjectType, PropertyDescriptor[] propertyDescriptions, ICore core)
        {
            m_ReflectedObjects = reflectedObject;
            m_PropertyObjectType = reflectedObjectType;
            m_PropertyDescriptors = propertyDescriptions;
            // Only the first descriptor decides the property type. An empty descriptor array
            // throws IndexOutOfRangeException here.
            m_PropertyType = propertyDescriptions[0].PropertyType;
            m_IsEnum = m_PropertyType.IsEnum;
            // PropertyDescriptor returns PropertyDescriptors[0], so it works here only because
            // m_PropertyDescriptors was assigned two lines earlier.
            m_Name = PropertyDescriptor.Name;
            m_Core = core;

            // Initialize dependency bindings
            m_DependencyBindings = new List<DependencyBindingElement>();
            // The list must exist before the scan, because binding attributes append to it.
            // Passing true lets every attribute overwrite its field; a later
            // PropertyDescriptorBaseClass assignment only fills the gaps.
            InitializeAttributesInternal(PropertyDescriptor, true);

            // Bind notify event
            BindNotifyPropertyChangedEvent();
            // Uses the descriptor's per-object change callbacks. These are separate from the
            // ObjectChanged subscription made just above.
            BindPropertyValueChangeEvent();

			// Runs after the attribute scan, so it overrides any BrowsableAttribute on a Count
			// property. The Count of an IPropertyGridBaseList is therefore never listed. Only the
			// first object is checked for the list type.
			if (Name.Equals("Count") && reflectedObject.Length > 0 && reflectedObject[0] is IPropertyGridBaseList)
				m_IsBrowsable = false;
        }

        /// <summary>
        /// Subscribes NotifyPropertyValueChanged through the first descriptor, for each object that
        /// implements INotifyPropertyChanged. This happens only when that descriptor reports
        /// SupportsChangeEvents. Dispose removes the same subscriptions under the same conditions.
        /// </summary>
        internal virtual void BindPropertyValueChangeEvent()
        {
            if (PropertyDescriptor.SupportsChangeEvents)
            {
                foreach (Object item in this.ReflectedObjects)
                {
                    if (item is INotifyPropertyChanged)
                        PropertyDescriptor.AddValueChanged(item, NotifyPropertyValueChanged);
                }
            }
        }
        #region Event binding/unbinding

        /// <summary>
        /// Objects implementing INotifyObjectChanged get NotifyReflectedObjectChanged attached.
        /// Their ObjectChanged event then triggers a refresh of the whole core, not an update of
        /// this single value.
        /// </summary>
        internal void BindNotifyPropertyChangedEvent()
        {
            if (this.ReflectedObjects != null)
            {
                foreach (Object item in this.ReflectedObjects)
                {
                    INotifyObjectChanged notifyableObj = item as INotifyObjectChanged;
                    if (notifyableObj != null)
                        notifyableObj.ObjectChanged += NotifyReflectedObjectChanged;
                }
            }
        }

        /// <summary>
        /// Mirror of BindNotifyPropertyChangedEvent. Dispose calls it so the objects stop holding
        /// this holder through their event.
        /// </summary>
        internal void UnbindNotifyPropertyChangedEvent()
        {
            if (this.ReflectedObjects != null)
            {
                foreach (Object item in this.ReflectedObjects)
                {
                    INotifyObjectChanged notifyableObj = item as INotifyObjectChanged;
                    if (notifyableObj != null)
                        notifyableObj.ObjectChanged -= NotifyReflectedObjectChanged;
                }
            }
        }

        /// <summary>
        /// Ignores the event when no core is attached.
        /// </summary>
        private void NotifyReflectedObjectChanged(object sender, EventArgs e)
        {
            if (this.Core != null)
                this.Core.Refresh();
        }
        #endregion
        /// <summary>
        /// Raised when the property value has changed
        /// </summary>
        public event EventHandler PropertyValueChanged;

        /// <summary>
        /// Raised when an editor is requested
        /// </summary>
        public event EventHandler EditorRequested;

        /// <summary>
        /// Raised when a failed <see cref="ISetValueValidator"/> occours.
        /// </summary>
        public event EventHandler SetValueFailedByValidator;

        /// <summary>
        /// Raised by NotifyPropertyValueChanged only while Core.PropertyChangeCounter is zero.
        /// OnPropertySynchronized raises it without that check.
        /// </summary>
        internal event ValueChangeEventHandler InternalValueChanged;

        /// <summary>
        /// Hook for derived holders. It receives each attribute the chain in
        /// InitializeAttributesInternal does not claim, plus StringFormat and TypeConverter
        /// attributes, with the same overrideExist flag.
        /// </summary>
        protected internal virtual void InitializeAttribute(Attribute attribute ,bool overrideExist)
        {
        }

        /// <summary>
        /// Walks the descriptor's attributes once through an if/else chain in which each attribute
        /// type fills its own field. With overrideExist true (the constructor) every attribute
        /// overwrites; with false (the base class descriptor) a field is only filled while it is
        /// still null, Guid.Empty, zero, false or without a value. Some branches ignore the flag:
        /// dependency bindings and synchronization keys are appended, validator methods are added,
        /// RangeCheck is replaced, and PropertyIdentifier is only taken when overriding. Several
        /// branches register this holder with collectors on Core, so Core must be set for those
        /// attributes.
        /// </summary>
        private void InitializeAttributesInternal(PropertyDescriptor descriptor, bool overrideExist )
        {
            foreach (Attribute attribute in descriptor.Attributes)
            {
                if (attribute is EditorAttribute)
                {
                    if (overrideExist || (!overrideExist && m_UITypeEditorType == null))
                    {
                        // The editor is resolved by type name. An unresolvable name gives null, so
                        // UITypeEditor returns no editor and the style and paint flags keep their
                        // values, unless the extended grid is used.
                        m_UITypeEditorType = Type.GetType(((EditorAttribute)attribute).EditorTypeName);
                        // UITypeEditor creates a new instance on each read. This instance is only
                        // used to query its edit style and paint support.
                        UITypeEditor editor = UITypeEditor;
                        if (editor != null)
                        {
							m_UITypeEditorEditStyle = editor.GetEditStyle();
                            m_UITypeEditorPaintSupported = editor.GetPaintValueSupported();
                        }
                    }
                } else
                    if (attribute is CategoryAttribute)
                    {
                        if (overrideExist || (!overrideExist && m_Category == null))
                        {
                            m_Category = ((CategoryAttribute)attribute).Category;
                        }
                    } else
                            if (attribute is DisplayNameAttribute)
                            {
                                if (overrideExist || (!overrideExist && m_DisplayName == null))
                                {
                                    // The display name is skipped when the property's type itself
                                    // carries an equal DisplayNameAttribute. m_DisplayName then
                                    // keeps its value, and DisplayName falls back to the property
                                    // name.
                                    bool alreadyExist = false;
                                    object[] attributes = PropertyType.GetCustomAttributes(typeof(DisplayNameAttribute), true);
                                    foreach (object innerAttribute in attributes)
                                    {
                                        DisplayNameAttribute typeAttribute = innerAttribute as DisplayNameAttribute;
                                        if (typeAttribute.Equals(attribute))
                                        {
                                            alreadyExist = true;
                                        }
                                    }
                                    if (!alreadyExist)
                                        m_DisplayName = ((DisplayNameAttribute)attribute).DisplayName;
                                }
                            } else
                                if (attribute is DescriptionAttribute)
                                {
                                    if (overrideExist || (!overrideExist && m_Description == null))
                                    {
                                        // Unlike the display name branch, the comparison with the
                                        // type's DescriptionAttribute runs only when a description
                                        // is already stored. The first description seen is
                                        // therefore always taken.
                                        bool alreadyExist = false;
                                        if (m_Description != null)
                                        {
                                            object[] attributes = PropertyType.GetCustomAttributes(typeof(DescriptionAttribute), true);
                                            foreach (object innerAttribute in attributes)
                                            {
                                                DescriptionAttribute typeAttribute = innerAttribute as DescriptionAttribute;
                                                if (typeAttribute.Equals(attribute))
                                                {
                                                    alreadyExist = true;
                                                }
                                            }
                                        }
                                        if (!alreadyExist)
                                            m_Description = ((DescriptionAttribute)attribute).Description;
                                    }
                                } else
                                    if (attribute is DependencyBindingAttribute)
                                    {
                                        // Appended on every scan, whatever overrideExist says, so
                                        // a base class descriptor adds its bindings to the
                                        // constructor's.
                                        m_HasDependencyBindings = true;
                                        m_DependencyBindings.Add(((DependencyBindingAttribute)attribute).DependencyBinding);

                                        // Register BasePropertyHolder as masterproperty for this dependency binding 
                                        if ((this.Core != null) && (this.Core.DependencyBindingCollector != null))
                                        {
                                            // Registers this holder with the collector under the
                                            // attribute's master Guid. Dispose later unregisters
                                            // per stored binding element.
                                            this.Core.DependencyBindingCollector.RegisterProperty(((DependencyBindingAttribute)attribute).MasterGuid, this);
                                        }
                                    } else
                                        if (attribute is DependencyInvokeBindingAttribute)
                                        {
                                            // Invoke bindings join the same list but are not
                                            // registered with DependencyBindingCollector.
                                            m_HasDependencyBindings = true;
                                            m_DependencyBindings.Add(((DependencyInvokeBindingAttribute)attribute).DependencyBinding);
                                        } else
                                            if (attribute is DependencyMasterAttribute)
                                            {
                                                // DependencyMasterID returns m_DependencyMaster, so
                                                // the base class scan only sets a master when the
                                                // constructor's scan found none.
                                                if (overrideExist || (!overrideExist && DependencyMasterID == Guid.Empty))
                                                {
                                                    m_DependencyMaster = ((DependencyMasterAttribute)attribute).Guid;
                                                    m_IsLocalDependencyMaster = ((DependencyMasterAttribute)attribute).IsLocal;
                                                    // Registers this holder as master through Core's
                                                    // collector. DependencyMasterCollector reads Core,
                                                    // so Core must already be assigned. Dispose removes
                                                    // the registration when the ID is non-empty.
                                                    this.DependencyMasterCollector.SetBinding(this);
                                                }
                                            } else
                                                if (attribute is OwnerDrawCellAttribute)
                                                {
                                                    if (overrideExist || (!overrideExist && m_OwnerDrawCellType == null))
                                                        m_OwnerDrawCellType = ((OwnerDrawCellAttribute)attribute).CellType;
                                                } else
                                                    if (attribute is EditControlCellAttribute)
                                                    {
                                                        if (overrideExist || (!overrideExist && m_CustomControlType == null))
                                                            m_CustomControlType = ((EditControlCellAttribute)attribute).EditCellType;
                                                    } else
                                                        if (attribute is BrowsableAttribute)
                                                        {
                                                            if (overrideExist || (!overrideExist && !m_IsBrowsable.HasValue))
                                                                m_IsBrowsable = ((BrowsableAttribute)attribute).Browsable;
                                                        } else
                                                            if (attribute is SortOrder)
                                                            {
                                                                if (overrideExist || (!overrideExist && !m_SortOrderID.HasValue))
                                                                    m_SortOrderID = ((SortOrder)attribute).Order;
                                                            } else
                                                                if (attribute is torneTec.Visualization.HelpIDAttribute)
                                                                {
                                                                    // Zero counts as unset, both here and in HelpID,
                                                                    // which then asks the parent.
                                                                    if (overrideExist || (!overrideExist && m_HelpID == 0))
                                                                        m_HelpID = ((torneTec.Visualization.HelpIDAttribute)attribute).HelpID;
                                                                } else
                                                                    if (attribute is ExtendedPropertyGridAttribute)
                                                                    {
                                                                        // The extended grid forces DropDown style and turns
                                                                        // painting off, overriding what an earlier
                                                                        // EditorAttribute set. An EditorAttribute met
                                                                        // afterwards reads style and paint support again
                                                                        // from UITypeEditor, which then returns the
                                                                        // extended-grid editor.
                                                                        if (overrideExist || (!overrideExist && m_UseExtendedPropertyGrid == false))
                                                                        {
                                                                            m_UseExtendedPropertyGrid = true;
                                                                            m_UITypeEditorEditStyle = UITypeEditorEditStyle.DropDown;
                                                                            m_UITypeEditorPaintSupported = false;
                                                                            m_ExtendedPropertyGridAttribute = (ExtendedPropertyGridAttribute)attribute;
                                                                        }
                                                                    } else
                                                                        if (attribute is SpinButtonIncrementAttribute)
                                                                        {
                                                                            if (overrideExist || (!overrideExist && m_IncrementInfo == null))
                                                                            {
                                                                                m_IncrementInfo = new IncrementInfo((SpinButtonIncrementAttribute)attribute);
                                                                                // A bound that refers to another property by
                                                                                // identifier can only be resolved after every holder
                                                                                // has registered its identifier. The holder
                                                                                // therefore waits for EndCollecting, whose handler
                                                                                // resolves the bounds and unsubscribes itself.
                                                                                if (((SpinButtonIncrementAttribute)attribute).LowerBounds.Type == IncrementProviderType.PropertyReference ||
                                                                                    ((SpinButtonIncrementAttribute)attribute).UpperBounds.Type == IncrementProviderType.PropertyReference ||
                                                                                    ((SpinButtonIncrementAttribute)attribute).Min.Type == IncrementProviderType.PropertyReference ||
                                                                                    ((SpinButtonIncrementAttribute)attribute).Max.Type == IncrementProviderType.PropertyReference)
                                                                                {
                                                                                    this.Core.PropertyIdentifierCollector.EndCollecting += new EventHandler(PropertyIdentifierCollector_EndCollecting);
                                                                                }
                                                                            }
                                                                        } else
                                                                            if (attribute is PropertyIdentifierAttribute)
                                                                            {
                                                                                // Only the constructor's scan sets the identifier
                                                                                // and registers the holder, so a base class
                                                                                // descriptor cannot change or register it a second
                                                                                // time.
                                                                                if (overrideExist)
                                                                                {
                                                                                    m_PropertyIdentifier = ((PropertyIdentifierAttribute)attribute).Guid;
                                                                                    this.Core.PropertyIdentifierCollector.AddProperty(this);
                                                                                }
                                                                            } else
                                                                                if (attribute is UnitAttribute)
                                                                                {
                                                                                    if (overrideExist || (!overrideExist && this.UnitString == null))
                                                                                        m_UnitString = ((UnitAttribute)attribute).UnitString;
                                                                                }
                                                                                else
                                                                                    if (attribute is PropertySynchronizationAttribute)
                                                                                    {
                                                                                        // The manager gets an Add on every scan that meets
                                                                                        // the attribute. The local key list stays free of
                                                                                        // duplicates, so synchronization and removal happen
                                                                                        // once per key.
                                                                                        this.Core.PropertySynchronizationManager.Add(((PropertySynchronizationAttribute)attribute).SynchronizationKey, this);
                                                                                        if (!m_PropertySynchronizationKeys.Contains(((PropertySynchronizationAttribute)attribute).SynchronizationKey))
                                                                                            m_PropertySynchronizationKeys.Add(((PropertySynchronizationAttribute)attribute).SynchronizationKey);
                                                                                    } else
                                                                                        if (attribute is ValidatorGetAttribute)
                                                                                        {
                                                                                            // The validator method is looked up on each
                                                                                            // reflected object's runtime type. The list gets one
                                                                                            // entry per type that has the method, so the count
                                                                                            // can be lower than the object count.
                                                                                            foreach (object item in this.ReflectedObjects)
                                                                                            {
																								MethodInfo methodInfo = item.GetType().GetMethod(((ValidatorGetAttribute)attribute).MethodName);
                                                                                                if (methodInfo != null && !m_ValidatorGetMethods.Contains(methodInfo))
                                                                                                    m_ValidatorGetMethods.Add(methodInfo);
                                                                                            }
                                                                                        } else
                                                                                            if (attribute is ValidatorSetAttribute)
                                                                                            {
                                                                                                // Same lookup as for the get validator. It fills the
                                                                                                // list that IsSetValid runs before every write
                                                                                                // through Value.
                                                                                                foreach (object item in this.ReflectedObjects)
                                                                                                {
																									MethodInfo methodInfo = item.GetType().GetMethod(((ValidatorSetAttribute)attribute).MethodName);
                                                                                                    if (methodInfo != null && !m_ValidatorSetMethods.Contains(methodInfo))
                                                                                                        m_ValidatorSetMethods.Add(methodInfo);
                                                                                                }
                                                                                            }
                                                                                            else
                                                                                                if (attribute is RangeCheckAttribute)
                                                                                                {
                                                                                                    // The last RangeCheckAttribute seen wins, whatever
                                                                                                    // overrideExist says. CheckRange reads it.
                                                                                                    m_RangeCheckAttribute = (RangeCheckAttribute)attribute;
                                                                                                }
                                                                                                else
                                                                                                {
                                                                                                    // Final branch: StringFormat and TypeConverter
                                                                                                    // attributes are handled here and then also passed
                                                                                                    // to InitializeAttribute, as is any attribute no
                                                                                                    // earlier branch matched.
                                                                                                    if (attribute is StringFormatAttribute)
                                                                                                    {
                                                                                                        stringFormat = ((StringFormatAttribute)attribute).Format;
                                                                                                    }
                                                                                                    if (attribute is TypeConverterAttribute)
                                                                                                    {
                                                                                                        // The converter type is resolved by name. An
                                                                                                        // unresolvable name leaves TypeConverter and the
                                                                                                        // standard values unchanged.
                                                                                                        Type converterType = Type.GetType(((TypeConverterAttribute)attribute).ConverterTypeName);
                                                                                                        if (converterType != null)
                                                                                                        {
                                                                                                            // Activator.CreateInstance needs a public
                                                                                                            // parameterless constructor. An instance that is not
                                                                                                            // a TypeConverter leaves the property null.
                                                                                                            this.TypeConverter = Activator.CreateInstance(converterType) as TypeConverter;
                                                                                                            if (this.TypeConverter != null)
                                                                                                            {
                                                                                                                // Standard values are queried without a context and
                                                                                                                // only when the converter reports support, so
                                                                                                                // StandartValues stays null otherwise.
                                                                                                                if (TypeConverter.GetStandardValuesSupported())
                                                                                                                {
                                                                                                                    this.StandartValuesExlusive = this.TypeConverter.GetStandardValuesExclusive();
                                                                                                                    this.StandartValues = this.TypeConverter.GetStandardValues();
                                                                                                                }
                                                                                                            }
                                                                                                        }
                                                                                                    }
                                                                                                    InitializeAttribute(attribute, overrideExist);
                                                                                                }
            }
        }

        /// <summary>
        /// Unsubscribes first, so resolution runs once per holder. Each bound of type
        /// PropertyReference is looked up by its Guid. With IsLocal the lookup is limited to
        /// holders over this holder's reflected objects; otherwise it is global. Nothing is
        /// resolved unless IncrementInfo reports RequierePropertyToInvoke.
        /// </summary>
        private void PropertyIdentifierCollector_EndCollecting(object sender, EventArgs e)
        {
            this.Core.PropertyIdentifierCollector.EndCollecting -= PropertyIdentifierCollector_EndCollecting;

            if (this.IncrementInfo != null)
            {
                if (this.IncrementInfo.RequierePropertyToInvoke)
                {
                    if (this.IncrementInfo.SpinButtonIncrementAttribute.Min.Type == IncrementProviderType.PropertyReference)
                    {
                        if (this.IncrementInfo.SpinButtonIncrementAttribute.IsLocal)
                            this.IncrementInfo.MinProperty = this.Core.PropertyIdentifierCollector.GetLocalProperty(this.IncrementInfo.SpinButtonIncrementAttribute.Min.Guid, this.ReflectedObjects);
                        else
                            this.IncrementInfo.MinProperty = this.Core.PropertyIdentifierCollector.GetProperty(this.IncrementInfo.SpinButtonIncrementAttribute.Min.Guid);
                    }
                    if (this.IncrementInfo.SpinButtonIncrementAttribute.Max.Type == IncrementProviderType.PropertyReference)
                    {
                        if (this.IncrementInfo.SpinButtonIncrementAttribute.IsLocal)
                            this.IncrementInfo.MaxProperty = this.Core.PropertyIdentifierCollector.GetLocalProperty(this.IncrementInfo.SpinButtonIncrementAttribute.Max.Guid, this.ReflectedObjects);
                        else
                            this.IncrementInfo.MaxProperty = this.Core.PropertyIdentifierCollector.GetProperty(this.IncrementInfo.SpinButtonIncrementAttribute.Max.Guid);
                    }
                    if (this.IncrementInfo.SpinButtonIncrementAttribute.LowerBounds.Type == IncrementProviderType.PropertyReference)
                    {
                        if (this.IncrementInfo.SpinButtonIncrementAttribute.IsLocal)
                            this.IncrementInfo.LowerBoundsProperty = this.Core.PropertyIdentifierCollector.GetLocalProperty(this.IncrementInfo.SpinButtonIncrementAttribute.LowerBounds.Guid, this.ReflectedObjects);
                        else
                            this.IncrementInfo.LowerBoundsProperty = this.Core.PropertyIdentifierCollector.GetProperty(this.IncrementInfo.SpinButtonIncrementAttribute.LowerBounds.Guid);
                    }
                    if (this.IncrementInfo.SpinButtonIncrementAttribute.UpperBounds.Type == IncrementProviderType.PropertyReference)
                    {
                        if (this.IncrementInfo.SpinButtonIncrementAttribute.IsLocal)
                            this.IncrementInfo.UpperBoundsProperty = this.Core.PropertyIdentifierCollector.GetLocalProperty(this.IncrementInfo.SpinButtonIncrementAttribute.UpperBounds.Guid, this.ReflectedObjects);
                        else
                            this.IncrementInfo.UpperBoundsProperty = this.Core.PropertyIdentifierCollector.GetProperty(this.IncrementInfo.SpinButtonIncrementAttribute.UpperBounds.Guid);
                    }
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the <see cref="BasePropertyHolder"/> has standard values or not.
        /// </summary>
        /// <value><c>true</c> if you are not able to enter own values; otherwise, <c>false</c>.</value>
        public bool StandartValuesExlusive
        {
            // Assigned only from the TypeConverter branch of the attribute scan, and only when the
            // converter supports standard values. Otherwise it stays false.
            get;
            private set;
        }

        /// <summary>
        /// Gets the standard values.
        /// </summary>
        /// <value>The standard values.</value>
        public ICollection StandartValues
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the type converter.
        /// </summary>
        /// <value>The type converter.</value>
        public TypeConverter TypeConverter
        {
            get;
            private set;
        }

		/// <summary>
		/// Defaults to an empty string, so consumers get empty text when no StringFormatAttribute
		/// was read. Any StringFormatAttribute replaces it regardless of overrideExist.
		/// </summary>
		private string stringFormat = string.Empty;

		/// <summary>
		/// Gets the string format, which can be used externally for a user-defined ToString method
		/// </summary>
		public string StringFormat
		{
			get { return stringFormat; }
		}

        #region Additional structure

        /// <summary>
        /// Gets or sets an interpretation of the parameter IncrementSpecificChange. (Only interesting when the value type is numeric and ReadOnly = false)
        /// </summary>
        /// <remarks>Normaly a value that is still being modified by the user is registered as a change.
        /// 		This even occours when the change modification is still inside the boundaries or specified by increment rules.
        /// 
        /// 		Setting the IncrementSpecificChange flag =TRUE prevents the property-holder from raising a property change
        ///          when the property hasn't left the allowed value boundaries or is exactly not incremented by the specified increment rule.</remarks>
        public bool IncrementSpecificChange
        {
            // Read by NotifyPropertyValueChanged. When true, change notifications get through even
            // while PropertyGridValueChangeLock is held.
            get { return m_IncrementSpecificChange; }
            set { m_IncrementSpecificChange = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the value of this Property-Holder could be read.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if the value could be read; otherwise, <c>false</c>.
        /// </value>
        public bool IsValid
        {
            get
            {
                // Reading Value refreshes m_IsValid as a side effect. A getter that returns the
                // cached LastValue does not reset it, so the flag describes the last full read.
                object val = this.Value;
                return m_IsValid;
            }
            set { m_IsValid = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the current value is valid according to a validator.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if the current value is valid according to a validator; otherwise, <c>false</c>.
        /// </value>
        public bool IsValidByValidator
        {
            get { return m_IsValidByValidator; }
            set
            {
                // Only a real change raises a notification. The Value getter assigns this on every
                // full read, and an unchanged result causes no extra round.
                if (this.m_IsValidByValidator != value)
                {
                    m_IsValidByValidator = value;
                    // Goes through the usual lock check. It marks the value dirty and raises the
                    // change events, so the grid redraws the read-only state that IsReadOnly
                    // derives from this flag.
                    NotifyPropertyValueChanged(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// Gets the range check.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if range check support; otherwise, <c>false</c>.
        /// </value>
        public RangeCheckAttribute RangeCheck
        {
            get { return m_RangeCheckAttribute; }
        }

        /// <summary>
        /// Fires a range check when the selected property supports range check.
        /// </summary>
        /// <param name="objectValue">The object value.</param>
        /// <returns></returns>
        public object CheckRange(object objectValue)
        {
            // Clamps numeric input against RangeCheck, then converts it to PropertyType. Without
            // the attribute, or when the text does not parse as a double, the input goes to the
            // conversion unchanged. An allowed bound clamps to that bound. A bound that is not
            // allowed makes any value at or past it fall back to the current Value, when that
            // parses.
            double value;

            if (RangeCheck != null)
                if (double.TryParse(objectValue.ToString(), out value))
                {
                    // Example: RangeMin 0, RangeMax 10, MinAllowed true, MaxAllowed false, current
                    // value 4. Input -3 becomes 0, input 7 stays 7, and inputs 10 and 12 both
                    // become 4.
                    if (RangeCheck.MinAllowed)
                    {
                        if (value < RangeCheck.RangeMin)
                            value = RangeCheck.RangeMin;
                    }
                    else
                    {
                        double oldValue;
                        // The test is inclusive, so RangeMin itself is rejected when the minimum
                        // is not allowed. If the current value is null or not numeric, the input
                        // is kept as is.
                        if (value <= RangeCheck.RangeMin)
                            if (Value != null)
                            {
                                if (double.TryParse(Value.ToString(), out oldValue))
                                    value = oldValue;
                            }
                    }
                    if (RangeCheck.MaxAllowed)
                    {
                        if (value > RangeCheck.RangeMax)
                            value = RangeCheck.RangeMax;
                    }
                    else
                    {
                        double oldValue;
                        if (value >= RangeCheck.RangeMax)
                            if (Value != null)
                            {
                                if (double.TryParse(Value.ToString(), out oldValue))
                                    value = oldValue;
                            }
                    }
                    // From here on the value is a boxed double. Convert.ChangeType turns it into
                    // the property type, so 4.7 becomes 5 for an int property.
                    objectValue = value;
                }
            return Convert.ChangeType(objectValue, PropertyType);
        }

        /// <summary>
        /// Notifies a property change.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing event data.</param>
        protected internal virtual void NotifyPropertyValueChanged(Object sender, EventArgs e)
        {
            // Skipped while this holder is writing, unless IncrementSpecificChange is set, because
            // the write loop raises its own notifications. Otherwise the cached value is marked
            // stale, sibling table holders are refreshed, InternalValueChanged fires when no batch
            // is counting, and OnPropertyValueChanged runs.
            if (!PropertyGridValueChangeLock || this.IncrementSpecificChange)
            {
                this.IsValueDirty = true;
                if (this.Parent != null)
                {
                    // For optimization update collections only if the parent is an expandable property holder.
                    if (this.Parent is ExpandablePropertyHolder)
                    {
                        foreach (BasePropertyHolder item in ((ExpandablePropertyHolder)this.Parent).Childs)
                        {
                            if (item is TablePropertyHolder)
                            {
                                TablePropertyHolder holder = item as TablePropertyHolder;
                                // With PropertyChangeCounter at zero the table updates at once,
                                // but only when the sender relates to it. Otherwise the table is
                                // queued through AddTableUpdateStorage without that check.
                                if (this.Core.PropertyChangeCounter == 0)
                                {
                                    bool found = false;
                                    foreach (Object thisReflectedObj in this.ReflectedObjects)
                                    {
                                        // Membership is decided by equal hash codes, not by
                                        // reference.
                                        if (thisReflectedObj.GetHashCode() == sender.GetHashCode())
                                        {
                                            found = true;
                                            break;
                                        }
                                    }
                                    // The table refreshes when the sender is one of this holder's
                                    // objects, has exactly the table's reflected object type, or
                                    // is the XGrid.
                                    if (found || holder.ReflectedObjectType == sender.GetType() || sender.GetType() == typeof(XGrid))
                                        holder.OnListChanged(this, new EventArgs());
                                }
                                else
                                    this.Core.AddTableUpdateStorage(holder);
                            }
                        }
                    }
                }

				// Reading Value and IsDirty here re-reads the objects, because IsValueDirty was
				// just set.
				if (InternalValueChanged != null && this.Core.PropertyChangeCounter == 0)
					InternalValueChanged(this, new ValueChangeEventArgs(this.Value, this.IsDirty));

                this.OnPropertyValueChanged();
            }
        }

        internal bool Initialized
        {
            get { return m_Initialized; }
            set { m_Initialized = value; }
        }

        /// <summary>
        /// Builds a menu only when every reflected object implements ISupportsCustomContextMenu.
        /// The first object that does not makes the method return null, so no custom menu is shown.
        /// Holders based on a VirtualPropertyDescriptor ask with an empty name; the others ask with
        /// the property name. The per-object item sets are then merged into one menu.
        /// </summary>
        internal virtual ContextMenuStrip GetCustomContextMenu(Point p)
        {
            ICustomContextMenuItems[] menuItems = new ICustomContextMenuItems[this.ReflectedObjects.Length];
            int counter = 0;
            foreach (Object obj in this.ReflectedObjects)
            {
                ISupportsCustomContextMenu supportCustomMenu = obj as ISupportsCustomContextMenu;

                if (supportCustomMenu != null)
                {
                    if (PropertyDescriptor is VirtualPropertyDescriptor)
                    {
                        menuItems[counter] = supportCustomMenu.GetContextMenuItems("");
                    }
                    else
                    {
                        menuItems[counter] = supportCustomMenu.GetContextMenuItems(this.Name);
                    }
                }
                else
                {
                    return null;
                }
                counter++;
            }
            return CustomContextMenuMerger.Merge(menuItems);
        }

		internal bool IsEnum
		{
			get { return m_IsEnum; }
		}

		internal virtual bool IsValueDirty
		{
			get { return m_IsValueDirty; }
			set { m_IsValueDirty = value; }
		}

        internal Guid PropertyIdentifier
        {
            get { return m_PropertyIdentifier; }
        }

        internal Type CustomControlType
        {
            get { return m_CustomControlType; }
            set { m_CustomControlType = value; }
        }

		/// <summary>
		/// Gets the type of ui type editor.
		/// </summary>
		/// <value>The type of ui type editor.</value>
		public Type UITypeEditorType
		{
			get { return m_UITypeEditorType; }
		}

        internal Type OwnerDrawCellType
        {
            get { return m_OwnerDrawCellType; }
            set { m_OwnerDrawCellType = value; }
        }

        internal bool UITypeEditorPaintSupported
        {
            get { return m_UITypeEditorPaintSupported; }
        }

        internal UITypeEditorEditStyle UITypeEditorEditStyle
        {
            get { return m_UITypeEditorEditStyle; }
        }

        internal int? SortOrderID
        {
            get { return m_SortOrderID; }
            set { m_SortOrderID = value; }
        }

        internal int HelpID
        {
            // Zero means unset, so the value is taken from the parent, recursively up the chain. A
            // root holder without a HelpID yields 0.
            get
            {
                int result = 0;

                if (m_HelpID == 0)
                {
                    if (Parent != null)
                        result = this.Parent.HelpID;
                }
                else
                {
                    result = m_HelpID;
                }
                return result;
            }
        }

        internal IncrementInfo IncrementInfo
        {
            get { return m_IncrementInfo; }
            set { m_IncrementInfo = value; }
        }

        internal bool UseExtendedPropertyGrid
        {
            get { return m_UseExtendedPropertyGrid; }
            set { m_UseExtendedPropertyGrid = value; }
        }

        internal string UnitString
        {
            get { return m_UnitString; }
        }

        internal ExtendedPropertyGridAttribute ExtendedPropertyGridAttribute
        {
            get { return m_ExtendedPropertyGridAttribute; }
        }

        internal ICore Core
        {
            get { return m_Core; }
            set { m_Core = value; }
        }

        internal TypeConverter Converter
        {
            // The descriptor's converter. It is separate from TypeConverter, which is only built
            // from a TypeConverterAttribute during the scan.
            get { return PropertyDescriptor.Converter; }
        }

        internal bool PropertyGridValueChangeLock
        {
            get { return m_PropertyGridValueChangeLock; }
            set { m_PropertyGridValueChangeLock = value; }
        }

        #endregion

        #region Equals

        /// <summary>
        /// Two holders are equal when their descriptors have the same name and they hold the same
        /// objects, by reference and in the same order. Otherwise the result falls back to
        /// base.Equals, which is reference identity. For example, holders for the property Width
        /// over {a, b} and over {a, b} are equal, while {b, a} is not.
        /// </summary>
        public override bool Equals(object obj)
        {
            BasePropertyHolder other = obj as BasePropertyHolder;
			bool result = base.Equals(obj);

			if (other != null && other.PropertyDescriptor != null && this.PropertyDescriptor != null)
				if (other.PropertyDescriptor.Name == this.PropertyDescriptor.Name && other.ReflectedObjects.Length == this.ReflectedObjects.Length)
				{
                    result = true;
                    for (Int32 i = 0; i < other.ReflectedObjects.Length; i++)
					{
                        // On object-typed operands, != compares references, so two distinct but
                        // equal objects count as different.
                        if (other.ReflectedObjects[i] != this.ReflectedObjects[i])
						{
                            result = false;
                            break;
						}
					}
				}
			return result;
        }

        #endregion

        #region Value

        /// <summary>
        /// Gets the UI type editor.
        /// </summary>
        /// <value>The UI type editor.</value>
        internal UITypeEditor UITypeEditor
        {
            // Creates a new editor on every read. An editor type with a constructor taking a Type
            // gets null as that argument; otherwise the parameterless constructor is used. The
            // extended grid replaces any editor from the attribute, and without either the result
            // is null.
            get
            {
                UITypeEditor editor = null;
                if (UITypeEditorType != null)
                {
                    ConstructorInfo ci = UITypeEditorType.GetConstructor(new Type[] { typeof(Type) });
                    if (ci == null)
                        editor = Activator.CreateInstance(UITypeEditorType) as UITypeEditor;
                    else
                        editor = Activator.CreateInstance(UITypeEditorType, new object[] { null }) as UITypeEditor;
                }

                if (UseExtendedPropertyGrid)
                    editor = Activator.CreateInstance(typeof(PropertyGridExtendeUITypeEditor), new object[] { this }) as UITypeEditor;
                return editor;
            }
        }

        internal object LastValue
        {
            get { return m_LastValue; }
            set { m_LastValue = value; }
        }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>The value of the <see cref="BasePropertyHolder"/>.</value>
        /// <remarks>Should not be used directly in user code</remarks>
        public virtual object Value
        {
            get
            {
                // While a rejected value waits in its message box, it is shown instead of the
                // stored one.
                if (this.m_InvalideValue != null)
                    return m_InvalideValue;
                else
                {
                    // The cached value serves while nothing is stale and a shared value was found,
                    // and also whenever reading is prevented, including when there is no core.
                    if ((!IsValueDirty && Initialized) || this.PreventGetValue)
                    {
                        return LastValue;
                    }
                    else
                    {
                        // Reset before the read. The catch below sets it back to false if any step
                        // throws, including the validator invocation.
                        this.IsValid = true;
                        try
                        {
                            // Validator GET
                            this.IsValidByValidator = this.IsGetValid();
                            if (this.IsValidByValidator == false)
                            {
                                this.IsValid = this.IsValidByValidator;
                                return null;
                            }

                            Object objValue = null;
                            //Value will be accepted so its non dirty
                            IsValueDirty = false;
                            bool started = false;

                            int counter = 0;
                            // The first object's value is the reference, and each later non-null
                            // value must match it, through CustomComparer (0 means equal) or
                            // through Equals. The first mismatch returns null with IsDirty set.
                            // For example, {5, 5, 7} reads as null and mixed, while {5, 5, 5}
                            // reads as 5. Null values after the first are skipped, so {5, null}
                            // reads as 5, but {null, 5} is mixed. No objects gives null, not
                            // mixed.
                            foreach (Object obj in ReflectedObjects)
                            {
                                Object crt = null;



                                // With descriptors present, object i is read through descriptor i;
                                // otherwise every object uses the first descriptor.
                                if (PropertyDescriptors != null)
                                {
                                    crt = this.PropertyDescriptors[counter].GetValue(obj);
                                    counter++;
                                }
                                else
                                    crt = PropertyDescriptor.GetValue(obj);

                                if (!started)
                                {
                                    objValue = crt;
                                    started = true;
                                }
                                if (crt != null)
                                    if (CustomComparer != null)
                                    {
                                        if (CustomComparer.Compare(crt, objValue) == 0)
                                            continue;
                                        else
                                        {
                                            // Initialized is not set on this path, so IsDirty
                                            // keeps forcing full reads until a read finds one
                                            // shared value.
                                            IsDirty = true;
                                            if (m_LastValue != null)
                                                LastValue = null;
                                            return null;
                                        }
                                    }
                                    else if (!crt.Equals(objValue))
                                    {
                                        IsDirty = true;
                                        if (m_LastValue != null)
                                            LastValue = null;
                                        return null;
                                    }
                            }
                            // Only a uniform read reaches this point. It caches the value and
                            // marks the holder initialized, so later gets return LastValue until
                            // something marks the value dirty.
                            IsDirty = false;
                            LastValue = objValue;
                            Initialized = true;
                            return objValue;
                        }
                        catch
                        {
                            this.IsValid = false;
                            return null;
                        }
                    }
                }
            }
            set
            {
                // PreventSetValue is also true when there is no core, so the assignment is
                // ignored.
                if (this.PreventSetValue)
                    return;
                // Validator SET
                string errorString;
                // On rejection nothing is written. The value is parked so the getter shows it, and
                // nested sets are blocked while the modal message box and the failure event run.
                // Both are cleared afterwards.
                if (this.IsSetValid(value, out errorString) == false)
                {
                    m_InvalideValue = value;
                    m_PreventSetValue = true;
                    MessageBox.Show(errorString);
                    this.OnSetValueFailedByValidator();
                    m_PreventSetValue = false;
                    m_InvalideValue = null;
                    return;
                }

                // The recording brackets all per-object writes, and the finally block stops it.
                if (this.Core.UndoStack != null && this.Core.UndoStackEnabled)
                    this.Core.UndoStack.StartRecording(Resources.UNDOSTACK);
                // Stops the objects' own change callbacks from re-entering
                // NotifyPropertyValueChanged, because the loop reports each write itself.
                PropertyGridValueChangeLock = true;
                try
                {
                    for (int i = 0; i < ReflectedObjects.Length; i++)
                    {
                        // Descriptor i writes object i, so PropertyDescriptors must have at least
                        // as many entries as there are objects.
                        PropertyDescriptors[i].SetValue(ReflectedObjects[i], value);
                        // Marked dirty before the reports, so listeners and synchronized holders
                        // read what the objects now store.
                        IsValueDirty = true;
                        // Reports the object and property name to the core. OnPropertyValueChanged
                        // then runs once per object, so with three objects listeners are told
                        // three times.
                        this.Core.OnValueChanged(ReflectedObjects[i], this.Name);
                        OnPropertyValueChanged();
                    }
                }
                finally
                {
                    // Marking the value dirty forces the next get to read back what the objects
                    // actually stored. A setter that throws still ends the lock and the recording.
                    IsValueDirty = true;
                    PropertyGridValueChangeLock = false;
                    if (this.Core.UndoStack != null && this.Core.UndoStackEnabled)
                        this.Core.UndoStack.StopRecording();
                }
            }
        }
        #endregion

        #region Path-Methods
        /// <summary>
        /// Runs each get validator, as a delegate bound to the object, on every object of the exact
        /// runtime type the method was found on; objects of a subclass are skipped. The first false
        /// result stops both loops. The list is null only after Dispose, and with no validators the
        /// result is true.
        /// </summary>
        private bool IsGetValid()
        {
            bool result = true;
            if (this.ValidatorGetMethods != null)
            {
                foreach (MethodInfo method in ValidatorGetMethods)
                {
                    foreach (Object obj in this.ReflectedObjects)
                    {
                        // A method runs only on the objects of the type it was found on.
                        if (method.ReflectedType != obj.GetType())
                            continue;
                        // CreateDelegate throws when the method does not fit CheckGetHandler. The
                        // Value getter's catch turns that into IsValid false.
                        CheckGetHandler getHandler = Delegate.CreateDelegate(typeof(CheckGetHandler), obj, method) as CheckGetHandler;

                        if (getHandler() == false)
                        {
                            result = false;
                            break;
                        }
                    }
                    if (result == false)
                        break;
                }
            }
            return result;
        }

        /// <summary>
        /// Same walk as IsGetValid, with CheckSetHandler taking the new value. Every handler that
        /// runs writes errorString, so on false it holds the failing handler's message. If all
        /// pass, it holds whatever the last handler wrote.
        /// </summary>
        private bool IsSetValid(object value, out string errorString)
        {
            bool result = true;
            errorString = string.Empty;
            if (this.ValidatorSetMethods != null)
            {
                foreach (MethodInfo method in ValidatorSetMethods)
                {
                    foreach (Object obj in this.ReflectedObjects)
                    {
                        if (method.ReflectedType != obj.GetType())
                            continue;
                        CheckSetHandler setHandler = Delegate.CreateDelegate(typeof(CheckSetHandler), obj, method) as CheckSetHandler;
                        if (setHandler(value, out errorString) == false)
                        {
                            result = false;
                            break;
                        }
                    }
                    if (result == false)
                        break;
                }
            }

            return result;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets a value indicating whether this instance is read only by parent.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is read only by parent; otherwise, <c>false</c>.
        /// </value>
        /// <remarks>Should not be used directly in user code</remarks>
        public virtual bool IsReadOnlyByParent
        {
            get { return m_ReadOnlyByParent; }
            set { m_ReadOnlyByParent = value; }
        }

        /// <summary>
        /// Gets the dependency master collector.
        /// </summary>
        /// <value>The dependency master collector.</value>
        public DependencyMasterCollector DependencyMasterCollector
        {
            get { return this.Core.DependencyMasterCollector; }
        }

        internal PropertySynchronizationManager PropertySynchronizationManager
        {
            get { return this.Core.PropertySynchronizationManager; }
        }

        /// <summary>
        /// Gets the property descriptor.
        /// </summary>
        /// <value>The property descriptor.</value>
        /// <remarks>Should not be used directly in user code</remarks>
        public PropertyDescriptor PropertyDescriptor
        {
            // Always the first descriptor. The name, attributes, read-only flag and change-event
            // support of every object are taken from it.
            get { return PropertyDescriptors[0]; }
        }

        /// <summary>
        /// Gets or sets the property descriptors.
        /// </summary>
        /// <value>The property descriptors.</value>
        /// <remarks>Should not be used directly in user code</remarks>
        public PropertyDescriptor[] PropertyDescriptors
        {
            get { return m_PropertyDescriptors; }
            set { m_PropertyDescriptors = value; }
        }

        /// <summary>
        /// Gets or sets the property descriptor.
        /// </summary>
        /// <value>The property descriptor.</value>
        public PropertyDescriptor PropertyDescriptorBaseClass
        {
            get { return this.m_PropertyDescriptorBaseClass; }
            set
            {
                // Non-null assignments scan the descriptor's attributes to fill fields that are
                // still at their defaults. Assigning null leaves the fields from earlier scans in
                // place. Each assignment appends dependency bindings again and calls the
                // synchronization manager's Add again.
                m_PropertyDescriptorBaseClass = value;
                if (value != null)
                    this.InitializeAttributesInternal(this.m_PropertyDescriptorBaseClass, false);
            }
        }

        /// <summary>
        /// Gets or sets the reflected objects.
        /// </summary>
        /// <value>The reflected objects.</value>
        /// <remarks>Should not be used directly in user code</remarks>
        public Object[] ReflectedObjects
        {
            get { return m_ReflectedObjects; }
            set { m_ReflectedObjects = value; }
        }

        /// <summary>
        /// Gets or sets the parent.
        /// </summary>
        /// <value>The parent.</value>
        /// <remarks>Should not be used directly in user code</remarks>
        public virtual BasePropertyHolder Parent
        {
            get { return m_Parent; }
            set { m_Parent = value; }
        }

        /// <summary>
        /// Gets or sets the type of the reflected object.
        /// </summary>
        /// <value>The type of the reflected object.</value>
        /// <remarks>Should not be used directly in user code</remarks>
        public Type ReflectedObjectType
        {
            get { return m_PropertyObjectType; }
            set { m_PropertyObjectType = value; }
        }

        #endregion

        #region CompareTo

        /// <summary>
        /// Compares to an object.
        /// </summary>
        /// <param name="obj">The object to compare.</param>
        /// <returns>The compare result</returns>
        /// <remarks>Should not be used directly in user code</remarks>
        public virtual int CompareTo(Object obj)
		{
			// Holders with a SortOrderID are ordered by descending ID. A positive ID sorts ahead
			// of a holder without one, and a zero or negative ID sorts behind it. Holders without
			// IDs are ordered by property name with String.CompareTo. For example, A:5, B:2,
			// C:none, D:0 sort as A, B, C, D.
			BasePropertyHolder tester = obj as BasePropertyHolder;
			if (tester.SortOrderID != null)
			{
				if (SortOrderID != null)//tester not null, crnt not null
				{
                    if (tester.SortOrderID > SortOrderID)
						return 1;
                    if (tester.SortOrderID == SortOrderID)
						return 0;
					return -1;//tester is smaller than crnt
				}
                else//crnt is null, tester not null
				{
                    if (tester.SortOrderID > 0)//tester has fixed position, crnt does not
						return 1;
					return -1;//tester does not have fixed position
				}
			}
            if (SortOrderID != null)//tester is null
			{
				if (SortOrderID > 0)
					return -1;//crnt has fixed position, tester does not
				return 1;//crnt does not have fixed position
			}
            return this.PropertyDescriptor.Name.CompareTo(tester.PropertyDescriptor.Name);//tester and crnt are both null
        }

        #endregion

        #region Is(-Valid)Dirty
        /// <summary>
        /// Gets or sets a value indicating whether this instance is dirty.
        /// </summary>
        /// <value><c>true</c> if this instance is dirty; otherwise, <c>false</c>.</value>
        /// <remarks>Should not be used directly in user code</remarks>
        public bool IsDirty
        {
            get
            {
                // Before the first uniform read, reading IsDirty forces a full read, so a mixed
                // state is known even when Value was never requested. While the reads keep finding
                // mixed values, each IsDirty read repeats that walk.
                if (!Initialized)
                {
                    object val = this.Value;
                }
                return this.m_IsDirty;
            }
            set { this.m_IsDirty = value; }
        }

        #endregion

        #region Dependencies
        /// <summary>
        /// Gets the property type.
        /// </summary>
        /// <value>The type of the property.</value>
        /// <remarks>Should not be used directly in user code</remarks>
        public Type PropertyType
        {
            get { return m_PropertyType; }
        }

        /// <summary>
        /// Gets the dependency master ID, if of the SingleProperty is a dependency master.
        /// </summary>
        /// <value>The dependency master ID.</value>
        /// <remarks>Should not be used directly in user code</remarks>
        public Guid DependencyMasterID
        {
            get { return m_DependencyMaster; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is dependency master.
        /// </summary>
        /// <value><c>true</c> if this instance is dependency master; otherwise, <c>false</c>.</value>
        public bool IsLocalDependencyMaster
        {
            get { return m_IsLocalDependencyMaster; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance has dependency bindings.
        /// </summary>
        /// <value><c>true</c> if this instance has dependency binding; otherwise, <c>false</c>.</value>
        /// <remarks>Should not be used directly in user code</remarks>
        public bool HasDependencyBindings
        {
            get { return m_HasDependencyBindings; }
        }

        /// <summary>
        /// Gets the dependency bindings.
        /// </summary>
        /// <value>The dependency bindings.</value>
        /// <remarks>Should not be used directly in user code</remarks>
        public List<DependencyBindingElement> DependencyBindings
        {
            get { return m_DependencyBindings; }
        }

        internal virtual void Update()
        {
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="torneTec.Visualization.PropertyGrid.BasePropertyHolder"/> is readOnly because of some dependency rules.
        /// </summary>
        /// <value><c>true</c> if read only; otherwise, <c>false</c>.</value>
        /// <remarks>Should not be used directly in user code</remarks>
        public virtual bool IsReadOnlyByDependencies
        {
            get
            {
                // Examines every binding without stopping early. A Guid binding is matched against
                // masters with the same ID. A Boolean master makes this holder read-only when its
                // value differs from the binding value, or when it is null because its objects
                // disagree. An enum master compares names, so Red and Red match. A local master
                // only counts when it shares this holder's first object.
                if (HasDependencyBindings)
                {
                    bool isReadOnly = false;

                    foreach (DependencyBindingElement binding in this.DependencyBindings)
                    {
                        if (binding.Guid != Guid.Empty)
                        {
                            foreach (BasePropertyHolder master in this.DependencyMasterCollector)
                            {
                                if ((master.DependencyMasterID == binding.Guid))
                                {
                                    if (master.PropertyType == typeof(Boolean))
                                    {
                                        // Reading master.Value can re-read the master's objects
                                        // when its value is stale.
                                        if ((master.IsLocalDependencyMaster && ReflectedObjects[0] == master.ReflectedObjects[0]) || !master.IsLocalDependencyMaster)
                                        {
                                            if (master.Value != null)
                                            {
                                                if (binding.Value is Boolean)
                                                {
                                                    if ((Boolean)master.Value != (Boolean)binding.Value)
                                                    {
                                                        isReadOnly = true;
                                                    }
                                                }
                                            }
                                            else if (master.IsDirty)
                                            {
                                                isReadOnly = true;
                                            }
                                        }
                                    }

                                    if (master.IsEnum)
                                    {
                                        if ((master.IsLocalDependencyMaster && ReflectedObjects[0] == master.ReflectedObjects[0]) || !master.IsLocalDependencyMaster)
                                        {
                                            if (master.Value != null)
                                            {
                                                if (binding.Value is Enum)
                                                {
                                                    if (master.Value.ToString() != binding.Value.ToString())
                                                    {
                                                        isReadOnly = true;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else if (binding.PropertyName != null && binding.PropertyName != string.Empty)
                        {
                            // A binding without a Guid names a public instance property on the
                            // reflected objects. Each object whose type has that property is
                            // checked, and any string mismatch makes the holder read-only. For
                            // example, an int 3 matches a binding value of "3".
                            foreach (object obj in this.ReflectedObjects)
                            {
                                PropertyInfo pi = obj.GetType().GetProperty(binding.PropertyName, BindingFlags.Public | BindingFlags.Instance);
                                if (pi != null)
                                {
                                    object referencedValue = pi.GetValue(obj, null);
                                    if (Convert.ToString(referencedValue) != Convert.ToString(binding.Value))
                                    {
                                        isReadOnly = true;
                                    }
                                }
                            }
                        }
                    }
                    // The dependency result is combined with the global state, so an inactive core
                    // makes every holder read-only.
                    return (isReadOnly) || (IsReadOnlyGlobal);
                }
                else
                {
                    return IsReadOnlyGlobal;
                }
            }
        }
        #endregion

        #region Virtual Members
        internal virtual bool IsReadOnlyGlobal
        {
            // Virtual, so derived holders can add their own global rule. Here it only follows the
            // core's active state.
            get { return !this.Core.IsActive; }
        }
        #endregion

        #region Individual Virtual-Override Members
        /// <summary>
        /// Gets a value indicating whether this instance is read only.
        /// </summary>
        /// <value><c>true</c> if this instance is read only; otherwise, <c>false</c>.</value>
        /// <remarks>Should not be used directly in user code</remarks>
        public bool IsReadOnly
        {
            // Any one of the five sources makes the holder read-only. A value rejected by a get
            // validator does too. Evaluating this can read master values, which may touch their
            // objects.
            get { return !IsValidByValidator || PropertyDescriptor.IsReadOnly || IsReadOnlyByParent || IsReadOnlyByDependencies || IsReadOnlyGlobal; }
        }


        internal bool HasSet
        {
            // Depends only on the first descriptor, not on validators, dependencies or the core.
            get { return !PropertyDescriptor.IsReadOnly; }
        }
        #endregion

        /// <summary>
        /// GetHashCode
        /// </summary>
        /// <returns>GetHashCode</returns>
        /// <remarks>Should not be used directly in user code</remarks>
        public override int GetHashCode()
        {
            // Equal holders share the property name, so they share this hash as well.
            if (this.PropertyDescriptor != null)
                return this.PropertyDescriptor.Name.GetHashCode();
            return base.GetHashCode();
        }

        internal bool IsBrowsable
        {
            get
            {
                bool result = true;
                if (m_IsBrowsable.HasValue)
                    result = m_IsBrowsable.Value;
                return result;
            }
        }

		internal virtual string DisplayName
        {
            get
            {
                // Falls back to the property name when no display name was accepted during the
                // scan.
                string result = m_DisplayName;
                if (result == null)
                    result = m_Name;
                return result;
            }
        }

        internal string Name
        {
            get { return m_Name; }
        }

        internal string Description
        {
            get { return m_Description; }
            set { m_Description = value; }
        }

        internal string Category
        {
            get { return m_Category; }
        }

        internal AttributeCollection Attributes
        {
            get { return this.PropertyDescriptor.Attributes; }
        }

        internal Attribute GetCustomAttribute(Type attributeType)
        {
            // Matches the exact attribute type, not subclasses, and returns the first match from
            // the first descriptor's attributes, or null when there is none.
            Attribute attribute = null;
            foreach (Attribute crt in this.Attributes)
            {
                if (crt.GetType() == attributeType)
                {
                    attribute = crt;
                    break;
                }
            }
            return attribute;
        }

        internal IComparer CustomComparer
        {
            get { return m_CustomComparer; }
            set { m_CustomComparer = value; }
        }

        private bool ContainCustomAttribute(AttributeCollection attributes, Type attributeType)
        {
            // Same exact-type test as GetCustomAttribute, but on a given collection and returning
            // only whether a match exists.
            bool result = false;
            foreach (Attribute crt in attributes)
            {
                if (crt.GetType() == attributeType)
                {
                    result = true;
                    break;
                }
            }
            return result;
        }

        private List<MethodInfo> ValidatorGetMethods
        {
            get { return m_ValidatorGetMethods; }
        }

        private List<MethodInfo> ValidatorSetMethods
        {
            get { return m_ValidatorSetMethods; }
        }

        /// <summary>
        /// Gets a value indicating whether the value of the property shuld be returned directly
        /// </summary>
        /// <value><c>true</c> if [prevent get value]; otherwise, <c>false</c>.</value>
        /// <remarks>Should not be used directly in user code</remarks>
        public bool PreventGetValue
        {
            get
            {
                // True when there is no core. The Value getter then returns LastValue without
                // touching the objects.
                return this.Core == null || this.Core.PreventGetValue;
            }

        }

        /// <summary>
        /// Gets a value indicating whether the value  of the property should be set
        /// </summary>
        /// <value><c>true</c> if [prevent set value]; otherwise, <c>false</c>.</value>
        /// /// <remarks>Should not be used directly in user code</remarks>
        public bool PreventSetValue
        {
            get
            {
                // Blocks writes when there is no core. With a core, writes are also blocked while
                // this holder's rejected-value message box is open.
                bool result = true;
                if (Core != null)
                    result = Core.PreventSetValue || m_PreventSetValue;
                return result;
            }
        }

        /// <summary>
        /// Returns a <see cref="string"/> that represents this instance.
        /// </summary>
        /// <returns>A <see cref="string"/> that represents this instance.</returns>
        /// <remarks>Should not be used directly in user code</remarks>
        public override string ToString()
        {
            return this.DisplayName;
        }

        /// <summary>
        /// Closes the editor.
        /// </summary>
        /// <param name="writeValue">if set to <c>true</c> the edited value in the propertyholder is commited.</param>
        /// <remarks>Should not be used directly in user code</remarks>
        public void CloseEditor(Boolean writeValue)
        {
            ((Core)this.Core).RemoveControl(writeValue);
        }

        /// <summary>
        /// Shows an editor directly.(E.g. If a UITypeEditor of the property is derived from <see cref="System.Drawing.Design.UITypeEditor"/>)
        /// </summary>
        /// <remarks>Should not be used directly in user code</remarks>
        public void ShowEditor()
        {
            // Only raises EditorRequested. Opening an editor is left to its subscribers.
            if (EditorRequested != null)
                EditorRequested(this, new EventArgs());
        }

        /// <summary>
        /// Returns the object count of the using propertyholder
        /// </summary>
        /// <value>The object count.</value>
        /// <remarks>Should not be used directly in user code</remarks>
        public int ObjectCount
        {
            get { return this.ReflectedObjects.Length; }
        }

        /// <summary>
        /// Returns the value of a specific subobject of the property holder
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        /// <remarks>Should not be used directly in user code</remarks>
        public Object GetSingleValue(int index)
        {
            // Reads one object directly. It skips the cache and the validators, and it changes
            // neither IsDirty nor LastValue. It checks Core.PreventGetValue itself, so it needs a
            // core.
            if (this.Core.PreventGetValue)
                return null;
            Object result = null;
            Object oneObject = this.ReflectedObjects[index];
            this.IsValid = true;
            if (oneObject != null)
            {
                try
                {
                    PropertyDescriptor propDescriptor = this.PropertyDescriptor;
                    // The base class descriptor replaces the first descriptor, but is only used
                    // when PropertyDescriptors is null; otherwise descriptor index reads object
                    // index.
                    if (this.PropertyDescriptorBaseClass != null)
                        propDescriptor = this.PropertyDescriptorBaseClass;

                    if (this.PropertyDescriptors != null)
                        result = this.PropertyDescriptors[index].GetValue(oneObject);
                    else
                        result = propDescriptor.GetValue(oneObject);
                }
                catch
                {
                    // A failed read is traced with the type and property name, IsValid becomes
                    // false, and the result is null. A null object also yields null, but leaves
                    // IsValid true.
                    if (oneObject != null)
                        if (this.PropertyDescriptor != null)
                            if (oneObject.GetType() != null)
                                Trace.WriteLine(oneObject.GetType().Name + " - " + this.PropertyDescriptor.Name + " -  (GetSingleValue Exception)");
                    this.IsValid = false;
                }

            }
            return result;
        }

        /// <summary>
        /// Sets the value of a specific subobject of the property holder.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <remarks>Should not be used directly in user code</remarks>
        public void SetSingleValue(int index, Object value)
        {
            // Writes one object without running the set validators. An index at or past the object
            // count, or a null object, writes nothing, although the undo recording is still
            // started and stopped.
            if (this.PreventSetValue)
                return;
            if (this.Core.UndoStack != null && this.Core.UndoStackEnabled)
                this.Core.UndoStack.StartRecording(Resources.UNDOSTACK);
            PropertyGridValueChangeLock = true;

            if (this.ReflectedObjects != null)
            {
                if (index < this.ReflectedObjects.Length)
                {
                    Object oneObject = this.ReflectedObjects[index];

                    if (oneObject != null)
                    {

                        try
                        {
                            // An exception from the write is swallowed: no change is reported, and
                            // IsValueDirty is still set in the finally block, so the next read
                            // shows what the object holds.
                            this.PropertyDescriptors[index].SetValue(oneObject, value);
                            // Only a write that went through is reported.
                            IsValueDirty = true;
                            this.Core.OnValueChanged(oneObject, Name);
                            OnPropertyValueChanged();
                        }
                        catch
                        {
                        }
                        finally
                        {
                            IsValueDirty = true;
                        }
                    }
                }
            }

            // Released after the write, including when the write threw. Changes the object raised
            // during the write were therefore ignored by NotifyPropertyValueChanged.
            PropertyGridValueChangeLock = false;
            if (this.Core.UndoStack != null && this.Core.UndoStackEnabled)
                this.Core.UndoStack.StopRecording();
        }

        /// <summary>
        /// Invokes the property value changed.
        /// </summary>
        /// <remarks>Should not be used directly in user code</remarks>
        protected internal void OnPropertyValueChanged()
        {
            // The event arguments read Value and IsDirty, which re-reads the objects when the
            // value is stale. Afterwards this holder is passed to the synchronization manager for
            // each of its keys. A dependency master also notifies the binding collector under its
            // ID.
            if (this.PropertyValueChanged != null)
                this.PropertyValueChanged(this, new ValueChangeEventArgs(Value, IsDirty));
            foreach (String synKeyCrt in m_PropertySynchronizationKeys)
            {
                this.Core.PropertySynchronizationManager.Synchronize(this, synKeyCrt);
            }
            if (this.Core != null && this.Core.DependencyBindingCollector != null && this.DependencyMasterID != Guid.Empty)
                this.Core.DependencyBindingCollector.Update(this.DependencyMasterID);
        }

        /// <summary>
        /// Invokes the value set failed event.
        /// </summary>
        /// <remarks>Should not be used directly in user code</remarks>
        protected internal void OnSetValueFailedByValidator()
        {
            // Raised from the Value setter while the rejected value is still parked and nested
            // writes are blocked.
            if (this.SetValueFailedByValidator != null)
                this.SetValueFailedByValidator(this, new EventArgs());
        }

        /// <summary>
        /// Invokes the property synchronized event.
        /// </summary>
        /// <remarks>Should not be used directly in user code</remarks>
        protected internal void OnPropertySynchronized()
        {
            // Marks the value dirty so both events carry a freshly read value.
            // InternalValueChanged fires here without the PropertyChangeCounter check used
            // elsewhere. OnPropertyValueChanged is not called, so the synchronization manager is
            // not called again from here.
            this.IsValueDirty = true;
			if (PropertyValueChanged != null)
				PropertyValueChanged(this, new ValueChangeEventArgs(this.Value, this.IsDirty));
			if (InternalValueChanged != null)
				InternalValueChanged(this, new ValueChangeEventArgs(this.Value, this.IsDirty));
        }

        #region IDisposable Member
        private bool m_Disposed;

        /// <summary>
        /// Disposes the specified now.
        /// </summary>
        public virtual void Dispose()
        {
            // Runs once, guarded by m_Disposed. It reverses the constructor and the attribute
            // scans: it detaches ObjectChanged and the descriptor change callbacks, disposes the
            // increment info, and unregisters the dependency bindings, the master binding and the
            // synchronization keys. The validator lists become null, which IsGetValid and
            // IsSetValid check for.
            if (!m_Disposed)
            {
                UnbindNotifyPropertyChangedEvent();
                if (this.IncrementInfo != null)
                {
                    this.IncrementInfo.Dispose();
                    this.IncrementInfo = null;
                }

                if (this.Core != null)
                {
                    if (this.Core.DependencyBindingCollector != null)
                    {
                        foreach (DependencyBindingElement item in m_DependencyBindings)
                        {
                            // Each stored binding element is unregistered by its own Guid.
                            this.Core.DependencyBindingCollector.UnRegisterProperty(item.Guid, this);
                        }
                    }
                }

                if (this.DependencyMasterID != Guid.Empty)
                    this.Core.DependencyMasterCollector.RemoveBinding(this);

                foreach (String synKeyCrt in m_PropertySynchronizationKeys)
                {
                    this.Core.PropertySynchronizationManager.Remove(synKeyCrt, this);
                }

                if (PropertyDescriptor.SupportsChangeEvents)
                {
                    foreach (Object item in this.ReflectedObjects)
                    {
                        if (item is INotifyPropertyChanged)
                            PropertyDescriptor.RemoveValueChanged(item, NotifyPropertyValueChanged);
                    }
                }
                // Setting the lists to null makes later validator checks treat the holder as
                // having no validators.
                this.m_ValidatorGetMethods = null;
                this.m_ValidatorSetMethods = null;
                this.m_Disposed = true;
                GC.SuppressFinalize(this);
            }
        }
        #endregion

    }
}
