//===================================== Using directives ==========================================
using System.Collections.Generic;

using System.Windows.Forms;

namespace torneTec.Visualization.PropertyGrid
{
	/// <summary>
	/// Base grid cell structure, containing information like the actual value of the
	/// underlying object, the actual property and the presentation of the value in the cell
	/// </summary>
    internal abstract class GridBaseExpandableItem : GridBaseItem, IGridExpandable
	{
		/// <summary>
		/// Indent per nesting level, in pixels.
		/// </summary>
		private int m_LeftBorderSize = 10;

		private List<GridBaseItem> m_Childs = new List<GridBaseItem>();
		private bool m_Expanded = false;
		private IGridExpandable m_Parent;
        private bool m_Visible = false;
        private bool flatStyle = false;
        private ExpandStateHolder m_ExpandStateHolder;	

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="core">Grid core instance</param>
        /// <param name="parent">Parent item</param>
        public GridBaseExpandableItem(Core core,
                                           IGridExpandable parent)
                                             :base(core,parent)
		{
			m_Parent = parent;
            if (parent != null)
            {
                // Child rows follow the parent's visibility; Dispose unsubscribes.
                parent.VisibleChanged += new VisibleChangedEventHandler(OnVisibleChanged);
            }
		}

		/// <summary>
		/// Method that might be used to clear up all information about childs
		/// </summary>
		public void ClearChilds()
		{
            m_Childs.Clear();
		}

        #region IGridExpandable Members

		/// <summary>
		/// The expand state holder
		/// </summary>
        public virtual ExpandStateHolder ExpandStateHolder  
		{
            get
            {
                return m_ExpandStateHolder;
            }
            set
            {
                m_ExpandStateHolder = value;
            }
		}

        /// <summary>
        /// Flat style child flag
        /// </summary>
        public bool FlatChildStyle
        {
            get { return flatStyle; }
            set { flatStyle = value; }
        }

        /// <summary>
        /// Child items collection
        /// </summary>
        public List<GridBaseItem> Childs
        {
            get { return m_Childs; }
        }

        /// <summary>
        /// Parent item
        /// </summary>
        public virtual IGridExpandable Parent
        {
            get { return m_Parent; }
        }

		/// <summary>
		/// Size of indention
		/// </summary>
		public int LeftBorderSize
		{
			get
			{
				return m_LeftBorderSize;
			}
			set
			{
				m_LeftBorderSize = value;
			}
        }

		public virtual bool IsExpanded
		{
			get
			{
				// A state holder replaces the local flag, and flat style beats both: flat children
				// always count as expanded.
				bool retVal = m_Expanded;
                if (this.ExpandStateHolder != null)
                {
                    // Reads the shared state with null as the key, while Expand and Collapse write
                    // it keyed by the first selected object.
                    retVal = this.ExpandStateHolder.GetExpandedState(null);
                }
				if (FlatChildStyle)
				{
					retVal = true; //means: always expanded
				}
				return retVal;
			}
		}


		#endregion

        /// <summary>
        /// OnKeyDownHandling
        /// </summary>
        /// <param name="e">event args</param>
        public override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (!e.Handled)
            {
                // Space toggles the row; the numpad minus and plus keys collapse or expand no
                // matter the current state.
                if ((IsExpanded && e.KeyCode == Keys.Space)
                    || e.KeyCode == Keys.Subtract)
                {
                    this.Collapse();
                    e.Handled = true;
                }
                else if ((!IsExpanded && e.KeyCode == Keys.Space)
                        || e.KeyCode == Keys.Add)
                {
                    this.Expand();
                    e.Handled = true;
                }
                else if (e.KeyCode == Keys.Multiply)
                {
                    Core.ExpandAllChilds(this);
                    e.Handled = true;
                }
            }
        }

		#region Expand and Collapse the underlying node
		/// <summary>
		/// Expand the items
		/// [Implementation of IGridExpandable]
		/// </summary>
		public virtual void Expand()
		{
            // stateChanges means "the state actually changes", so ExpandStateChanged fires only on a
            // real transition, while VisibleChanged fires every time.
            bool stateChanges = false;
            if (!m_Expanded)
            {
                stateChanges = true;
            }
           

			m_Expanded = true;
			m_Visible = true;
            if (this.ExpandStateHolder != null)
            {
                // Throws if no object is selected; the state is stored only for the first one.
                this.ExpandStateHolder.SetExpandedState(this.Core.SelectedObjects[0], true);
            }
            if (ExpandStateChanged != null)
			{
                if (stateChanges)
                {
                    ExpandStateChanged(this, new ExpandStateChangedEventArgs(true));
                }
			}
			//also make all child items visible
            if (VisibleChanged != null)
            {
                VisibleChanged(this, new VisibleChangeEventArgs(true));
            }
			// in addition to update extender
            Core.UpdateExtent();
            Core.UpdateScrollPosition();
        }

        /// <summary>
        /// Collapse the items
        /// [Implementation of IGridExpandable]
        /// </summary>
        public virtual void Collapse()
		{
            // Same order as Expand: local flags, shared state, then events, then scroll update.
            bool stateChanges = false;
            if (m_Expanded)
            {
                stateChanges = true;
            }
            m_Expanded = false;
            m_Visible = false;
            if (this.ExpandStateHolder != null)
            {
                this.ExpandStateHolder.SetExpandedState(this.Core.SelectedObjects[0], false);
            }
            if (ExpandStateChanged != null)
            {
                if (stateChanges)
                {
                    ExpandStateChanged(this, new ExpandStateChangedEventArgs(false));
                }
            }
			//also make all child items invisible
            if (VisibleChanged != null)
            {
                VisibleChanged(this, new VisibleChangeEventArgs(false));
            }
			//in addition to update extender
            Core.UpdateExtent();
            Core.UpdateScrollPosition();
        }
		#endregion

        /// <summary>
        /// Visible flag
        /// </summary>
        public bool Visible
		{
			get
			{
				return m_Visible;
			}
            set
            {
                m_Visible = value;
            }
		}
        /// <summary>
        /// [Implementation of IGridExpandable]
        /// OnVisibleChanged callback
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">event arguments</param>
        public virtual void OnVisibleChanged(object sender,VisibleChangeEventArgs e)
		{
			//sync own visible flag to the parent's visible flag

            if (e.IsVisible)
            {
                m_Visible = true;
            }
            else
            {
                m_Visible = false;
            }

            // A collapsed row passes on only hiding, so its children stay hidden when it is shown.
            if (VisibleChanged != null && (IsExpanded || !e.IsVisible))
			{
                // The original sender is passed on, so grandchildren see the row that was
                // expanded, not their direct parent.
                VisibleChanged(sender, e);
			}
		}


        public event VisibleChangedEventHandler VisibleChanged;
        public event ExpandStateChangedEventHandler ExpandStateChanged;
        #region IGridExpandable Members

        /// <summary>
        /// Method that should be overridden for update purposes
        /// </summary>
        public abstract void Update();

        #endregion
        /// <summary>
        /// Dispose() method
        /// </summary>
        public override void Dispose()
        {
            if (Parent != null)
            {
                // A new delegate for the same target and method still removes the original
                // subscription.
                Parent.VisibleChanged -= new VisibleChangedEventHandler(OnVisibleChanged);
            }
            foreach (GridBaseItem item in Childs)
            {
                // Children are disposed before the base, while the list is still filled.
                item.Dispose();
            }
            base.Dispose();
        }
    }
}
