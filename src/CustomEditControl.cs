/*
 * Hosts a control created at run time from the property holder's CustomControlType inside a grid
 * cell editor, filling the panel with it. If that control implements
 * IGridCellEditingControlProvider, it receives the property holder and the grid. Focus, reset,
 * write and clipboard calls are then forwarded to it; otherwise those calls do only the base
 * behaviour. A write through the provider marks the holder dirty and raises its change
 * notification.
 */
using System;
using System.Windows.Forms;

namespace torneTec.Visualization.PropertyGrid
{
    internal class CustomEditControl : BaseEditControl
    {
        private Control m_CustomControl;

        // Methods

        public CustomEditControl(Core core, BasePropertyHolder holder) : base(core, holder)
        {
            // CreateInstance needs a public parameterless constructor. A type that is not a
            // Control yields null through the as cast, which leaves the panel empty and makes
            // every ControlProvider call a no-op.
            this.m_CustomControl = Activator.CreateInstance(base.PropertyHolder.CustomControlType) as Control;
            if (this.m_CustomControl != null)
            {
                IGridCellEditingControlProvider controlProvider = this.m_CustomControl as IGridCellEditingControlProvider;
                if (controlProvider != null)
                {
                    controlProvider.PropertyHolder = base.PropertyHolder;
                    controlProvider.PropertyGridContainer = base.Core;
                }
                base.Controls.Add(this.m_CustomControl);
                this.m_CustomControl.Dock = DockStyle.Fill;
                // The hosted control has the focus, so its keys go to this panel: Escape and Enter close the cell.
                this.m_CustomControl.KeyDown += new KeyEventHandler(CustomControl_KeyDown);
            }
        }

        private void CustomControl_KeyDown(object sender, KeyEventArgs e)
        {
            this.OnKeyDown(e);
        }

        public override void CopyAll()
        {
            base.CopyAll();
            // The base copy runs first. The hosted control copies only when it also implements the
            // copy-paste provider interface.
            IGridCellEditingControlCopyPasteProvider controlProvider = this.ControlProvider as IGridCellEditingControlCopyPasteProvider;
            if (controlProvider != null)
            {
                controlProvider.CopyAll();
            }
        }

        public override void CutAll()
        {
            base.CutAll();
            IGridCellEditingControlCopyPasteProvider controlProvider = this.ControlProvider as IGridCellEditingControlCopyPasteProvider;
            if (controlProvider != null)
            {
                controlProvider.CutAll();
            }
        }

        public override void FocusedEditControl()
        {
            if (this.ControlProvider != null)
            {
                this.ControlProvider.FocusEditControl();
            }
        }

        public override void PasteAll()
        {
            base.PasteAll();
            IGridCellEditingControlCopyPasteProvider controlProvider = this.ControlProvider as IGridCellEditingControlCopyPasteProvider;
            if (controlProvider != null)
            {
                // PasteAll maps to the provider's Paste method.
                controlProvider.Paste();
            }
        }

        public override void ResetValue()
        {
            if (this.ControlProvider != null)
            {
                this.ControlProvider.ResetValue();
            }
        }

        public override void WriteValue()
        {
            if (this.ControlProvider != null)
            {
                this.ControlProvider.WriteValue();
                if (base.PropertyHolder != null)
                {
                    // The holder is flagged dirty and notified after every provider write, whether
                    // or not the value actually changed.
                    base.PropertyHolder.IsValueDirty = true;
                    base.PropertyHolder.OnPropertyValueChanged();
                }
            }
        }

        // Properties

        public Control CustomControl
        {
            get
            {
                return this.m_CustomControl;
            }
            // Assigning only replaces the field. The new control is not added to Controls, docked
            // or hooked for keys, but ControlProvider follows it.
            set
            {
                this.m_CustomControl = value;
            }
        }

        public override bool EditControlHasFocus
        {
            get
            {
                // Always false, even while the hosted control holds the focus.
                return false;
            }
        }

        public IGridCellEditingControlProvider ControlProvider
        {
            get
            {
                // Recomputed from the current control on every read, so it tracks any value
                // assigned to CustomControl.
                return (this.m_CustomControl as IGridCellEditingControlProvider);
            }
        }
    }
}
