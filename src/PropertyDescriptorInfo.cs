using System.ComponentModel;

namespace torneTec.Visualization.PropertyGrid
{
    /// <summary>
    /// A property shared by several objects: the first object's descriptor and one descriptor per
    /// object.
    /// </summary>
    internal class PropertyDescriptorInfo
    {
        private PropertyDescriptor m_PropertyDescriptor;
        private PropertyDescriptor[] m_PropertyDescriptors;

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyDescriptorInfo"/> class.
        /// </summary>
        /// <param name="propertyDescriptors">One descriptor per object; the first is the main one.</param>
        public PropertyDescriptorInfo(PropertyDescriptor[] propertyDescriptors)
        {
            m_PropertyDescriptors = propertyDescriptors;
            m_PropertyDescriptor = propertyDescriptors[0];
        }

        /// <summary>
        /// Gets the descriptor of the first object.
        /// </summary>
        public PropertyDescriptor PropertyDescriptor
        {
            get { return m_PropertyDescriptor; }
        }

        /// <summary>
        /// Gets the descriptors, one per object.
        /// </summary>
        public PropertyDescriptor[] PropertyDescriptors
        {
            get { return m_PropertyDescriptors; }
        }
    }
}
