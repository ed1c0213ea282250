/*
 * Watches a property on every reflected object that implements INotifyPropertyChanged and asks the
 * core to recompute activation state whenever that property changes. The constructor adds the
 * handler and Dispose removes it under the same two conditions, so the subscriptions added and
 * removed always match.
 */
using System;
using System.ComponentModel;

namespace torneTec.Visualization.PropertyGrid
{
    class ActivationPropertyHolder : BasePropertyHolder
    {
        public ActivationPropertyHolder(
            Object[] reflectedObject,
            System.Type reflectedObjectType,
            PropertyDescriptor[] propertyDescriptions,
            ICore core)
            : base(reflectedObject, reflectedObjectType, propertyDescriptions, core)
        {
            // Subscribes only when the descriptor supports change events and the object implements
            // INotifyPropertyChanged. Dispose repeats this test so that each handler added here is
            // removed there.
            if (this.PropertyDescriptor.SupportsChangeEvents == true)
            {
                foreach (Object reflected in this.ReflectedObjects)
                {
                    if (reflected is System.ComponentModel.INotifyPropertyChanged)
                        this.PropertyDescriptor.AddValueChanged(reflected, ActivationPropertyValueChanged);
                }
            }
        }

        #region methods

        /// <summary>
        /// Returns false, so this holder never reports itself read-only globally.
        /// </summary>
        internal override bool IsReadOnlyGlobal
        {
            get { return false; }
        }

        public override void Dispose()
        {
            if (this.PropertyDescriptor.SupportsChangeEvents == true)
            {
                foreach (Object reflected in this.ReflectedObjects)
                {
                    if (reflected is System.ComponentModel.INotifyPropertyChanged)
                        this.PropertyDescriptor.RemoveValueChanged(reflected, ActivationPropertyValueChanged);
                }
            }            
            // Handlers are removed before the base cleanup runs.
            base.Dispose();
        }

        internal void ActivationPropertyValueChanged(object sender, System.EventArgs e)
        {
            // Any change on any reflected object triggers the same full update. The sender is not
            // used.
            this.Core.UpdateActivationState();
        }
        #endregion
    }
}
