using System;
using System.Collections.Generic;

namespace torneTec.Visualization.PropertyGrid
{
    /// <summary>
    /// Maps the Guid of a dependency master to the holders whose read-only state depends on it.
    /// </summary>
    internal class DependencyBindingCollector
    {
        private readonly Dictionary<Guid, List<BasePropertyHolder>> m_Dependents = new Dictionary<Guid, List<BasePropertyHolder>>();

        /// <summary>
        /// Registers <paramref name="holder"/> as dependent of the master <paramref name="masterGuid"/>.
        /// </summary>
        public void RegisterProperty(Guid masterGuid, BasePropertyHolder holder)
        {
            List<BasePropertyHolder> dependents;
            if (!m_Dependents.TryGetValue(masterGuid, out dependents))
            {
                dependents = new List<BasePropertyHolder>();
                m_Dependents.Add(masterGuid, dependents);
            }
            if (!dependents.Contains(holder))
                dependents.Add(holder);
        }

        /// <summary>
        /// Removes <paramref name="holder"/> from the dependents of <paramref name="masterGuid"/>.
        /// Unknown Guids and holders are ignored.
        /// </summary>
        public void UnRegisterProperty(Guid masterGuid, BasePropertyHolder holder)
        {
            List<BasePropertyHolder> dependents;
            if (m_Dependents.TryGetValue(masterGuid, out dependents))
            {
                dependents.Remove(holder);
                if (dependents.Count == 0)
                    m_Dependents.Remove(masterGuid);
            }
        }

        /// <summary>
        /// Tells every dependent of <paramref name="masterGuid"/> that the master value changed,
        /// so it reads its value and read-only state again.
        /// </summary>
        public void Update(Guid masterGuid)
        {
            List<BasePropertyHolder> dependents;
            if (m_Dependents.TryGetValue(masterGuid, out dependents))
            {
                // A snapshot, because a handler may rebuild holders and change the list.
                foreach (BasePropertyHolder holder in dependents.ToArray())
                    holder.OnPropertySynchronized();
            }
        }
    }
}
