using System;
using System.Collections;
using System.Collections.Generic;

namespace torneTec.Visualization.PropertyGrid {
    /// <summary>
    /// Used for registering interested <c>BasePropertyHolder</c>'s.
    /// </summary>
    internal class DependencyMasterCollector : IEnumerable<BasePropertyHolder>, IDisposable {

        #region IEnumerable<BasePropertyHolder> Members

        /// <summary>
        /// Enumerates the live list, so adding or removing bindings during enumeration throws.
        /// </summary>
        public IEnumerator<BasePropertyHolder> GetEnumerator() {
            
            return m_Bindings.GetEnumerator();
        }

        private readonly List<BasePropertyHolder> m_Bindings = new List<BasePropertyHolder>();

        IEnumerator IEnumerable.GetEnumerator() {
            return GetEnumerator();
        }

        #endregion

        /// <summary>
        /// Provides access to an interested <c>BasePropertyHolder</c>.
        /// </summary>
        public BasePropertyHolder this[int index] {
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
        public void RemoveBinding(BasePropertyHolder property) {
            // Removes one occurrence; a container registered twice stays registered once.
            m_Bindings.Remove(property);
        }

        /// <summary>
        /// Registers a new dependencie.
        /// </summary>
        public void SetBinding(BasePropertyHolder property) {
            // Duplicates are not checked, so the same container can be added more than once.
            m_Bindings.Add(property);
        }
    }
}
