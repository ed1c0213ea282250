using System;
using System.Globalization;

namespace torneTec.Visualization.PropertyGrid
{
    /// <summary>
    /// Step sizes and bounds of a spin button, as given by a <see cref="SpinButtonIncrementAttribute"/>.
    /// A value is a constant, or is read from another property (a referenced holder), or is not
    /// set. Referenced holders are assigned once the identifier collector has collected them;
    /// until then, and while a referenced value is null or mixed, the info is dirty.
    /// </summary>
    internal class IncrementInfo : IDisposable
    {
        private SpinButtonIncrementAttribute m_SpinButtonIncrementAttribute;
        private BasePropertyHolder m_MinProperty;
        private BasePropertyHolder m_MaxProperty;
        private BasePropertyHolder m_LowerBoundsProperty;
        private BasePropertyHolder m_UpperBoundsProperty;
        private bool m_LastDirtyState;

        /// <summary>
        /// Raised when <see cref="IsDirty"/> changes.
        /// </summary>
        public event DirtyStateEventHandler DirtyStateChange;

        /// <summary>
        /// Raised when a referenced holder is assigned or its value changes.
        /// </summary>
        public event IncrementInfoEventHandler IncrementInfoChanged;

        /// <summary>
        /// Initializes a new instance of the <see cref="IncrementInfo"/> class.
        /// </summary>
        /// <param name="attribute">The attribute that describes the values.</param>
        public IncrementInfo(SpinButtonIncrementAttribute attribute)
        {
            m_SpinButtonIncrementAttribute = attribute;
            m_LastDirtyState = IsDirty;
        }

        /// <summary>
        /// Gets the attribute that describes the values.
        /// </summary>
        public SpinButtonIncrementAttribute SpinButtonIncrementAttribute
        {
            get { return m_SpinButtonIncrementAttribute; }
        }

        /// <summary>
        /// Gets a value indicating whether a value is read from another property.
        /// </summary>
        public bool RequierePropertyToInvoke
        {
            get
            {
                return m_SpinButtonIncrementAttribute.Min.Type == IncrementProviderType.PropertyReference ||
                    m_SpinButtonIncrementAttribute.Max.Type == IncrementProviderType.PropertyReference ||
                    m_SpinButtonIncrementAttribute.LowerBounds.Type == IncrementProviderType.PropertyReference ||
                    m_SpinButtonIncrementAttribute.UpperBounds.Type == IncrementProviderType.PropertyReference;
            }
        }

        #region Referenced holders

        /// <summary>
        /// Gets or sets the holder the smallest step is read from.
        /// </summary>
        public BasePropertyHolder MinProperty
        {
            get { return m_MinProperty; }
            set
            {
                Unsubscribe();
                m_MinProperty = value;
                OnReferenceChanged();
            }
        }

        /// <summary>
        /// Gets or sets the holder the largest step is read from.
        /// </summary>
        public BasePropertyHolder MaxProperty
        {
            get { return m_MaxProperty; }
            set
            {
                Unsubscribe();
                m_MaxProperty = value;
                OnReferenceChanged();
            }
        }

        /// <summary>
        /// Gets or sets the holder the lower bound is read from.
        /// </summary>
        public BasePropertyHolder LowerBoundsProperty
        {
            get { return m_LowerBoundsProperty; }
            set
            {
                Unsubscribe();
                m_LowerBoundsProperty = value;
                OnReferenceChanged();
            }
        }

        /// <summary>
        /// Gets or sets the holder the upper bound is read from.
        /// </summary>
        public BasePropertyHolder UpperBoundsProperty
        {
            get { return m_UpperBoundsProperty; }
            set
            {
                Unsubscribe();
                m_UpperBoundsProperty = value;
                OnReferenceChanged();
            }
        }

        #endregion

        #region Values

        /// <summary>
        /// Gets the smallest step as boxed double, or null when not set or not available.
        /// </summary>
        public object Min
        {
            get { return GetValue(m_SpinButtonIncrementAttribute.Min.Type, m_SpinButtonIncrementAttribute.Min.Value, m_MinProperty); }
        }

        /// <summary>
        /// Gets the largest step as boxed double, or null when not set or not available.
        /// </summary>
        public object Max
        {
            get { return GetValue(m_SpinButtonIncrementAttribute.Max.Type, m_SpinButtonIncrementAttribute.Max.Value, m_MaxProperty); }
        }

