/*
 * Keeps the grid's activation state in step with one property. While the container lives, every
 * reflected object that implements INotifyPropertyChanged has a value-changed handler on it, and
 * each notification asks the core to recompute activation.
 */
using System;
using System.ComponentModel;

namespace torneTec.Visualization.PropertyGrid {
    /// <summary>
    /// A property container which updates the activation state of the grid whenever the watched property changes.
    /// </summary>
    internal class ActivationPropertyContainer : PropertyContainer {

        public ActivationPropertyContainer(
            PropertyContainerContext context) :
            base(context) {
            // Handlers are attached only when the descriptor supports change events, and only to
            // objects implementing INotifyPropertyChanged.
            if(PropertyDescriptor.SupportsChangeEvents) {
                foreach (object o in this.ReflectedObjects) {
                    if (o is INotifyPropertyChanged) {
                        PropertyDescriptor.AddValueChanged(o, ActivationPropertyValueChanged);
                    }
                }
            }
        }

        /// <summary>
        /// Always false, so this container never counts as globally read-only.
        /// </summary>
        internal override bool IsReadOnlyGlobal {
            get { return false; }
        }

        public override void Dispose() {
            // Uses the same checks as the constructor, so each handler added there is removed
            // before the base container is disposed.
            if (PropertyDescriptor.SupportsChangeEvents) {
                foreach (object o in ReflectedObjects) {
                    if (o is INotifyPropertyChanged) {
                        PropertyDescriptor.RemoveValueChanged(o, ActivationPropertyValueChanged);
                    }
                }
            }
            base.Dispose();
        }

        internal void ActivationPropertyValueChanged(object sender, EventArgs e) {
            Core.UpdateActivationState();
        }
    }
}
