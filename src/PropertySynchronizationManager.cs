using System.Collections.Generic;

namespace torneTec.Visualization.PropertyGrid
{
    /// <summary>
    /// Groups holders by synchronization key. A change of one holder refreshes the others of the
    /// same key.
    /// </summary>
    internal class PropertySynchronizationManager
    {
        private readonly Dictionary<string, List<BasePropertyHolder>> m_Keys = new Dictionary<string, List<BasePropertyHolder>>();

        /// <summary>
        /// Adds <paramref name="holder"/> to the set of <paramref name="key"/>. Duplicates are ignored.
        /// </summary>
        public void Add(string key, BasePropertyHolder holder)
        {
            List<BasePropertyHolder> holders;
            if (!m_Keys.TryGetValue(key, out holders))
            {
                holders = new List<BasePropertyHolder>();
                m_Keys.Add(key, holders);
            }
            if (!holders.Contains(holder))
                holders.Add(holder);
        }

        /// <summary>
        /// Removes <paramref name="holder"/> from the set of <paramref name="key"/>.
        /// </summary>
        public void Remove(string key, BasePropertyHolder holder)
        {
            List<BasePropertyHolder> holders;
            if (m_Keys.TryGetValue(key, out holders))
            {
                holders.Remove(holder);
                if (holders.Count == 0)
                    m_Keys.Remove(key);
            }
        }

        /// <summary>
        /// Tells every holder of <paramref name="key"/> except <paramref name="source"/> that its
        /// value may have changed.
        /// </summary>
        public void Synchronize(BasePropertyHolder source, string key)
        {
            List<BasePropertyHolder> holders;
            if (m_Keys.TryGetValue(key, out holders))
            {
                foreach (BasePropertyHolder holder in holders.ToArray())
                {
                    if (!ReferenceEquals(holder, source))
                        holder.OnPropertySynchronized();
                }
            }
        }
    }
}
