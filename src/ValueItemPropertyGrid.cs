/*
 * A value cell that draws a "..." button at its right edge and, when the button is clicked or
 * Return is pressed, opens a separate property grid as a modal dialog on the property's value.
 * With one edited object the value is passed alone; with several, one value per object is passed
 * so they are edited together, sharing the core's undo stack. The button's look follows mouse
 * enter, move and leave. It is drawn disabled while the property is read-only by dependencies or
 * by parent, and the same checks block the dialog.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace torneTec.Visualization.PropertyGrid
{
    internal class ValueItemPropertyGrid : ValueItem
    {
        /// <summary>
        /// Button width in pixels, measured in from the right edge. For Bounds X 100 and Width 200,
        /// the button spans X 280 to 300.
        /// </summary>
        private const int OFFSET = 20;

        private Rectangle m_ButtonRect;
        private PushButtonState m_ButtonState;

        public ValueItemPropertyGrid()
        {
            // Uses the bounds at construction; Draw recomputes the rectangle on every paint.
            m_ButtonRect = new Rectangle(this.Bounds.X + this.Bounds.Width - OFFSET, this.Bounds.Y, OFFSET, this.Bounds.Height);
            m_ButtonState = PushButtonState.Normal;
        }

        /// <summary>
        /// Help requests from the dialog's grid are passed to the parent grid by HelpID.
        /// </summary>
        private void EmbeddedGrid_HelpRequest(object sender, HelpRequestEventArgs eventArgs)
        {
            Core.ParentGrid.FireHelpRequest(eventArgs.HelpID);
        }

        private void OpenExternalPropertyGrid()
        {
            // ShowDialog is modal, so this method returns only after the dialog closes. Each open
            // creates a new grid and attaches the help handler to it.
            var externalGrid = (ExternalPropertyGridControl)Core.ParentGrid.CreateExternalPropertyGrid();
            externalGrid.HelpRequest += EmbeddedGrid_HelpRequest;
            if (this.Property.ReflectedObjects.Length == 1)
            {
                externalGrid.ConfigureSingleObject(this.Property.GetSingleValue(0), this.Core.UndoStack, this.Property.DisplayName);
            }
            else
            {
                object[] reflectedObjects = new object[this.Property.ReflectedObjects.Length];

                for (int i = 0; i < this.Property.ReflectedObjects.Length; i++)
                {
                    reflectedObjects[i] = this.Property.GetSingleValue(i);
                }
                externalGrid.ConfigureMultipleObjects(reflectedObjects, this.Core.UndoStack, this.Property.DisplayName);
            }

            externalGrid.ShowDialog();
        }

        #region Design

        #region Draw

        public override void Draw(PaintEventArgs e)
        {
            DrawBackground(e, this.Bounds);

            PushButtonState state = this.m_ButtonState;

            // Read-only by dependencies or by parent draws the button disabled; keyboard and mouse
            // input check the same two states.
            if (this.Property.IsReadOnlyByDependencies || this.Property.IsReadOnlyByParent)
            {
                state = PushButtonState.Disabled;
            }

            // Recomputed on each paint so mouse hit tests use the position last drawn.
            m_ButtonRect = new Rectangle(this.Bounds.X + this.Bounds.Width - OFFSET, this.Bounds.Y, OFFSET, this.Bounds.Height);
            ButtonRenderer.DrawButton(e.Graphics, m_ButtonRect, "...", Core.Font, false, state);
        }

        #endregion

        #endregion


        #region OnKeyUp

        public override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            if (!this.Property.IsReadOnlyByDependencies && !this.Property.IsReadOnlyByParent)
            {
                if (e.KeyCode == Keys.Return)
                {
                    this.OpenExternalPropertyGrid();
                }
            }
        }

        #endregion

        #region OnMouseUp

        public override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            // A release outside the button does nothing. Inside it, Pressed is set around the
            // modal dialog, and the state returns to Normal after it closes or when input is
            // blocked.
            if (m_ButtonRect.Contains(e.Location))
            {
                if (!this.Property.IsReadOnlyByDependencies && !this.Property.IsReadOnlyByParent && m_ButtonRect.Contains(e.Location))
                {
                    this.m_ButtonState = PushButtonState.Pressed;
                    this.OpenExternalPropertyGrid();
                    Core.Invalidate(m_ButtonRect);
                }

                m_ButtonState = PushButtonState.Normal;
                Core.Invalidate(m_ButtonRect);
            }
        }

        #endregion

        #region OnMouseMove

        public override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // The button is invalidated on every move, even when its state does not change.
            if (m_ButtonRect.Contains(e.Location))
            {
                m_ButtonState = PushButtonState.Hot;
            }
            else
            {
                m_ButtonState = PushButtonState.Normal;
            }
            Core.Invalidate(m_ButtonRect);
        }

        #endregion

        #region OnMouseEnter

        public override void OnMouseEnter(System.EventArgs e)
        {
            base.OnMouseEnter(e);
            // Hot is set on entering the cell even before the pointer reaches the button; the next
            // move corrects it.
            m_ButtonState = PushButtonState.Hot;
            Core.Invalidate(m_ButtonRect);
        }

        #endregion

        #region OnMouseLeave

        public override void OnMouseLeave(System.EventArgs e)
        {
            base.OnMouseLeave(e);
            m_ButtonState = PushButtonState.Normal;
            Core.Invalidate(m_ButtonRect);
        }

        #endregion
    }
}
