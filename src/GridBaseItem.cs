/*
 * Base for the grid's drawable items. It keeps an item's rectangle, selection flag, background
 * colour, owning item and previous/next sibling links, and supplies default hit testing, click
 * raising and empty input handlers for subclasses to override. Items that implement
 * ISupportPropertyAccess compare and hash by their property, so two item objects for the same
 * property count as equal in collections. Tooltips go through the grid's XGridToolTip, which shows
 * the text after its delay only if it is still the latest request.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace torneTec.Visualization.PropertyGrid
{
    internal abstract class GridBaseItem : IGridItem, IDisposable
    {
        private Color m_BackgroundColor = SystemColors.Window;
        private bool m_IsSelected;
        private Rectangle m_Bounds;
        private Core m_Core;
        private IGridItem m_NextSibling;
        private IGridItem m_PrevSibling;
        private IGridItem m_OwningItem;

        public event EventHandler Click;

        public GridBaseItem(Core core, IGridExpandable owningItem)
        {
            m_Core = core;
            // An owner that does not implement IGridItem is stored as null.
            m_OwningItem = owningItem as IGridItem;
        }

        public void SetToolTip(string text)
        {
            // Anchors the tooltip at the item's left edge, one cell height below its top, which
            // places it under the row. For example, Bounds at (10, 40) with CellHeight 18 gives
            // (10, 58).
            this.Core.ToolTip.SetToolTip(Core, text, new System.Drawing.Point(this.Bounds.X, this.Bounds.Y + this.Core.CellHeight));
        }

        public override bool Equals(object obj)
        {
            // Starts from reference equality. The property comparison replaces it only when both
            // sides expose a property, so a property item never equals a plain item.
            bool result = base.Equals(obj);
            GridBaseItem item = obj as GridBaseItem;
            if (item != null)
            {
                ISupportPropertyAccess otherAccess = item as ISupportPropertyAccess;
                ISupportPropertyAccess ownAccess = this as ISupportPropertyAccess;
                if((otherAccess != null) && (ownAccess != null))
                    result = (otherAccess.Property.Equals(ownAccess.Property));
            }
            return result;
        }

        /// <summary>
        /// Items exposing a property hash by that property, as Equals compares them by it; other
        /// items keep the reference hash.
        /// </summary>
        public override int GetHashCode()
        {
            ISupportPropertyAccess access = this as ISupportPropertyAccess;
            if ((access != null) && (access.Property != null))
                return access.Property.GetHashCode();
            return base.GetHashCode();
        }

        public virtual Color BackgroundColor
        {
            get
            {
                return m_BackgroundColor;
            }
            set
            {
                m_BackgroundColor = value;
            }
        }

        public IGridItem OwningItem
        {
            get
            {
                return m_OwningItem;
            }
            set
            {
                m_OwningItem = value;
            }
        }

        public Core Core
        {
            get
            {
                return m_Core;
            }
        }

        public virtual bool IsSelected
        {
            get
            {
                return m_IsSelected;
            }
            set
            {
                m_IsSelected = value;
            }
        }

        public virtual Rectangle Bounds
        {
            get
            {
                return m_Bounds;
            }
            set
            {
                m_Bounds = value;
            }
        }

        public virtual IGridItem QueryHitPoint(int x, int y)
        {
            IGridItem ret = null;
            // Returns this item when the point lies inside Bounds and null otherwise; overrides
            // can search nested items.
            if (Bounds.Contains(x, y) == true)
            {
                ret = this;
            }
            return ret;
        }

        public virtual void OnMouseClick(MouseEventArgs e)
        {
            // Click is raised only from here, with the mouse arguments passed as the event args.
            if (Click != null)
            {
                Click(this, e);
            }
        }

        public virtual IGridItem PrevSibling
        {
            get
            {
                return m_PrevSibling;
            }
            set
            {
                m_PrevSibling = value;
            }
        }

        public virtual IGridItem NextSibling
        {
            get
            {
                return m_NextSibling;
            }
            set
            {
                m_NextSibling = value;
            }
        }

        public virtual void OnMouseUp(MouseEventArgs e)
        {
        }

        public virtual void OnMouseDown(MouseEventArgs e)
        {
        }

        public virtual void OnMouseEnter(EventArgs e)
        {
        }

        public virtual void OnMouseLeave(EventArgs e)
        {
        }

        public virtual void OnMouseMove(MouseEventArgs e)
        {
        }

        public virtual void OnKeyUp(KeyEventArgs e)
        {
        }

        public virtual void OnKeyDown(KeyEventArgs e)
        {
        }

        public virtual void OnKeyPress(KeyPressEventArgs e)
        {
        }

        public virtual void Dispose()
        {
        }

        public virtual void OnMouseDoubleClick(MouseEventArgs e)
        {
        }

        public abstract void Draw(PaintEventArgs e);


        /// <summary>
        /// No context menu by default; the out variant also reports Point.Empty as the position.
        /// </summary>
        public virtual ContextMenuStrip GetContexteMenu(Point p)
        {
            return null;
        }

        public virtual ContextMenuStrip GetContexteMenuAndPosition(out Point p)
        {
            p = Point.Empty;
            return null;
        }
    }
}
