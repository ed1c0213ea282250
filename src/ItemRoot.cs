/*
 * The top-level container of grid items. It is always expanded, draws its children, and lays them
 * out top to bottom when its bounds are set. Setting Bounds starts each child one cell high, steps
 * down by the height the child ends up with, and sizes the root to the total. HeightChanged is
 * raised only when that total differs from the previous height.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace torneTec.Visualization.PropertyGrid
{
	internal class ItemRoot : GridBaseExpandableItem
	{
        private bool m_LeftBorderVisible = false;
        private bool IsLeftBorderVisible
        {
            get { return m_LeftBorderVisible; }
            set { m_LeftBorderVisible = value; }
        }

        public event EventHandler HeightChanged;

        public ItemRoot(Core core):
            base(core,null)
		{
        }

        #region properties

        /// <summary>
        /// The root cannot collapse, so its children are always drawn.
        /// </summary>
        public override bool IsExpanded
        {
            get { return true; }
        }

        #endregion

        #region methods

        public override void Update()
        {
        }

        public override void Draw(PaintEventArgs e)
        {
            if (this.IsExpanded == true && this.Childs.Count > 0)
            {
                foreach (GridBaseItem item in this.Childs)
                {
                    item.Draw(e);
                }

                if (this.IsLeftBorderVisible == true)
                {
                    // The border strip spans the root's full height and is LeftBorderSize wide.
                    Rectangle r = Bounds;
                    r.Width = LeftBorderSize;
                    XGridRenderer.DrawLeftBorder(e.Graphics, r);
                }
            }
        }

        public override Rectangle Bounds
        {
            get { return base.Bounds; }
            set
            {
                // this functions arranges the elements
                Rectangle r = value;
                Rectangle childRect = new Rectangle(r.X, r.Y, r.Width, Core.CellHeight);

                foreach (GridBaseItem item in this.Childs)
                {
                    // A child may change its own height when its bounds are set, so the next Y is
                    // read back from the child. For children ending at heights 20, 60 and 20 from
                    // Y=0, they are placed at 0, 20 and 80, and the root's height is 100.
                    item.Bounds = childRect;
                    childRect.Y += item.Bounds.Height;
                }

                r.Height = childRect.Y - value.Y;
                if (base.Bounds.Height != r.Height)
                {
                    // The new bounds are stored before the event fires, so handlers see the new
                    // height.
                    base.Bounds = r;
                    if (this.HeightChanged != null)
                        this.HeightChanged(this, new EventArgs());
                }
                else
                    base.Bounds = r;

                Dummy();
            }
        }

        void Dummy()
        {
        }

        #endregion
    }
}
