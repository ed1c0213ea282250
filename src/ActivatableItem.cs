/*
 * Shows a tri-state "activate" checkbox for the grid's current selection and writes the user's
 * choice back to every selected IActivatable object. The constructor and OnActiveStateChanged
 * reduce the selection to one combined value: true or false when all scanned IActivatable objects
 * agree, and null (mixed) when they disagree, when any selected object is not an IActivatable, or
 * when the selection is empty. Changing that value repaints the item, and the combined value is
 * mapped onto the checkbox state. Mouse handlers only move the box between its normal, hot and
 * pressed looks, while mouse-up and Return/Space go through the IsActive setter to change the
 * objects. A read-only parent grid turns all input off and makes Draw use the disabled looks.
 */
#region using directives

using System;
using System.Windows.Forms.VisualStyles;
using System.Windows.Forms;
using System.Drawing;

#endregion

namespace torneTec.Visualization.PropertyGrid
{
    internal class ActivatableItem : GridBaseItem
    {
        #region Fields

        /// <summary>
        /// Snapshot of Core.SelectedObjects taken at construction. Dispose walks this copy rather
        /// than the live selection to detach the ActiveStateChanged handlers.
        /// </summary>
        object[] m_SelectedActivatableObjects;
        /// <summary>
        /// Combines checked, mixed or unchecked with normal, hot, pressed or disabled. Mouse
        /// handlers change only the second part, while the active state decides the first.
        /// </summary>
        CheckBoxState m_CheckBoxState = CheckBoxState.UncheckedNormal;
        /// <summary>
        /// Null means the selection is mixed. The initial true is always replaced in the
        /// constructor.
        /// </summary>
        bool? m_IsActive = true;

        #endregion

        #region Constructor

