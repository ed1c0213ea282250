#region Using Directives

using System;
using System.Drawing;
using System.Windows.Forms;

#endregion Using Directives

namespace torneTec.Visualization.PropertyGrid
{
    /// <summary>
    /// Represents a hot, pressable button. 
    /// </summary>
    internal class TableHeaderButtonView : ElementView
    {
        #region Construction and Destruction

        /// <summary>
        /// Initializes a new instance of the <see cref="TableHeaderButtonView"/> class.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="image">The image.</param>
        public TableHeaderButtonView(ElementViewContext context, TableHeaderElementView headerCell, Image image)
            : base(context)
        {
            // Buttons start Normal; owners switch them to Disabled afterwards when the action is
            // not available.
            ButtonState = TableHeaderButtonState.Normal;
            HeaderCell = headerCell;
            Image = image;
        }

        #endregion Construction and Destruction

        #region Event

        /// <summary>
        /// Fires when the pointer hits the button with any mouse button pushed.
        /// </summary>
        internal event MouseEventHandler MouseDown;

        /// <summary>
        /// Fires when the pointer leaves the button with any mouse button pushed.
        /// </summary>
        internal event MouseEventHandler MouseUp;

        #endregion Event

        #region Properties

        /// <summary>
        /// Gets or sets the localized description.
        /// </summary>
        /// <value>The description.</value>
        public string Description { get; set; }

        /// <summary>
        /// Gets the button image.
        /// </summary>
        /// <value>The image.</value>
        public Image Image { get; private set; }

        /// <summary>
        /// Gets or sets the state of the button.
        /// </summary>
        /// <value>The state of the button.</value>
        internal TableHeaderButtonState ButtonState { get; set; }

        /// <summary>
        /// Gets or sets the header cell.
        /// </summary>
        /// <value>The header cell.</value>
        internal TableHeaderElementView HeaderCell { get; set; }
        #endregion Properties

        #region Methods

        #region public Methods

        /// <summary>
        /// Draws the card button.
        /// </summary>
        /// <param name="e">The <see cref="PaintEventArgs"/> instance containing the event data.</param>
        public override void Draw(PaintEventArgs e)
        {
            // Draws teh rectangle and border
            if (this.ButtonState == TableHeaderButtonState.Pressed)
            {
                using (SolidBrush brush = new SolidBrush(ProfessionalColors.ButtonPressedHighlight))
                    e.Graphics.FillRectangle(brush, this.Bounds);
                // The border is drawn one pixel smaller because DrawRectangle strokes width+1 by
                // height+1 pixels, so the full bounds would overflow right and bottom.
                using (Pen borderpen = new Pen(ProfessionalColors.ButtonPressedHighlightBorder))
                {
                    Rectangle modbounds = this.Bounds;
                    modbounds.Width -= 1;
                    modbounds.Height -= 1;
                    e.Graphics.DrawRectangle(borderpen, modbounds);
                }
            }
            else if (this.ButtonState == TableHeaderButtonState.Hot)
            {
                // Hot uses the selected-highlight colours so hover looks like a toolbar button;
                // Normal and Disabled paint no background.
                using (SolidBrush brush = new SolidBrush(ProfessionalColors.ButtonSelectedHighlight))
                    e.Graphics.FillRectangle(brush, this.Bounds);
                using (Pen borderpen = new Pen(ProfessionalColors.ButtonSelectedHighlightBorder))
                {
                    Rectangle modbounds = this.Bounds;
                    modbounds.Width -= 1;
                    modbounds.Height -= 1;
                    e.Graphics.DrawRectangle(borderpen, modbounds);
                }
            }
            //..and the image
            if (Image != null)
            {
                // Disabled buttons draw the image greyed at its own size, without the 16 by 16
                // scaling used otherwise.
                if (ButtonState == TableHeaderButtonState.Disabled)
                    ControlPaint.DrawImageDisabled(e.Graphics, Image, this.Bounds.Location.X, this.Bounds.Location.Y, Color.Transparent);
                else
                {
                    // The image is always drawn at 16 by 16 from the top-left of the bounds,
                    // whatever the image's own size.
                    e.Graphics.DrawImage(Image, new Rectangle(this.Bounds.Location, new Size(16, 16)));
                }
            }
        }

        /// <summary>
        /// Called when [mouse down].
        /// </summary>
        /// <param name="e">The <see cref="MouseEventArgs"/> instance containing the event data.</param>
        public override void OnMouseDown(MouseEventArgs e)
        {
            // Disabled buttons ignore the press and raise no MouseDown, so handlers only run for
            // enabled buttons.
            if (ButtonState != TableHeaderButtonState.Disabled)
            {
                ButtonState = TableHeaderButtonState.Pressed;
                // Only the button's own rectangle is repainted, through the header cell's core
                // control.
                HeaderCell.Core.Invalidate(this.Bounds);
                if (MouseDown != null)
                    MouseDown(this, e);
            }
        }

        /// <summary>
        /// Called when [mouse enter].
        /// </summary>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        public override void OnMouseEnter(EventArgs e)
        {
            // A disabled button keeps its state on hover, so it never shows as hot.
            if ((ButtonState != TableHeaderButtonState.Disabled) &&
                (ButtonState != TableHeaderButtonState.Disabled))
            {
                ButtonState = TableHeaderButtonState.Hot;
                HeaderCell.Core.Invalidate(this.Bounds);
            }
        }

        /// <summary>
        /// Called when [mouse leave].
        /// </summary>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        public override void OnMouseLeave(EventArgs e)
        {
            // Leaving returns to Normal even from Pressed, so a press dragged off the button loses
            // its pressed look.
            if ((ButtonState != TableHeaderButtonState.Disabled) &&
                (ButtonState != TableHeaderButtonState.Disabled))
            {
                ButtonState = TableHeaderButtonState.Normal;
                HeaderCell.Core.Invalidate(this.Bounds);
            }
        }

        /// <summary>
        /// Called when [mouse up].
        /// </summary>
        /// <param name="e">The <see cref="MouseEventArgs"/> instance containing the event data.</param>
        public override void OnMouseUp(MouseEventArgs e)
        {
            if (ButtonState != TableHeaderButtonState.Disabled)
            {
                // After release the pointer is still over the button, so the state goes back to
                // Hot rather than Normal.
                ButtonState = TableHeaderButtonState.Hot;
                HeaderCell.Core.Invalidate(Bounds);
                // MouseUp is where actions run; owners attach their commands here, not to
                // MouseDown.
                if (MouseUp != null)
                    MouseUp(this, e);
            }
        }

        #endregion public Methods

        #endregion Methods
    }
}
