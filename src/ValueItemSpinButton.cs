/*
 * Numeric value cell that draws a small spin button at the right edge of its text and decides, on
 * every paint, whether that button is hidden, disabled or active. The button is created once, when
 * Core is first set, and takes this item as its parent window, so its capture, cursor and repaint
 * requests go to the grid. Changes to the IncrementInfo's dirty state or content enable or disable
 * the button between paints. Mouse move, leave and double-click inside the button's rectangle are
 * forwarded to it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using torneTec.Visualization.Common;
using torneTec.Visualization.SpinButton;

namespace torneTec.Visualization.PropertyGrid
{
    internal class ValueItemSpinButton : ValueItemBaseSpinButton
    {
        private IntegerSpinButton m_DummyButton = null;
        /// <summary>
        /// When set, Draw skips the button entirely.
        /// </summary>
        private bool m_IsInvisible = false;
        /// <summary>
        /// Records whether the pointer was last inside the button, so a single leave is sent when
        /// it moves out while still in the cell.
        /// </summary>
        private bool m_DummyButtonEntered = false;
        public override Core Core
        {
            get
            {
                return base.Core;
            }
            set
            {
                if (this.Core == null)
                {
                    base.Core = value;
                    // The button is 17 by 16 pixels and ends one pixel before the cell's right
                    // edge. A cell at X 100 with width 200 puts it at X 282.
                    m_DummyButton = new IntegerSpinButton(new Rectangle(this.Bounds.X + this.Bounds.Width - 18, this.Bounds.Y, 17, 16), this);
                    // When read-only or without a setter, the button starts disabled; a double
                    // value with no IncrementInfo also hides it.
                    if (Property.IsReadOnly || !Property.HasSet)
                    {
                        m_DummyButton.SetDisabled(true);
                        if (Property.Value != null && Property.Value.GetType() == typeof(double))
                        {
                            if (Property.IncrementInfo == null)
                            {
                                m_IsInvisible = true;
                            }
                        }
                    }
                    else
                    {
                        // is not readonly
                        if (Property.Value != null && !Property.IsDirty && Property.Value.GetType() == typeof(double))
                        {
                            // A clean double value without IncrementInfo is disabled and hidden;
                            // dirty doubles and all other values start enabled.
                            if (Property.IncrementInfo == null)
                            {
                                m_DummyButton.SetDisabled(true);
                                m_IsInvisible = true;
                            }
                            else
                            {
                                m_DummyButton.SetDisabled(false);
                            }
                        }
                        else
                        {
                            m_DummyButton.SetDisabled(false);
                        }
                    }

                    // A dirty IncrementInfo disables the button last, overriding the choices
                    // above.
                    if (Property.IncrementInfo != null && Property.IncrementInfo.IsDirty)
                    {
                        m_DummyButton.SetDisabled(true);
                    }
                }
            }
        }

        public override BasePropertyHolder Property
        {
            get
            {
                return base.Property;
            }
            set
            {
                base.Property = value;
                if (base.Property.IncrementInfo != null)
                {
                    // Both handlers are removed again in Dispose.
                    base.Property.IncrementInfo.DirtyStateChange += new DirtyStateEventHandler(IncrementInfo_DirtyStateChange);
                    base.Property.IncrementInfo.IncrementInfoChanged += new IncrementInfoEventHandler(IncrementInfo_IncrementInfoChanged);
                }
            }
        }

        private void IncrementInfo_DirtyStateChange(object sender, DirtyStateEventArgs eventArgs)
        {
            if (m_DummyButton != null)
            {
                if (eventArgs.IsDirty == true)
                {
                    m_DummyButton.SetDisabled(true);
                }
                else
                {
                    m_DummyButton.SetDisabled(false);
                }
            }
        }

        private void IncrementInfo_IncrementInfoChanged(object sender, IncrementInfoEventArgs eventArgs)
        {
            if (m_DummyButton != null)
            {
                if (Property.IncrementInfo != null)
                {
                    // Any change that leaves an IncrementInfo in place enables the button, even if
                    // that IncrementInfo is dirty.
                    m_DummyButton.SetDisabled(false);
                }
                else
                {
                    m_DummyButton.SetDisabled(true);
                }
            }
        }

        public override void Dispose()
        {
            if (base.Property.IncrementInfo != null)
            {
                // Removing works with new delegate instances because delegates with the same
                // target and method compare equal.
                base.Property.IncrementInfo.DirtyStateChange -= new DirtyStateEventHandler(IncrementInfo_DirtyStateChange);
                base.Property.IncrementInfo.IncrementInfoChanged -= new IncrementInfoEventHandler(IncrementInfo_IncrementInfoChanged);
            }
            base.Dispose();
        }

        public override void Draw(PaintEventArgs e)
        {
            base.Draw(e);
            if (m_DummyButton != null)
            {
                // When the property is read-only by its own flag (not by dependencies or parent)
                // or has no setter, the button is disabled. It is also hidden when the value is
                // non-null and there is no IncrementInfo.
                if ((Property.IsReadOnly && !Property.IsReadOnlyByDependencies &&
                    !Property.IsReadOnlyByParent) || !Property.HasSet)
                {
                    m_DummyButton.SetDisabled(true);
                    if (Property.Value != null)
                    {
                        if (Property.IncrementInfo == null)
                        {
                            m_IsInvisible = true;
                        }
                    }
                }
                else
                {
                    // Otherwise the button is shown unless a rule below hides it.
                    m_IsInvisible = false;

                    // When read-only through dependencies or parent, a double without
                    // IncrementInfo is hidden. The button is also hidden when the parent is a
                    // value-type property that is read-only by its own flag; otherwise it is only
                    // disabled.
                    if (Property.IsReadOnlyByDependencies || Property.IsReadOnlyByParent)
                    {
                        if (Property.IncrementInfo == null && Property.PropertyType == typeof(double))
                        {
                            m_IsInvisible = true;
                        }
                        else 
                        {
                            if (Property.Parent != null && 
                                Property.Parent.PropertyDescriptor.PropertyType.IsValueType && 
                                Property.Parent.IsReadOnly && 
                                !Property.Parent.IsReadOnlyByDependencies &&
                                !Property.Parent.IsReadOnlyByParent)
                            {
                                m_IsInvisible = true;
                            }
                            else
                            {
                                m_DummyButton.SetDisabled(true);
                            }
                        }
                    }
                    else if (Property.PropertyType == typeof(double) || Property.PropertyType == typeof(float))
                    {
                        if (Property.IncrementInfo == null)
                        {
                            m_DummyButton.SetDisabled(true);
                            m_IsInvisible = true;
                        }
                        else
                        {
                            if (Property.IncrementInfo.IsDirty == true)
                            {
                                m_DummyButton.SetDisabled(true);
                            }
                            else
                            {
                                m_DummyButton.SetDisabled(false);
                            }
                        }
                    }
                    else if (Property.IsDirty)
                    {
                        m_DummyButton.SetDisabled(true);
                    }
                    else
                    {
                        m_DummyButton.SetDisabled(false);
                    }
                }
                if (m_IsInvisible == false)
                {
                    // The rectangle is recomputed from Bounds on every paint, so it follows any
                    // change of the cell's position or size.
                    m_DummyButton.Rect = new Rectangle(this.Bounds.X + this.Bounds.Width - 18, this.Bounds.Y, 17, 16);
                    m_DummyButton.Draw(e);
                }
            }
        }

        public override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (EditControl != null)
            {
                // Repaints the button area once the base class has handed the press to the edit
                // control.
                this.Core.Invalidate(this.m_DummyButton.Rect);
            }
        }

        public override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            if (m_DummyButton.Rect.Contains(e.Location))
            {
                m_DummyButton.OnMouseDoubleClick(e);
            }
        }

        public override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (m_DummyButton.Rect.Contains(e.Location))
            {
                m_DummyButton.OnMouseMove(e);
                m_DummyButtonEntered = true;
                this.Core.Invalidate(m_DummyButton.Rect);
            }
            else
            {
                if (m_DummyButton != null && m_DummyButtonEntered == true)
                {
                    m_DummyButtonEntered = false;
                    m_DummyButton.OnMouseLeave(e);
                    this.Core.Invalidate(m_DummyButton.Rect);
                }
            }
        }

        public override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            if (m_DummyButton != null)
            {
                m_DummyButtonEntered = false;
                m_DummyButton.OnMouseLeave(e);
                this.Core.Invalidate(m_DummyButton.Rect);
            }
        }
    }
}
