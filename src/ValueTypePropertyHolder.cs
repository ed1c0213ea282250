using System;
using System.ComponentModel;
using System.Reflection;

namespace torneTec.Visualization.PropertyGrid
{
    /// <summary>
    /// Holds informations for a property of a value type
    /// </summary>
    internal class ValueTypePropertyHolder:BasePropertyHolder
    {
        /// <summary>
        /// Holds if the value has been read already from the underlying object properties. With this flag we want to avoid to read
        /// for every call of the value the properties again. 
        /// </summary>
        private bool m_IsInitialized;

        /// <summary>
        /// Initializes a new instance of the <see cref="ValueTypePropertyHolder"/> class.
        /// </summary>
        /// <param name="reflectedObject">The array of <see cref="System.Object"/> to look for properties in.</param>
        /// <param name="reflectedObjectType">The type of the reflected objects.</param>
        /// <param name="propertyDescriptions">The array of <see cref="System.ComponentModel.PropertyDescriptor"/> to be used when accessing the object properties.</param>
        /// <param name="core">The grid core instance.</param>
        public ValueTypePropertyHolder(Object[] reflectedObject, Type reflectedObjectType, PropertyDescriptor[] propertyDescriptions, ICore core)
            : base(reflectedObject, reflectedObjectType, propertyDescriptions, core)
        {
        }

        /// <summary>
        /// Gets or sets the parent of this instance.
        /// </summary>
        /// <remarks><para>
        /// The set operation overrides the <see cref="M:torneTec.Visualization.PropertyGrid.BasePropertyHolder.Parent" /> property
        /// and subcribes to the
        /// <see cref="E:torneTec.Visualization.PropertyGrid.BasePropertyHolder.InternalValueChanged">InternalValueChanged</see>
        /// event when the parent is an <see cref="ExpandablePropertyHolder" />. This enables the value type property to monitor changes made to the object within the <see cref="ExpandablePropertyHolder">parent</see>.
        /// </para>
        /// </remarks>
        public override BasePropertyHolder Parent
        {
            get
            {
                return base.Parent;
            }
            set
            {
                base.Parent = value;
                // Only an expandable parent is observed, so changes to the parent object are
                // passed on as changes of this value.
                if (value is ExpandablePropertyHolder)
                {
                    value.InternalValueChanged += new ValueChangeEventHandler(Parent_InternalValueChanged);
                }
            }
        }

        /// <summary>
        /// Handles the ValueChanged event of the value control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="eventArgs">The <see cref="ValueChangeEventArgs"/> instance containing the event data.</param>
        private void Parent_InternalValueChanged(object sender, ValueChangeEventArgs eventArgs)
        {
            NotifyPropertyValueChanged(this, new EventArgs());
        }

        #region public methods

        /// <summary>
        /// Gets or sets the value of the property inside its reflected objects.
        /// </summary>
        /// <value>The value of the property.</value>
        /// <remarks>If the undo stack of the grid is enabled, a value change within the property grid 
        /// will be recorded on the undo stack of the grid.
        /// </remarks>
        public override object Value
        {
            get
            {
                object value = null, lastValue = null;
                // A cached value is returned when already read and not marked dirty, or while the
                // core blocks reads.
                if ((m_IsInitialized && !IsValueDirty) || this.Core.PreventGetValue)
                {
                    return LastValue;
                }
                IsValueDirty = false;
                bool first = true;
                IsDirty = false;
                for (int i = 0; i < ReflectedObjects.Length; i++)
                {
                    object o = Parent.GetSingleValue(i);
                    if (o != null)
                    {
                        PropertyInfo pi = o.GetType().GetProperty(PropertyDescriptor.Name);
                        if (pi != null)
                        {
                            try
                            {
                                lastValue = pi.GetValue(o, null);
                                // When selected objects hold different values, IsDirty is set and
                                // null is returned; without a custom comparer values are compared
                                // by ToString, and null differs from any other value.
                                if (!first && (lastValue != null || value != null))
                                {
                                    if (CustomComparer != null)
                                    {
                                        if (CustomComparer.Compare(lastValue, value) != 0)
                                        {
                                            IsDirty = true;
                                            LastValue = null;
                                            value = null;
                                            break;
                                        }
                                    }
                                    else if (lastValue == null || value == null || lastValue.ToString() != value.ToString())
                                    {
                                        IsDirty = true;
                                        LastValue = null;
                                        value = null;
                                        break;
                                    }
                                }
                            }
                            catch
                            {
                                // Any exception from a property getter makes the whole value null.
                                return null;
                            }
                        }
                    }
                    first = false;
                    value = lastValue;
                    LastValue = value;
                    m_IsInitialized = true;
				}
                return value;
            }
            set
            {
                if (PreventSetValue)
                {
                    return;
                }
                // The whole write across all selected objects is recorded as one undo step.
                if ((this.Core.UndoStack != null) && this.Core.UndoStackEnabled)
                {
                    this.Core.UndoStack.StartRecording(Properties.Resources.UNDOSTACK);
                }
                // The lock marks the write as coming from the grid, so list change handlers ignore
                // the resulting events.
                PropertyGridValueChangeLock = true;
                for (int i = 0; i < ReflectedObjects.Length; i++)
                {
                    object o = Parent.GetSingleValue(i);
                    if (o != null)
                    {
                        PropertyInfo pi = o.GetType().GetProperty(PropertyDescriptor.Name);

                        try
                        {
                            if (pi != null)
                            {
                                // The parent's value is written back after setting, because for
                                // value types GetSingleValue may return a boxed copy and the
                                // change would otherwise be lost.
                                pi.SetValue(o, value, null);
                            }
                            Parent.SetSingleValue(i, o);
                        }
                        catch
                        {
                            // A failing write ends the loop; the lock and the undo recording are
                            // still ended below.
                            break;
                        }
                    }
                    // Marked dirty before the reports, so listeners read what the objects now
                    // store.
                    IsValueDirty = true;
                    this.Core.OnValueChanged(ReflectedObjects[0], Name);
                    OnPropertyValueChanged();
                }
                PropertyGridValueChangeLock = false;
                if (Parent != null)
                {
                    Parent.NotifyPropertyValueChanged(this, new EventArgs());
                }
                if ((this.Core.UndoStack != null) && this.Core.UndoStackEnabled)
                {
                    this.Core.UndoStack.StopRecording();
                }
            }
        }
        /// <summary>
        /// Releases resources used in this instance.
        /// </summary>
        /// <remarks>After the call of dispose this instance of the <see cref="ValueTypePropertyHolder"/> class unregisteres from 
        /// <see cref="E:torneTec.Visualization.PropertyGrid.BasePropertyHolder.InternalValueChanged">parents InternalValueChanged</see> (if it is not null).
        /// </remarks>
        public override void Dispose()
        {
            base.Dispose();
            if (Parent != null && Parent is ExpandablePropertyHolder)
            {
                Parent.InternalValueChanged -= new ValueChangeEventHandler(Parent_InternalValueChanged);
            }
        }
        #endregion
    }
}
