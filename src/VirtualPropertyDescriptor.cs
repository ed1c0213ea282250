using System;
using System.ComponentModel;

namespace torneTec.Visualization.PropertyGrid
{
    /// <summary>
    /// Descriptor whose "property" is the component itself: a table holder reflects the list
    /// objects and reads each list through it. Name and attributes come from the wrapped
    /// descriptor; writing is not possible.
    /// </summary>
    internal class VirtualPropertyDescriptor : PropertyDescriptor
    {
        private Type m_PropertyType;
        private PropertyDescriptor m_Inner;

        /// <summary>
        /// Initializes a new instance of the <see cref="VirtualPropertyDescriptor"/> class.
        /// </summary>
        /// <param name="propertyType">The type reported as property type.</param>
        /// <param name="inner">The descriptor of the property that holds the component.</param>
        public VirtualPropertyDescriptor(Type propertyType, PropertyDescriptor inner)
            : base(inner)
        {
            m_PropertyType = propertyType;
            m_Inner = inner;
        }

        public override Type ComponentType
        {
            get { return m_Inner.ComponentType; }
        }

        public override bool IsReadOnly
        {
            get { return m_Inner.IsReadOnly; }
        }

        public override Type PropertyType
        {
            get { return m_PropertyType; }
        }

        public override bool CanResetValue(object component)
        {
            return false;
        }

        /// <summary>
        /// Returns the component itself.
        /// </summary>
        public override object GetValue(object component)
        {
            return component;
        }

        public override void ResetValue(object component)
        {
        }

        /// <summary>
        /// The component cannot replace itself, so nothing is written.
        /// </summary>
        public override void SetValue(object component, object value)
        {
        }

        public override bool ShouldSerializeValue(object component)
        {
            return false;
        }
    }
}
