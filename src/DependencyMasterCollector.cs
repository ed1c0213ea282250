using System;
using System.Collections;
using System.Collections.Generic;

namespace torneTec.Visualization.PropertyGrid {
    /// <summary>
    /// Used for registering interested <c>PropertyContainer</c>'s.
    /// </summary>
    internal class DependencyMasterCollector : IEnumerable<PropertyContainer>, IDisposable {

        #region IEnumerable<PropertyContainer> Members

        /// <summary>
        /// Enumerates the live list, so adding or removing bindings during enumeration throws.
        /// </summary>
        public IEnumerator<PropertyContainer> GetEnumerator() {
            
            return m_Bindings.GetEnumerator();
        }

        private readonly List<PropertyContainer> m_Bindings = new List<PropertyContainer>();

        IEnumerator IEnumerable.GetEnumerator() {
            return GetEnumerator();
        }

        #endregion

        /// <summary>
        /// Provides access to an interested <c>PropertyContainer</c>.
        /// </summary>
        public PropertyContainer this[int index] {
            get { return m_Bindings[index]; }
        }

        /// <summary>
        /// Only empties the list; the registered containers are not disposed.
        /// </summary>
        public void Dispose() {
            m_Bindings.Clear();
        }

        /// <summary>
        /// Removes an interested instance from this collector.
        /// </summary>
        public void RemoveBinding(PropertyContainer property) {
            // Removes one occurrence; a container registered twice stays registered once.
            m_Bindings.Remove(property);
        }

        /// <summary>
        /// Registers a new dependencie.
        /// </summary>
        public void SetBinding(PropertyContainer property) {
            // Duplicates are not checked, so the same container can be added more than once.
            m_Bindings.Add(property);
        }
    }
}
