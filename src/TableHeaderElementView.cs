using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using torneTec.Visualization.PropertyGrid.ContextMenu;

namespace torneTec.Visualization.PropertyGrid {
    /// <summary>
    /// The top header cell of an expanded table.
    /// </summary>
    [CLSCompliant(false)]
    internal class TableHeaderElementView : ElementView, IComparable {

        ///<summary>
        /// Creates a new instance.
        ///</summary>
        ///<param name="context">Information about the environment of this particular instance.</param>
        ///<param name="headerText">The text which should be displayed as the element's headline.</param>
        public TableHeaderElementView(ElementViewContext context, string headerText, int headerIndex)
            : base(context) {
            // The header text is drawn as given and also serves as the last tie-breaker when
            // headers are sorted.
            Text = headerText;
            // Keeps the position the column had among the visible list-member properties before
            // sorting; the first header cell is not built through this constructor.
            HeaderIndex = headerIndex;
            // Text is centered vertically and never wraps, so long header text is clipped to the
            // cell bounds instead of growing the row.
            StringFormat = new StringFormat {
                LineAlignment = StringAlignment.Center,
                FormatFlags = StringFormatFlags.NoWrap,
            };
        }

        /// <summary>
        /// Width to use for this column when no stored separator position exists; TableView fills
        /// it from the property default or from measured text plus 4.
        /// </summary>
        public int DefaultWidth { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Null means no explicit order; such headers sort by Text after every header with a
        /// positive order ID.
        /// </summary>
        public int? SortOrderID { get; set; }

        /// <summary>
        /// The text which should be displayed as the element's headline.
        /// </summary>
        public string Text { get; set; }

        protected int HeaderIndex { get; set; }

        protected StringFormat StringFormat { get; set; }

        /// <summary>
        /// Null when there is no context; the drawing and menu methods dereference it without a
        /// check, so they assume a TableView parent.
        /// </summary>
        protected TableView Table
        {
            get
            {
                if (Context == null) return null;
                return Context.Parent as TableView;
            }
        }

        /// <summary>
        /// Orders headers by SortOrderID; a header whose order ID is higher comes earlier. With
        /// order IDs 5 and 2, the header with 5 sorts first. A positive ID beats a null ID, while a
        /// null ID beats zero or a negative ID, and two nulls fall back to a text comparison.
        /// </summary>
        public virtual int CompareTo(object obj) {
            TableHeaderElementView header = obj as TableHeaderElementView;
            // Any object that is not a header sorts after this one.
            if (header == null)
                return -1;

            if (header.SortOrderID != null) {
                if (SortOrderID != null) {
                    if (header.SortOrderID > SortOrderID)
                        return 1;
                    if (header.SortOrderID == SortOrderID)
                        return 0;
                    return -1;
                }
               
                // Only the other header has an order ID, so it goes first when that ID is
                // positive.
                if (header.SortOrderID > 0)
                    return 1;
                return -1;
            }

            // Only this header has an order ID, which mirrors the branch above.
            if (SortOrderID != null) {
                if (SortOrderID > 0)
                    return -1;
                return 1;
            }
            // Neither header has an order ID, so the comparison is ordinal-culture text order; a
            // null Text here would throw.
            return Text.CompareTo(header.Text);
        }

        /// <summary>
        /// Draws the header cell.
        /// </summary>
        /// <param name="e">The event arguments based on which the header cell should be drawn.</param>
        public override void Draw(PaintEventArgs e) {
            // The background is painted first so the text and separator lines from DrawContent
            // stay on top.
            DrawBackground(e);
            DrawContent(e);
        }

        /// <summary>
        /// Creates a instance of a context menu which is associated with this element.
        /// </summary>
        /// <param name="p">Reserved for future implementation.</param>
        /// <returns>Returns an instance of ContextMenuStrip or null if the element has no context menu.</returns>
        public override ContextMenuStrip GetContexteMenu(Point p) {
            // Right-clicking a header selects the whole table, so the menu acts on the table and
            // not on a row.
            Core.SelectItem(Table);
            Core.Invalidate();
            return Table.GetContexteMenu(p);
        }

        public override ElementView QueryHitPoint(int x, int y) {
            if (Bounds.Contains(x, y))
                return this;
            return null;
        }

        protected virtual void DrawBackground(PaintEventArgs e) {
            // Collapsed tables skip the 3D background, so the header looks like a plain grid row.
            if (Table.IsExpanded) {
                Renderer.Draw3DBackground(e.Graphics, Bounds, false);
            }
        }

        protected virtual void DrawContent(PaintEventArgs e) {
            // Text is greyed while dependencies make the property read-only, matching the disabled
            // context menu and keys.
            Brush textBrush = Table.Property.IsReadOnlyByDependencies
                ? SystemBrushes.GrayText
                : SystemBrushes.ControlText;

            e.Graphics.DrawString(
                Text,
                Table.Core.Font,
                textBrush,
                Bounds,
                StringFormat);
            // Lines at the left and right edges separate adjacent columns; each stops one pixel
            // short of the bottom.
            e.Graphics.DrawLine(
                SystemPens.Control,
                new Point(Bounds.X, Bounds.Y),
                new Point(Bounds.X, Bounds.Y + Bounds.Height - 1));
            e.Graphics.DrawLine(
                SystemPens.Control,
                new Point(Bounds.X + Bounds.Width, Bounds.Y),
                new Point(Bounds.X + Bounds.Width, Bounds.Y + Bounds.Height - 1));
        }
    }
}
