/*
 * Draws a collapsible category in a property grid: a header row of Core.CellHeight, with its child
 * items stacked below while it is expanded. Setting Bounds lays the children out from top to
 * bottom and grows the category's height to cover them. Draw and QueryHitPoint then depend on
 * those child bounds. The expanded state is read per first selected object from ExpandStateHolder,
 * and a click on the glyph or a double click on the header toggles it. CompareTo orders categories
 * by quick access, then SortOrder, then name, and DirtyStateEventArgs carries a single settable
 * dirty flag as event data.
 */
using System.Drawing;
using System.Windows.Forms;

namespace torneTec.Visualization.PropertyGrid
{
    /// <summary>
    /// Event data that carries a dirty flag, exposed as IsDirty.
    /// </summary>
    internal class DirtyStateEventArgs : System.EventArgs
    {
        private bool m_IsDirty;
        public bool IsDirty
        {
            get
            {
                return m_IsDirty;
            }
            set
            {
                m_IsDirty = value;
            }
        }

        public DirtyStateEventArgs(bool isDirty)
        {
            m_IsDirty = isDirty;
        }

    }
    internal class Category : GridBaseExpandableItem, System.IComparable
    {

        private string m_Name;
        private StringFormat m_StringFormat;
        /// <summary>
        /// When true, SortOrder reports int.MaxValue, and CompareTo puts this category ahead of any
        /// category that is not quick access.
        /// </summary>
        private bool m_IsQuickAccess;
        private Core m_Core = null;
        /// <summary>
        /// Null means no explicit order; CompareTo sorts null after positive values but ahead of
        /// zero or negative ones.
        /// </summary>
        private int? m_SortOrder = null;

        /// <summary>
        /// Text is vertically centred and never wrapped. Parent is not taken from the constructor
        /// but is overridden to return Core.RootItem.
        /// </summary>
        public Category(string name, Core core) : base(core, null)
        {
            m_Core = core;
            m_Name = name;
            m_StringFormat = new StringFormat();
            m_StringFormat.LineAlignment = StringAlignment.Center;
            m_StringFormat.FormatFlags = StringFormatFlags.NoWrap;
        }

        public string Name
        {
            get
            {
                return m_Name;
            }
        }

        #region IExpandable Members

        public override IGridExpandable Parent
        {
            get
            {
                return Core.RootItem;
            }
        }

        public override bool IsExpanded
        {
            get
            {
                // Only the first selected object's state counts, so Core.SelectedObjects must hold
                // at least one element whenever a holder is present. Without an ExpandStateHolder
                // the category always counts as collapsed.
                return ExpandStateHolder != null && ExpandStateHolder.GetExpandedState(Core.SelectedObjects[0]);
            }
        }

        #endregion

        #region IGridItem Member

        public override void Draw(PaintEventArgs e)
        {
            Rectangle clip = e.ClipRectangle;

            // Bounds covers the header plus all expanded children, as set by the Bounds setter, so
            // one intersection test decides the whole subtree.
            if (clip.IntersectsWith(Bounds))
            {
                // The background is inset one pixel on the left, top and right. For Bounds X=0,
                // Width=200 and CellHeight 20 it fills X=1, Y+1, Width 198, Height 19.
                Rectangle r = Bounds;
                r.Height = Core.CellHeight;
                r.Y += 1;
                r.X += 1;
                r.Width -= 2;
                r.Height -= 1;

                XGridRenderer.DrawCategoryBackground(e.Graphics, r, IsSelected,IsExpanded);

                // The text starts 17 pixels in, past the 10-pixel glyph that OnMouseDown locates
                // at X+6 to X+16.
                Rectangle textBondary = Bounds;
                textBondary.X += 17;
                textBondary.Width -= 17;
                textBondary.Height = Core.CellHeight;
                if (Core.IsActive)
                {
                    e.Graphics.DrawString(Name, Core.Font, SystemBrushes.ControlText, textBondary, m_StringFormat);
                }
                else
                {
                    e.Graphics.DrawString(Name, Core.Font, SystemBrushes.GrayText, textBondary, m_StringFormat);
                }

                // Draw child.
                if (IsExpanded && Childs.Count != 0)
                {
                    foreach (GridBaseItem child in Childs)
                    {
                        child.Draw(e);
                    }
                }
                // The outline spans the whole category, children included. The left border strip
                // below the header is LeftBorderSize-2 wide and starts one pixel in, inside the
                // indent the Bounds setter gives the children.
                e.Graphics.DrawRectangle(SystemPens.ActiveBorder, new Rectangle(Bounds.X, Bounds.Y, Bounds.Width - 1, Bounds.Height));
                Rectangle borderBounds = Bounds;
                borderBounds.Width = LeftBorderSize - 2;
                borderBounds.Height -= Core.CellHeight;
                borderBounds.Y += Core.CellHeight;
                borderBounds.X += 1;
                XGridRenderer.DrawLeftBorder(e.Graphics, borderBounds);

            }
        }

        /// <summary>
        /// Returns the deepest hit: the first expanded child that claims the point, otherwise this
        /// category for any point inside Bounds, or null outside it.
        /// </summary>
        public override IGridItem QueryHitPoint(int x, int y)
        {
            IGridItem item = null;
            
            if (Bounds.Contains(x, y))
            {
                item = this;
                if (IsExpanded)
                {
                    foreach (GridBaseItem child in Childs)
                    {
                        IGridItem hit = child.QueryHitPoint(x, y);
                        if (hit != null)
                        {
                            item = hit;
                            break;
                        }
                    }
                }
            }
            return item;
        }

