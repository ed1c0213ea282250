using System;

namespace torneTec.Visualization.PropertyGrid
{
    /// <summary>
    /// One dependency rule of a property: either the Guid of a dependency master whose value must
    /// equal <see cref="Value"/>, or (with <see cref="Guid.Empty"/>) the name of a public property
    /// of the reflected object whose value must equal <see cref="Value"/>.
    /// </summary>
    internal class DependencyBindingElement
    {
        private readonly Guid m_Guid;
        private readonly object m_Value;
        private readonly string m_PropertyName;

        /// <summary>
        /// Initializes a new instance of the <see cref="DependencyBindingElement"/> class.
        /// </summary>
        /// <param name="guid">The Guid of the dependency master, or <see cref="Guid.Empty"/>.</param>
        /// <param name="value">The value the master or the named property must have.</param>
        /// <param name="propertyName">The name of the referenced property, or null.</param>
        public DependencyBindingElement(Guid guid, object value, string propertyName)
        {
            m_Guid = guid;
            m_Value = value;
            m_PropertyName = propertyName;
        }

        /// <summary>
        /// Gets the Guid of the dependency master.
        /// </summary>
        public Guid Guid
        {
            get { return m_Guid; }
        }

        /// <summary>
        /// Gets the value that keeps the dependent property editable.
        /// </summary>
        public object Value
        {
            get { return m_Value; }
        }

        /// <summary>
        /// Gets the name of the referenced property of the reflected object.
        /// </summary>
        public string PropertyName
        {
            get { return m_PropertyName; }
        }
    }
}