        internal ActivatableItem(Core core, IGridExpandable parent)
            : base(core, parent)
        {

            // The first IActivatable becomes the reference value, and any later one that differs
            // makes the result null and ends the scan. For example, states true, true, false stop
            // at the third object with null. An empty selection leaves the result null, so the box
            // starts mixed.
            bool? isActive = null;
            bool hasReference = false;
            m_SelectedActivatableObjects = new object[Core.SelectedObjects.Length];
            Array.Copy(Core.SelectedObjects, m_SelectedActivatableObjects, m_SelectedActivatableObjects.Length);
            foreach (object obj in Core.SelectedObjects)
            {
                IActivatable activatable = obj as IActivatable;

                if (activatable != null)
                {
                    // The handler is attached while scanning, so only objects reached before the
                    // loop breaks are subscribed.
                    activatable.ActiveStateChanged += new ActiveStateChangedEventHandler(OnActiveStateChanged);

                    if (!hasReference)
                    {   
                        isActive = activatable.IsActive;
                        hasReference = true;
                        continue;
                    }
                    else
                    {
                        // isActive has a value here, because hasReference becomes true together
                        // with the first object's state, and the non-IActivatable branch breaks at
                        // once.
                        if (activatable.IsActive && !isActive.Value)
                        {
                            isActive = null;
                            break;
                        }
                        else if (!activatable.IsActive && isActive.Value)
                        {
                            isActive = null;
                            break;
                        }
                    }
                }
                else
                {
                    // Any selected object that cannot be activated makes the whole selection count
                    // as mixed.
                    hasReference = true;
                    isActive = null;
                    break;
                }
            }   

            // The setter repaints the item's bounds through Core.
            IsActiveInternal = isActive;

            if (IsActiveInternal != null)
            {
                CheckBoxState = IsActiveInternal.Value ? CheckBoxState.CheckedNormal : CheckBoxState.UncheckedNormal;
            }
            else
            {
                CheckBoxState = CheckBoxState.MixedNormal;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// False when Core or its parent grid is missing, so such an item accepts input.
        /// </summary>
        internal bool IsReadOnly
        {
            get
            {
                return Core != null && Core.ParentGrid != null && Core.ParentGrid.IsReadOnly;
            }
        }

        /// <summary>
        /// Backing for the combined state. Every assignment repaints, even when the value does not
        /// change.
        /// </summary>
        bool? IsActiveInternal
        {
            get
            {
                return m_IsActive;
            }
            set
            {
                m_IsActive = value;
                Core.Invalidate(Bounds);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Repaints only when Core is set, so CheckBoxState can be assigned before the item is
        /// attached.
        /// </summary>
        void Invalide()
        {
            if (Core != null)
            {
                Core.Invalidate(Bounds);
            }
        }

        #endregion

        #region Internal Properties

        /// <summary>
        /// The setter repaints only on a real change, so repeated mouse moves that keep the same
        /// hot or pressed look do not cause redraws.
        /// </summary>
        private CheckBoxState CheckBoxState
        {
            get
            {
                return m_CheckBoxState;
            }
            set
            {
                if (m_CheckBoxState != value)
                {
                    m_CheckBoxState = value;
                    Invalide();
                }
            }
        }

        /// <summary>
        /// The getter maps mixed (null) to false. For that reason Return/Space on a mixed box sets
        /// every object active.
        /// </summary>
        private bool IsActive
        {
            get
            {
                bool isActive = false;

                if (IsActiveInternal != null)
                {
                    isActive = IsActiveInternal.Value;
                }

                return isActive;
            }
            // Writes the value to every selected IActivatable object, then recomputes the
            // tri-state directly instead of relying on the objects' change events.
            set
            {
                foreach (object obj in Core.SelectedObjects)
                {
                    IActivatable activatable = obj as IActivatable;
                    if (activatable != null)
                        activatable.IsActive = value;
                }

                // The event args carry the new value, but the handler ignores them and reads the
                // objects again.
                OnActiveStateChanged(this, new ActiveStateChangedEventArgs(value));
            }
        }


        #endregion

        #region Event Handler

        /// <summary>
        /// Shared by every subscribed object's ActiveStateChanged and by the IsActive setter. It
        /// applies the same reduction as the constructor, but to the live Core.SelectedObjects
        /// instead of the snapshot, then updates the box and notifies Core.
        /// </summary>
        void OnActiveStateChanged(object sender, ActiveStateChangedEventArgs e)
        {
            bool? isActive = null;
            bool hasReference = false;
            foreach (object obj in Core.SelectedObjects)
            {
                IActivatable activatable = obj as IActivatable;

                if (activatable != null)
                {
                    if (!hasReference)
                    {
                        isActive = activatable.IsActive;
                        hasReference = true;
                        continue;
                    }
                    else
                    {
                        if (activatable.IsActive && !isActive.Value)
                        {
                            isActive = null;
                            break;
                        }
                        else if (!activatable.IsActive && isActive.Value)
                        {
                            isActive = null;
                            break;
                        }
                    }
                }
                else
                {
                    hasReference = true;
                    isActive = null;
                    break;
                }
            }

            IsActiveInternal = isActive;

            if (IsActiveInternal != null)
            {
                CheckBoxState = IsActiveInternal.Value ? CheckBoxState.CheckedNormal : CheckBoxState.UncheckedNormal;
            }
            else
            {
                CheckBoxState = CheckBoxState.MixedNormal;
            }

            // Runs after every recompute, including recomputes that start from this item's own
            // IsActive setter.
            Core.UpdateActivationState();

        }

        #endregion

        #region Overrides

        /// <summary>
        /// The checkbox glyph sits 2 px from the left and is centred on a 14 px glyph height plus
        /// 1. For example, with Bounds.Y 100 and Height 20 the glyph is drawn at y 104. The label
        /// starts 18 px from the left at the same y. When read-only, only the check kind is kept:
        /// it is drawn with its disabled look and grey text.
        /// </summary>
        public override void Draw(PaintEventArgs e)
        {
            if (IsReadOnly)
            {
                switch (CheckBoxState)
                {
                    case CheckBoxState.CheckedNormal:
                    case CheckBoxState.CheckedHot:
                    case CheckBoxState.CheckedPressed:
                    case CheckBoxState.CheckedDisabled:
                        CheckBoxRenderer.DrawCheckBox(
                            e.Graphics,
                            new Point(Bounds.X + 2, Bounds.Y + (Bounds.Height - 14) / 2 + 1),
                            CheckBoxState.CheckedDisabled);
                        break;
                    case CheckBoxState.MixedNormal:
                    case CheckBoxState.MixedHot:
                    case CheckBoxState.MixedPressed:
                    case CheckBoxState.MixedDisabled:
                        CheckBoxRenderer.DrawCheckBox(
                            e.Graphics,
                            new Point(Bounds.X + 2, Bounds.Y + (Bounds.Height - 14) / 2 + 1),
                            CheckBoxState.MixedDisabled);
                        break;
                    case CheckBoxState.UncheckedNormal:
                    case CheckBoxState.UncheckedHot:
                    case CheckBoxState.UncheckedPressed:
                    case CheckBoxState.UncheckedDisabled:
                        CheckBoxRenderer.DrawCheckBox(
                            e.Graphics,
                            new Point(Bounds.X + 2, Bounds.Y + (Bounds.Height - 14) / 2 + 1),
                            CheckBoxState.UncheckedDisabled);
                        break;
                    default:
                        break;
                }

                e.Graphics.DrawString(Properties.Resources.Activate, SystemFonts.DefaultFont, SystemBrushes.GrayText,
                    new PointF(Bounds.X + 18, Bounds.Y + (Bounds.Height - 14) / 2 + 1));
            }
            else
            {
                CheckBoxRenderer.DrawCheckBox(
                            e.Graphics,
                            new Point(Bounds.X + 2, Bounds.Y + (Bounds.Height - 14) / 2 + 1),
                            CheckBoxState);

                e.Graphics.DrawString(Properties.Resources.Activate, SystemFonts.DefaultFont, SystemBrushes.ControlText,
                    new PointF(Bounds.X + 18, Bounds.Y + (Bounds.Height - 14) / 2 + 1));
            }

            if (IsSelected)
            {
                Rectangle border = Bounds;
                // The dashed selection border is inset by 1 px so it stays inside the item's
                // bounds.
                border.Inflate(-1, -1);
                ControlPaint.DrawBorder(e.Graphics, border, Color.Black, ButtonBorderStyle.Dashed);
            }
        }

        /// <summary>
        /// Shows the pressed look of the current check kind, then selects the item. A read-only
        /// grid returns first, so the click does not select the item either.
        /// </summary>
        public override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            if (IsReadOnly)
            {
                return;
            }

            switch (CheckBoxState)
            {
                case CheckBoxState.CheckedNormal:
                case CheckBoxState.CheckedHot:
                case CheckBoxState.CheckedPressed:
                case CheckBoxState.CheckedDisabled:
                    CheckBoxState = CheckBoxState.CheckedPressed;
                    break;
                case CheckBoxState.MixedNormal:
                case CheckBoxState.MixedHot:
                case CheckBoxState.MixedPressed:
                case CheckBoxState.MixedDisabled:
                    CheckBoxState = CheckBoxState.MixedPressed;
                    break;
                case CheckBoxState.UncheckedNormal:
                case CheckBoxState.UncheckedHot:
                case CheckBoxState.UncheckedPressed:
                case CheckBoxState.UncheckedDisabled:
                    CheckBoxState = CheckBoxState.UncheckedPressed;
                    break;
                default:
                    break;
            }

            Core.SelectItem(this);
        }


        /// <summary>
        /// The click's action takes place on release: checked becomes inactive, while mixed or
        /// unchecked becomes active. Assigning IsActive writes to all selected objects and
        /// recomputes the box.
        /// </summary>
        public override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            if (IsReadOnly)
            {
                return;
            }

            switch (CheckBoxState)
            {
                case CheckBoxState.CheckedNormal:
                case CheckBoxState.CheckedHot:
                case CheckBoxState.CheckedPressed:
                case CheckBoxState.CheckedDisabled:
                    IsActive = false;
                    break;
                case CheckBoxState.MixedNormal:
                case CheckBoxState.MixedHot:
                case CheckBoxState.MixedPressed:
                case CheckBoxState.MixedDisabled:
                case CheckBoxState.UncheckedNormal:
                case CheckBoxState.UncheckedHot:
                case CheckBoxState.UncheckedPressed:
                case CheckBoxState.UncheckedDisabled:
                    IsActive = true;
                    break;
                default:
                    break;
            }
        }


        /// <summary>
        /// Drops the hot or pressed look and goes back to the normal look of the same check kind.
        /// </summary>
        public override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);

            if (IsReadOnly)
            {
                return;
            }

            switch (CheckBoxState)
            {
                case CheckBoxState.CheckedNormal:
                case CheckBoxState.CheckedHot:
                case CheckBoxState.CheckedPressed:
                case CheckBoxState.CheckedDisabled:
                    CheckBoxState = CheckBoxState.CheckedNormal;
                    break;
                case CheckBoxState.MixedNormal:
                case CheckBoxState.MixedHot:
                case CheckBoxState.MixedPressed:
                case CheckBoxState.MixedDisabled:
                    CheckBoxState = CheckBoxState.MixedNormal;
                    break;
                case CheckBoxState.UncheckedNormal:
                case CheckBoxState.UncheckedHot:
                case CheckBoxState.UncheckedPressed:
                case CheckBoxState.UncheckedDisabled:
                    CheckBoxState = CheckBoxState.UncheckedNormal;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Inside the bounds, a held left button shows the pressed look, and otherwise the hot
        /// look. The pressed states are not listed as cases, so a pressed box keeps its look while
        /// the pointer moves.
        /// </summary>
        public override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            if (IsReadOnly)
            {
                return;
            }

            if (Bounds.Contains(e.X, e.Y))
            {
                switch (CheckBoxState)
                {
                    case CheckBoxState.CheckedNormal:
                    case CheckBoxState.CheckedHot:
                    case CheckBoxState.CheckedDisabled:
                        CheckBoxState = e.Button == MouseButtons.Left
                             ? CheckBoxState.CheckedPressed : CheckBoxState.CheckedHot;
                        break;
                    case CheckBoxState.MixedNormal:
                    case CheckBoxState.MixedHot:
                    case CheckBoxState.MixedDisabled:
                        CheckBoxState = e.Button == MouseButtons.Left
                             ? CheckBoxState.MixedPressed : CheckBoxState.MixedHot;
                        break;
                    case CheckBoxState.UncheckedNormal:
                    case CheckBoxState.UncheckedHot:
                    case CheckBoxState.UncheckedDisabled:
                        CheckBoxState = e.Button == MouseButtons.Left
                            ? CheckBoxState.UncheckedPressed : CheckBoxState.UncheckedHot;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Return or Space toggles the state unless an earlier handler has already marked the key
        /// as handled.
        /// </summary>
        public override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            if (IsReadOnly)
            {
                return;
            }

            if (!e.Handled)
            {
                if (e.KeyCode == Keys.Return || e.KeyCode == Keys.Space)
                {
                    IsActive = !IsActive;
                }
            }
        }


        /// <summary>
        /// A new delegate instance removes the handler because delegate equality compares the
        /// target and the method. Setting the snapshot to null makes a second Dispose skip the
        /// loop.
        /// </summary>
        public override void Dispose()
        {
            if (m_SelectedActivatableObjects != null)
            {
                foreach (object obj in m_SelectedActivatableObjects)
                {
                    IActivatable activatable = obj as IActivatable;

                    if (activatable != null)
                    {
                        activatable.ActiveStateChanged -= new ActiveStateChangedEventHandler(OnActiveStateChanged);
                    }
                }
            }

            m_SelectedActivatableObjects = null;
            base.Dispose();
        }

        #endregion
    }
}
