// Stand-in for the maker's spin button library, written from this project's calls.
using System;
using System.Drawing;
using System.Windows.Forms;
using torneTec.Visualization.Common;

namespace torneTec.Visualization.SpinButton
{
    /// <summary>
    /// A windowless pair of arrows, the upper half of Rect stepping up and the lower half down,
    /// drawn on an IParentWindow in its coordinates. A press steps once, and a timer repeats the
    /// step while the button is held over the pressed arrow. The left button takes the small
    /// step and the right button the large one (inferred: the callers tell the two apart).
    /// </summary>
    public abstract class SpinButtonBase
    {
        private const int RepeatDelay = 400;
        private const int RepeatInterval = 60;

        private readonly IParentWindow m_Parent;
        private readonly SpinButtonItem m_UpItem = new SpinButtonItem(true);
        private readonly SpinButtonItem m_DownItem = new SpinButtonItem(false);
        private Rectangle m_Rect;
        private bool m_Disabled = false;
        private SpinButtonItem m_HotItem = null;
        private SpinButtonItem m_PressedItem = null;
        private bool m_LargeStep = false;
        private Timer m_RepeatTimer = null;

        protected SpinButtonBase(Rectangle rect, IParentWindow parent)
        {
            m_Rect = rect;
            m_Parent = parent;
        }

        /// <summary>
        /// Where both arrows are drawn, in the parent's coordinates.
        /// </summary>
        public Rectangle Rect
        {
            get { return m_Rect; }
            set { m_Rect = value; }
        }

        /// <summary>
        /// A disabled spin button is drawn grey and ignores presses.
        /// </summary>
        public void SetDisabled(bool disabled)
        {
            if (disabled != m_Disabled)
            {
                m_Disabled = disabled;
                Release();
                m_Parent.Invalidate(m_Rect);
            }
        }

        public void Draw(PaintEventArgs e)
        {
            if (!IsHidden)
            {
                DrawArrow(e.Graphics, m_UpItem, ScrollButton.Up);
                DrawArrow(e.Graphics, m_DownItem, ScrollButton.Down);
            }
        }

        public void PerformIncrementSmall()
        {
            if (!m_Disabled && !IsHidden)
            {
                Step(m_UpItem, false);
            }
        }

        public void PerformDecrementSmall()
        {
            if (!m_Disabled && !IsHidden)
            {
                Step(m_DownItem, false);
            }
        }

        public void OnLButtonDown(MouseEventArgs e)
        {
            Press(e.Location, false);
        }

        public void OnRButtonDown(MouseEventArgs e)
        {
            Press(e.Location, true);
        }

        public void OnMouseUp(MouseEventArgs e)
        {
            Release();
            m_Parent.Invalidate(m_Rect);
        }

        public void OnMouseMove(MouseEventArgs e)
        {
            SpinButtonItem item = ItemAt(e.Location);
            if (item != m_HotItem)
            {
                m_HotItem = item;
                m_Parent.Invalidate(m_Rect);
            }
        }

        /// <summary>
        /// Nothing to do: the next OnMouseMove finds the arrow under the mouse.
        /// </summary>
        public void OnMouseEnter(EventArgs e)
        {
        }

        /// <summary>
        /// Pauses a held repeat until the mouse is back over the pressed arrow.
        /// </summary>
        public void OnMouseLeave(EventArgs e)
        {
            m_HotItem = null;
            m_Parent.Invalidate(m_Rect);
        }

        /// <summary>
        /// Nothing to do: WinForms also raises a mouse-down for the second click, which steps.
        /// </summary>
        public void OnMouseDoubleClick(MouseEventArgs e)
        {
        }

        /// <summary>
        /// A hidden spin button is neither drawn nor pressed.
        /// </summary>
        protected virtual bool IsHidden
        {
            get { return false; }
        }

        /// <summary>
        /// Steps the value once in the direction of item.
        /// </summary>
        protected abstract void Step(SpinButtonItem item, bool largeStep);

        private Rectangle ItemRect(SpinButtonItem item)
        {
            int upHeight = m_Rect.Height / 2;
            if (item.IsUp)
            {
                return new Rectangle(m_Rect.X, m_Rect.Y, m_Rect.Width, upHeight);
            }
            return new Rectangle(m_Rect.X, m_Rect.Y + upHeight, m_Rect.Width, m_Rect.Height - upHeight);
        }

        private SpinButtonItem ItemAt(Point location)
        {
            if (ItemRect(m_UpItem).Contains(location))
            {
                return m_UpItem;
            }
            if (ItemRect(m_DownItem).Contains(location))
            {
                return m_DownItem;
            }
            return null;
        }

        private void DrawArrow(Graphics g, SpinButtonItem item, ScrollButton direction)
        {
            ButtonState state = ButtonState.Normal;
            if (m_Disabled)
            {
                state = ButtonState.Inactive;
            }
            else if (item == m_PressedItem && item == m_HotItem)
            {
                state = ButtonState.Pushed;
            }
            ControlPaint.DrawScrollButton(g, ItemRect(item), direction, state);
        }

        private void Press(Point location, bool largeStep)
        {
            SpinButtonItem item = ItemAt(location);
            if (m_Disabled || IsHidden || item == null)
            {
                return;
            }
            m_PressedItem = item;
            m_HotItem = item;
            m_LargeStep = largeStep;
            Step(item, largeStep);
            if (m_RepeatTimer == null)
            {
                m_RepeatTimer = new Timer();
                m_RepeatTimer.Tick += new EventHandler(RepeatTimer_Tick);
            }
            m_RepeatTimer.Interval = RepeatDelay;
            m_RepeatTimer.Start();
            m_Parent.Invalidate(m_Rect);
        }

        private void Release()
        {
            if (m_RepeatTimer != null)
            {
                m_RepeatTimer.Stop();
            }
            m_PressedItem = null;
        }

        private void RepeatTimer_Tick(object sender, EventArgs e)
        {
            // A release that never reached this button (the edit control went away) ends the repeat.
            if (Control.MouseButtons == MouseButtons.None || m_PressedItem == null)
            {
                Release();
                return;
            }
            m_RepeatTimer.Interval = RepeatInterval;
            if (m_PressedItem == m_HotItem)
            {
                Step(m_PressedItem, m_LargeStep);
            }
        }
    }
}
