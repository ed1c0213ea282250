/*
 * Keeps an ordered list of categories that can be looked up by name, and links them into a chain
 * through PrevSibling and NextSibling so neighbours can be reached without the list. Add appends
 * an item and links it to the current last one. Sort reorders the list by the categories' own
 * comparison and rebuilds the whole chain. The string indexer falls back to a misc category that
 * it creates and adds on the first miss, so a lookup can grow the collection. Remove only takes
 * the item out of the list; sibling links are rebuilt only by Sort.
 */
using System;
using System.Collections.Generic;
using torneTec.Visualization.PropertyGrid.Properties;

namespace torneTec.Visualization.PropertyGrid
{
	internal class CategoryCollection : ICollection<Category>
	{
        #region members

        /// <summary>
        /// List order is the sibling order.
        /// </summary>
        private List<Category> m_Categories = new List<Category>();
        /// <summary>
        /// Handed to the misc category that the name indexer creates on demand.
        /// </summary>
        private Core m_Core;

        #endregion
     
        #region constructor

        public CategoryCollection(Core core)
		{
            m_Core = core;
		}

        #endregion

        #region private members

        /// <summary>
        /// Linear search using exact string equality. It returns the first match, or null when no
        /// category has that name.
        /// </summary>
        private Category TryGetCategory(string name)
        {
            Category result = null;

            foreach (Category cate in m_Categories)
            {
                if (cate.Name == name)
                {
                    result = cate;
                    break;
                }
            }

            return result;
        }


        #endregion

        #region properties

        /// <summary>
        /// An unknown name returns the misc category instead of null. For example, this["Layout"]
        /// with no such category returns misc and appends it the first time this happens.
        /// </summary>
        public Category this[string name]
        {
            get 
            { 
                foreach (Category cate in m_Categories)
                {
                    if (cate.Name == name)
                        return cate;
                }

                // if no category found get or create the default category
                Category miscCate = TryGetCategory(Resources.CATEGORY_DISPLAYNAME_MISC);
                if (miscCate == null)
                {
                    miscCate = new Category(Resources.CATEGORY_DISPLAYNAME_MISC, this.m_Core);
                    
                    // default category has no sort keyword it will be sorted on the last last place
                    this.Add(miscCate);
                }

                return miscCate;
            }
        }

        /// <summary>
        /// Plain list access, so an index out of range throws as List&lt;T&gt; does.
        /// </summary>
        public Category this[int index]
        {
            get { return m_Categories[index]; }
        }
        
        #endregion

        #region methods

        /// <summary>
        /// Names are unique. A second item with an existing name is dropped, but its SortOrder is
        /// copied over if the existing entry has none.
        /// </summary>
        public void Add(Category item)
        {
            Category existing = TryGetCategory(item.Name);

            if (existing == null)
            {
              
                // The new item is linked to the current last item before it is appended, which
                // keeps the chain in list order.
                if (m_Categories.Count > 0)
                {
                    m_Categories[m_Categories.Count - 1].NextSibling = item;
                    item.PrevSibling = m_Categories[m_Categories.Count - 1];
                }

                m_Categories.Add(item);
            }
            else
            {
                if (existing.SortOrder.HasValue == false)
                    existing.SortOrder = item.SortOrder;
            }
        }

        public void Clear()
        {
            // Each category clears its children before the list is emptied.
            foreach (Category cate in m_Categories)
			{
			    cate.ClearChilds();
			}

            m_Categories.Clear();
        }

        public bool Contains(Category item)
        {
            return m_Categories.Contains(item); 
        }

        public void CopyTo(Category[] array, int arrayIndex)
        {
            m_Categories.CopyTo(array,arrayIndex);
        }

        public int Count
        {
            get { return m_Categories.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// Neighbours of the removed item keep their links to it until the next Sort.
        /// </summary>
        public bool Remove(Category item)
        {
            return m_Categories.Remove(item);
        }

        public void Sort()
        {
            // Uses Category's own comparison for the order.
            m_Categories.Sort();

            // now build the sibling list for the categories.

            if (m_Categories.Count > 0)
            {
                // Both ends are set to null so the chain terminates. For A, B, C: A.Prev is null,
                // A and B link to each other, B and C link to each other, and C.Next is null.
                m_Categories[0].PrevSibling = null;
                for (int i = 1; i < m_Categories.Count; i++)
                {
                    m_Categories[i - 1].NextSibling = m_Categories[i];
                    m_Categories[i].PrevSibling = m_Categories[i - 1];
                }

                m_Categories[m_Categories.Count - 1].NextSibling = null;
            }
        }


        #endregion

        #region IEnumerator<Category> Members

        public IEnumerator<Category> GetEnumerator()
        {
            return m_Categories.GetEnumerator();
        }

        #endregion

        #region IEnumerable<Category> Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return m_Categories.GetEnumerator();
        }

        #endregion
    }
}
