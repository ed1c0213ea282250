/*
 * Paints the leading description cell of a table row, showing the row text and, when the table
 * allows removal, a small remove icon at the top right. The cell finds its row through the parent
 * view in its context and reads its data from a RowPropertyContainer, whose ListItemChanged event
 * triggers a repaint; Dispose unsubscribes again. A click on the icon asks the parent TableView to
 * remove the row, while any other click selects the row through Core. Mouse movement toggles a hot
 * state for the icon, which adds a red frame on the next paint.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace torneTec.Visualization.PropertyGrid
{
  internal class RowElementDescriptionView : ElementDescriptionView
  {
    /// <summary>
    /// Static, so one bitmap is shared by all instances.
    /// </summary>
    private readonly static Bitmap removeItemBitmap = torneTec.Visualization.PropertyGrid.Properties.Resources.RemoveItem;
    private bool m_RemoveIconIsHot;

    public RowElementDescriptionView(ElementViewContext context)
      : base(context)
    {
      // The subscription is skipped when there is no context or property; the cast expects the
      // property to be a RowPropertyContainer.
      if (context != null && context.Property != null)
      {
        ((RowPropertyContainer)context.Property).ListItemChanged += new EventHandler(OnListItemChanged);
      }
    }

    /// <summary>
    /// Set in Draw only when the icon is painted, so the mouse handlers hit-test against the
    /// position from the last paint, and against an empty rectangle before any icon has been drawn.
    /// </summary>
    public Rectangle RemoveIconBound
    {
      get;
      set;
    }

    public RowElementView Row
    {
      get
      {
        if (Context == null)
        {
          return null;
        }

        return Context.Parent as RowElementView;
      }
    }

    internal bool HasRemoveIcon
    {
      get;
      set;
    }

    private bool IsRemoveIconHot
    {
      get
      {
        return m_RemoveIconIsHot;
      }
      set
      {
        // Changes are ignored when the row shows no icon, and Core repaints the cell only when the
        // value actually flips, so repeated mouse moves over the icon cause no repeated
        // invalidation.
        if (HasRemoveIcon == false)
        {
          return;
        }

        if (m_RemoveIconIsHot == true && value == false)
        {
          m_RemoveIconIsHot = false;
          Core.Invalidate(Bounds);
        }

        if (m_RemoveIconIsHot == false)
        {
          if (value == true)
          {
            m_RemoveIconIsHot = true;
            Core.Invalidate(Bounds);
          }
        }
      }
    }

    public override void Dispose()
    {
      ((RowPropertyContainer)Property).ListItemChanged -= new EventHandler(OnListItemChanged);
      base.Dispose();
    }

    public override void Draw(PaintEventArgs e)
    {
      SolidBrush backBrush = new SolidBrush(BackgroundColor);
      e.Graphics.FillRectangle(backBrush, Bounds);
      backBrush.Dispose();

      if (Row.IsSelected)
      {
        if (Core.HasFocus)
        {
          e.Graphics.FillRectangle(SystemBrushes.Highlight, Bounds);
        }
        else
        {
          e.Graphics.FillRectangle(SystemBrushes.Control, Bounds);
        }
      }

      Rectangle textRectangle;
      // The text starts 15 pixels in and is narrowed by the grid's cell height, with 12 more
      // pixels reserved for the icon. For a 120-pixel cell and a cell height of 18, the text is
      // 102 pixels wide, or 90 with the icon.
      textRectangle = new Rectangle(Bounds.X + 15, Bounds.Y, Bounds.Width - Core.CellHeight, Bounds.Height);
      if (HasRemoveIcon)
      {
        textRectangle.Width -= 12;
      }

      if (IsSelected || Row.IsSelected)
      {
        if (Core.HasFocus)
        {
          TextRenderer.DrawText(e.Graphics, Text, Core.Font, textRectangle, SystemColors.ControlLight, TextFormatFlags.VerticalCenter);
        }
        else
        {
          TextRenderer.DrawText(e.Graphics, Text, Core.Font, textRectangle, SystemColors.ControlText, TextFormatFlags.VerticalCenter);
        }
      }
      else
      {
        if (((RowPropertyContainer)Property).IsReadOnlyByDependencies == true)
        {
          TextRenderer.DrawText(e.Graphics, Text, Core.Font, textRectangle, SystemColors.GrayText, TextFormatFlags.VerticalCenter);
        }
        else
        {
          TextRenderer.DrawText(e.Graphics, Text, Core.Font, textRectangle, SystemColors.ControlText, TextFormatFlags.VerticalCenter);
        }
      }

      if (HasRemoveIcon && Row.Table.Property.IsRemovePossible)
      {
        // A 9 by 9 icon placed 10 pixels in from the right and 2 pixels down from the top of the
        // cell.
        RemoveIconBound = new Rectangle(Bounds.X + Bounds.Width - 10, Bounds.Y + 2, 9, 9);
        e.Graphics.DrawImage(removeItemBitmap, RemoveIconBound);
        if (IsRemoveIconHot)
        {
          // Two nested rectangles form a two-pixel red frame inside the icon while it is hot.
          e.Graphics.DrawRectangle(Pens.Red, new Rectangle(RemoveIconBound.X, RemoveIconBound.Y, RemoveIconBound.Width - 1, RemoveIconBound.Height - 1));
          e.Graphics.DrawRectangle(Pens.Red, new Rectangle(RemoveIconBound.X + 1, RemoveIconBound.Y + 1, RemoveIconBound.Width - 3, RemoveIconBound.Height - 3));
        }
      }

      e.Graphics.DrawRectangle(SystemPens.Control, new Rectangle(Bounds.X - 1, Bounds.Y - 1, Bounds.Width + 1, Bounds.Height + 1));
      // While the table's scroll bar is away from zero, a shadow line and a highlight line are
      // drawn along the right edge of the cell.
      if (Row != null && Row.Table != null && Row.Table.ScrollBar != null && Row.Table.ScrollBar.Value != 0)
      {
        e.Graphics.DrawLine(SystemPens.ButtonShadow, new Point(Bounds.X + Bounds.Width, Bounds.Y - 1), new Point(Bounds.X + Bounds.Width, Bounds.Y + Bounds.Height));
        e.Graphics.DrawLine(SystemPens.ButtonHighlight, new Point(Bounds.X - 1 + Bounds.Width, Bounds.Y - 1), new Point(Bounds.X - 1 + Bounds.Width, Bounds.Y + Bounds.Height));
      }
    }

    public override ContextMenuStrip GetContexteMenu(Point p)
    {
      Core.SelectItem(Row);
      Core.Invalidate();
      return Row.GetContexteMenu(p);
    }

    public override void OnMouseDown(MouseEventArgs e)
    {
      base.OnMouseDown(e);

      if (RemoveIconBound.Contains(e.X, e.Y) && Row.Table.Property.IsRemovePossible)
      {
        TableView table = Row.Parent as TableView;
        if (table != null)
        {
          table.RemoveItem(Row);
        }
      }
      else
      {
        Core.SelectItem(Row);
        Core.Invalidate();
      }
    }

    public override void OnMouseLeave(EventArgs e)
    {
      IsRemoveIconHot = false;
    }

    public override void OnMouseMove(MouseEventArgs e)
    {
      if (RemoveIconBound.Contains(e.X, e.Y))
      {
        IsRemoveIconHot = true;
      }
      else
      {
        IsRemoveIconHot = false;
      }
    }

    public override void OnMouseUp(MouseEventArgs e)
    {
      base.OnMouseUp(e);
      // Releasing the mouse on the description cell clears the table's selected column by setting
      // it to -1.
      Row.Table.SelectedColummIndex = -1;
    }

    /// <summary>
    /// Any point inside Bounds, including the icon, hits this view; this view has no child views to
    /// check.
    /// </summary>
    public override ElementView QueryHitPoint(int x, int y)
    {
      ElementView view = null;
      if (Bounds.Contains(x, y))
      {
        view = this;
      }

      return view;
    }

    private void OnListItemChanged(object sender, EventArgs e)
    {
      Core.Invalidate(Bounds);
    }
  }
}
