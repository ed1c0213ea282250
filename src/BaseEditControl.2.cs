using System.Windows.Forms;

namespace torneTec.Visualization.PropertyGrid
{
    /// <summary>
    /// Base panel for editors hosted in a cell; the copy, paste, reset and write hooks do nothing
    /// until overridden.
    /// </summary>
    internal class BaseEditControl : Panel, IGridCellEditingControlCopyPasteProvider
    {
        private bool m_EditControlHasFocus = false;
        private Core m_Core;
        private PropertyHolder m_PropertyHolder;

        // Methods

        public BaseEditControl(Core core, BasePropertyHolder holder)
        {
            this.m_Core = core;
            // Only a full PropertyHolder is kept; other holder types leave PropertyHolder null, so
            // subclasses must check it.
            if (holder is PropertyHolder)
            {
                this.m_PropertyHolder = holder as PropertyHolder;
            }
        }

        public virtual void AddToContextMenu(ContextMenuStrip contextMenu)
        {
        }

        public virtual void ClearValue()
        {
        }

        public virtual void CopyAll()
        {
        }

        public virtual void CutAll()
        {
        }

        public virtual void FocusedEditControl()
        {
            this.Focus();
        }

        public virtual void PasteAll()
        {
        }

        public virtual void ResetValue()
        {
        }

        public virtual void WriteValue()
        {
        }

        // Properties

        public virtual bool EditControlHasFocus
        {
            get
            {
                // True when this panel or any child control has focus.
                return (this.ContainsFocus);
            }
        }

        protected Core Core
        {
            get
            {
                return this.m_Core;
            }
        }

        protected PropertyHolder PropertyHolder
        {
            get
            {
                return this.m_PropertyHolder;
            }
        }
    }
}