        /// <summary>
        /// Gets the lower bound as boxed double, or null when not set or not available.
        /// </summary>
        public object LowerBounds
        {
            get { return GetValue(m_SpinButtonIncrementAttribute.LowerBounds.Type, m_SpinButtonIncrementAttribute.LowerBounds.Value, m_LowerBoundsProperty); }
        }

        /// <summary>
        /// Gets the upper bound as boxed double, or null when not set or not available.
        /// </summary>
        public object UpperBounds
        {
            get { return GetValue(m_SpinButtonIncrementAttribute.UpperBounds.Type, m_SpinButtonIncrementAttribute.UpperBounds.Value, m_UpperBoundsProperty); }
        }

        /// <summary>
        /// Gets a value indicating whether a referenced value is not available: its holder is not
        /// assigned yet, or its value is null or differs between the edited objects.
        /// </summary>
        public bool IsDirty
        {
            get
            {
                return IsDirtyReference(m_SpinButtonIncrementAttribute.Min.Type, m_MinProperty) ||
                    IsDirtyReference(m_SpinButtonIncrementAttribute.Max.Type, m_MaxProperty) ||
                    IsDirtyReference(m_SpinButtonIncrementAttribute.LowerBounds.Type, m_LowerBoundsProperty) ||
                    IsDirtyReference(m_SpinButtonIncrementAttribute.UpperBounds.Type, m_UpperBoundsProperty);
            }
        }

        #endregion

        /// <summary>
        /// Detaches from the referenced holders.
        /// </summary>
        public void Dispose()
        {
            Unsubscribe();
            m_MinProperty = null;
            m_MaxProperty = null;
            m_LowerBoundsProperty = null;
            m_UpperBoundsProperty = null;
            DirtyStateChange = null;
            IncrementInfoChanged = null;
        }

        private static object GetValue(IncrementProviderType type, double constant, BasePropertyHolder holder)
        {
            switch (type)
            {
                case IncrementProviderType.Constant:
                    return constant;
                case IncrementProviderType.PropertyReference:
                    return holder != null ? ToDouble(holder.Value) : null;
                default:
                    return null;
            }
        }

        private static bool IsDirtyReference(IncrementProviderType type, BasePropertyHolder holder)
        {
            return type == IncrementProviderType.PropertyReference && (holder == null || ToDouble(holder.Value) == null);
        }

        private static object ToDouble(object value)
        {
            if (value is IConvertible && !(value is string))
            {
                try
                {
                    return Convert.ToDouble(value, CultureInfo.InvariantCulture);
                }
                catch (InvalidCastException)
                {
                }
            }
            return null;
        }

        /// <summary>
        /// Subscribes once to each distinct referenced holder, then reports the change.
        /// </summary>
        private void OnReferenceChanged()
        {
            BasePropertyHolder[] holders = new BasePropertyHolder[] { m_MinProperty, m_MaxProperty, m_LowerBoundsProperty, m_UpperBoundsProperty };
            for (int i = 0; i < holders.Length; i++)
            {
                if (holders[i] != null && Array.IndexOf(holders, holders[i]) == i)
                    holders[i].PropertyValueChanged += ReferencedHolder_PropertyValueChanged;
            }
            ReferencedHolder_PropertyValueChanged(this, EventArgs.Empty);
        }

        private void Unsubscribe()
        {
            // Removing a handler that is not attached does nothing, so each holder is detached
            // whether it was subscribed through one field or several.
            if (m_MinProperty != null)
                m_MinProperty.PropertyValueChanged -= ReferencedHolder_PropertyValueChanged;
            if (m_MaxProperty != null)
                m_MaxProperty.PropertyValueChanged -= ReferencedHolder_PropertyValueChanged;
            if (m_LowerBoundsProperty != null)
                m_LowerBoundsProperty.PropertyValueChanged -= ReferencedHolder_PropertyValueChanged;
            if (m_UpperBoundsProperty != null)
                m_UpperBoundsProperty.PropertyValueChanged -= ReferencedHolder_PropertyValueChanged;
        }

        private void ReferencedHolder_PropertyValueChanged(object sender, EventArgs e)
        {
            bool isDirty = IsDirty;
            if (isDirty != m_LastDirtyState)
            {
                m_LastDirtyState = isDirty;
                if (DirtyStateChange != null)
                    DirtyStateChange(this, new DirtyStateEventArgs(isDirty));
            }
            if (IncrementInfoChanged != null)
                IncrementInfoChanged(this, new IncrementInfoEventArgs());
        }
    }
}
