using System;
using System.ComponentModel;

namespace torneTec.Visualization.PropertyGrid
{
    /// <summary>
    /// Descriptor context handed to type converters: the edited object and its property.
    /// </summary>
    internal class TypeDescriptorContext : ITypeDescriptorContext
    {
        private IContainer m_Container;
        private PropertyDescriptor m_PropertyDescriptor;
        private object m_Instance;

        /// <summary>
        /// Initializes a new instance of the <see cref="TypeDescriptorContext"/> class.
        /// </summary>
        /// <param name="container">The container, or null.</param>
        /// <param name="propertyDescriptor">The descriptor of the property being converted.</param>
        /// <param name="instance">The object that owns the property.</param>
        public TypeDescriptorContext(IContainer container, PropertyDescriptor propertyDescriptor, object instance)
        {
            m_Container = container;
            m_PropertyDescriptor = propertyDescriptor;
            m_Instance = instance;
        }

        /// <summary>
        /// Gets the container.
        /// </summary>
        public IContainer Container
        {
            get { return m_Container; }
        }

        /// <summary>
        /// Gets the object that owns the property.
        /// </summary>
        public object Instance
        {
            get { return m_Instance; }
        }

        /// <summary>
        /// Gets the descriptor of the property.
        /// </summary>
        public PropertyDescriptor PropertyDescriptor
        {
            get { return m_PropertyDescriptor; }
        }

        /// <summary>
        /// Changes are always allowed.
        /// </summary>
        public bool OnComponentChanging()
        {
            return true;
        }

        /// <summary>
        /// Nothing listens for component changes.
        /// </summary>
        public void OnComponentChanged()
        {
        }

        /// <summary>
        /// Services come from the container when it offers them.
        /// </summary>
        public object GetService(Type serviceType)
        {
            IServiceProvider provider = m_Container as IServiceProvider;
            return provider != null ? provider.GetService(serviceType) : null;
        }
    }
}