        /// <summary>
        /// Non-quick-access categories with a larger SortOrder come first, then names decide. A
        /// null SortOrder on this side returns 1 against another's 5, so it goes after, but returns
        /// -1 against 0, so it goes before. Two nulls fall through to the name comparison.
        /// </summary>
        public int CompareTo(object obj)
        {
            // When both categories are quick access, both report a SortOrder of int.MaxValue,
            // so the name decides.
            var cat = (Category)obj;
            if (IsQuickAccess && !cat.IsQuickAccess)
            {
                return -1;
            }
            if (cat.IsQuickAccess && !IsQuickAccess)
            {
                return 1;
            }
            if (cat.SortOrder.HasValue)
            {
                if (SortOrder.HasValue)
                {
                    // Example: this 2 and other 5 gives 1, so the category with 5 sorts first;
                    // this 7 and other 3 gives -1.
                    if (cat.SortOrder > SortOrder && cat.SortOrder.HasValue && SortOrder.HasValue)
                    {
                        return 1;
                    }
                    else if (cat.SortOrder == SortOrder && cat.SortOrder.HasValue && SortOrder.HasValue)
                    {
                        return Name.CompareTo(cat.Name);
                    }
                    else
                    {
                        return -1;
                    }
                }
                else
                {
                    if (cat.SortOrder > 0 && cat.SortOrder.HasValue)
                    {
                        return 1;
                    }
                    else
                    {
                        return -1;
                    }
                }
            }
            else
            {
                if (SortOrder.HasValue)
                {
                    if (SortOrder > 0 && SortOrder.HasValue)
                    {
                        return -1;
                    }
                    else
                    {
                        return 1;
                    }
                }
            }
            return Name.CompareTo(cat.Name);
        }

        /// <summary>
        /// The category is selected before any toggle, so a glyph click both selects it and expands
        /// or collapses it.
        /// </summary>
        public override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Core.SelectItem(this);

            // Collapse or expand is clicking in glyph space.
            Rectangle r = Bounds;
            // The glyph hit box is 10 by 10, placed 6 pixels in from the left and 5 down from the
            // top.
            Rectangle glyphBounds = new Rectangle(r.X + 6, Bounds.Y + 5, 10, 10);

            if (glyphBounds.Contains(e.X, e.Y))
            {
                if (IsExpanded)
                {
                    Collapse();
                }
                else
                {
                    Expand();
                }
            }
        }

        public override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            Core.SelectItem(this);

            // Collapse or expand is double clicking in Category.
            Rectangle rowRectangle = Bounds;
            Rectangle r = new Rectangle(rowRectangle.X, Bounds.Y, Bounds.Width, Core.CellHeight);


            Rectangle glyphBounds = new Rectangle(Bounds.X + 6, Bounds.Y + 5, 10, 10);

            // A double click on the glyph is excluded because OnMouseDown already toggles on glyph
            // clicks.
            if (r.Contains(e.X, e.Y) && !glyphBounds.Contains(e.X,e.Y))
            {
                if (IsExpanded)
                {
                    Collapse();
                }
                else
                {
                    Expand();
                }
            }
        }

        public override void Update()
        {
        }

        #endregion IGridItem Member

        /// <summary>
        /// Quick-access categories report int.MaxValue whatever is stored; the setter still keeps
        /// the stored value for when quick access is turned off.
        /// </summary>
        public int? SortOrder
        {
            get
            {
                if (IsQuickAccess)
                {
                    return int.MaxValue;
                }
                return m_SortOrder;
            }
            set
            {
                m_SortOrder = value;
            }
        }

        public override Rectangle Bounds
        {
            get
            {
                return base.Bounds;
            }
            // The incoming height is ignored and recomputed as header plus stacked children.
            // Example: CellHeight 20, Y 100, expanded children of heights 20 and 40 are placed at
            // Y 120 and 140, giving height 80; collapsed, the height is 20.
            set
            {
                int cellHeight = Core.CellHeight;

                if (Childs.Count == 1)
                {
                    ExpandableItem expItem = Childs[0] as ExpandableItem;
                    if (expItem != null)
                    {
                        expItem.FlatChildStyle = true;
                    }
                }
                Rectangle newBounds = value;
                Rectangle childBound = new Rectangle(newBounds.X,
                                     newBounds.Y + cellHeight,
                                     newBounds.Width,
                                     cellHeight);

                // Children are shifted right by LeftBorderSize-1 and narrowed by LeftBorderSize,
                // which leaves the strip Draw paints as the left border.
                childBound.X += LeftBorderSize - 1;
                childBound.Width -= LeftBorderSize;
                if (IsExpanded)
                {
                    foreach (GridBaseItem child in Childs)
                    {
                        child.Bounds = childBound;
                        // The child's height is read back after it is set, so a child that resizes
                        // itself, such as an expanded nested item, pushes the following siblings
                        // down.
                        childBound.Y = childBound.Y + child.Bounds.Height;
                    }
                }

                newBounds.Height = childBound.Y - value.Y;

                base.Bounds = newBounds;
            }
        }

        public bool IsQuickAccess
        {
            get
            {
                return m_IsQuickAccess;
            }
            set
            {
                m_IsQuickAccess = value;
            }
        }
    }
}
