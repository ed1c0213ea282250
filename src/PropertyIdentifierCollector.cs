using System;
using System.Collections.Generic;

namespace torneTec.Visualization.PropertyGrid
{
    /// <summary>
    /// Collects the holders that carry a <see cref="PropertyIdentifierAttribute"/>, so other holders
    /// can find them by Guid once collecting has ended.
    /// </summary>
    internal class PropertyIdentifierCollector
    {
        private readonly List<BasePropertyHolder> m_Properties = new List<BasePropertyHolder>();

        /// <summary>
        /// Raised by <see cref="FireEndCollecting"/> after a set of holders has been built.
        /// </summary>
        public event EventHandler EndCollecting;

        /// <summary>
        /// Adds a holder under its <see cref="BasePropertyHolder.PropertyIdentifier"/>.
        /// </summary>
        public void AddProperty(BasePropertyHolder holder)
        {
            if (!m_Properties.Contains(holder))
                m_Properties.Add(holder);
        }

        /// <summary>
        /// Returns the first holder with the identifier <paramref name="guid"/>, or null.
        /// </summary>
        public BasePropertyHolder GetProperty(Guid guid)
        {
            foreach (BasePropertyHolder holder in m_Properties)
            {
                if (holder.PropertyIdentifier == guid)
                    return holder;
            }
            return null;
        }

        /// <summary>
        /// Returns the holder with the identifier <paramref name="guid"/> that edits exactly the
        /// objects <paramref name="reflectedObjects"/> (same order, same references), or null.
        /// </summary>
        public BasePropertyHolder GetLocalProperty(Guid guid, object[] reflectedObjects)
        {
            foreach (BasePropertyHolder holder in m_Properties)
            {
                if (holder.PropertyIdentifier == guid && IsSameObjects(holder.ReflectedObjects, reflectedObjects))
                    return holder;
            }
            return null;
        }

        /// <summary>
        /// Raises <see cref="EndCollecting"/>. Handlers may unsubscribe while it is raised.
        /// </summary>
        public void FireEndCollecting()
        {
            EventHandler handler = EndCollecting;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        private static bool IsSameObjects(object[] first, object[] second)
        {
            if (first == null || second == null || first.Length != second.Length)
                return false;
            for (int i = 0; i < first.Length; i++)
            {
                if (!ReferenceEquals(first[i], second[i]))
                    return false;
            }
            return true;
        }
    }
}
