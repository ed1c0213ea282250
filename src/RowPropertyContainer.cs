/*
 * Represents one table item as an expandable property container. Its children are one container
 * per property descriptor that the parent table lists for its items, and it relays change
 * notifications from reflected objects that implement INotifyListItemChanged. The constructor
 * subscribes to those objects and Dispose unsubscribes from them. UpdateChildren fills and sorts
 * Children; it reads a TablePropertyContainer parent and the first reflected object.
 */
namespace torneTec.Visualization.PropertyGrid
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Reflection;

	using torneTec.Runtime.InterfaceDefinitions;

	/// <summary>
	/// This property holder holds refenece type, for example a member of a <see cref="BindingList{T}"/>.
	/// </summary>
	internal class RowPropertyContainer : ExpandablePropertyContainer
	{
		/// <summary>
		/// Backing delegate for ListItemChanged.
		/// </summary>
		private EventHandler ListItemChangedEvent;

		/// <summary>
		/// Filled by UpdateChildren and returned as Children.
		/// </summary>
		private readonly List<PropertyContainer> propertyContainers = new List<PropertyContainer>();

		#region Construction and Destruction

		/// <summary>
		/// Initializes a new instance of the <see cref="RowPropertyContainer"/> class.
		/// </summary>
		/// <param name="context">The context in wich this container is embedded.</param>
		public RowPropertyContainer(PropertyContainerContext context) : base(context)
		{
			foreach (object reflectedObject in this.ReflectedObjects)
			{
				INotifyListItemChanged proxyChanged = reflectedObject as INotifyListItemChanged;

				if (proxyChanged != null)
				{
					proxyChanged.ListItemChanged += this.ReflectedObject_ListItemChanged;
				}
			}
		}

		#endregion

		#region Auto-Implemented Properties

		public override List<PropertyContainer> Children
		{
			get
			{
				return this.propertyContainers;
			}
		}

		protected internal int Index { get; set; }
		#endregion

		#region Implemented Abstract Properties

		internal override string DisplayName
		{
			get
			{
				// Built from ToString of the reflected objects: the shared text when all agree,
				// "---" as soon as two differ, and null when there are none. ["A", "A"] gives "A";
				// ["A", "B"] gives "---".
				string displayName = null;
				string name;

				foreach (object reflectedObject in this.ReflectedObjects)
				{
					name = reflectedObject.ToString();
					if (displayName == null)
					{
						displayName = name;
					}
					else
					{
						if (name != displayName)
						{
							displayName = "---";
							break;
						}
					}
				}

				return displayName;
			}
		}

		internal override bool IsValueOutdated
		{
			set
			{
				// Whatever value is set here, every child is marked outdated with true.
				base.IsValueOutdated = value;

				foreach (PropertyContainer container in this.Children)
				{
					container.IsValueOutdated = true;
				}
			}
		}
		#endregion

		#region Properties

		private TablePropertyContainer ParentTableHolder
		{
			get
			{
				return this.Parent as TablePropertyContainer;
			}
		}

		#endregion

		#region Public Methods
		#region Event Definitions
		internal event EventHandler ListItemChanged
		{
			add
			{
				// Handlers are combined and swapped in with a compare-exchange loop; the swap
				// succeeds only if the field still holds the delegate read before, otherwise it
				// retries, so concurrent subscriptions don't overwrite each other.
				EventHandler handler = this.ListItemChangedEvent;
				EventHandler assumed;

				do
				{
					assumed = handler;
					EventHandler combined = (EventHandler)Delegate.Combine(assumed, value);
					handler = System.Threading.Interlocked.CompareExchange(ref this.ListItemChangedEvent, combined, assumed);
				} while (handler != assumed);
			}
				
			remove
			{
				EventHandler handler = this.ListItemChangedEvent;
				EventHandler assumed;
				do
				{
					assumed = handler;
					EventHandler combined = (EventHandler) Delegate.Remove(assumed, value);
					handler = System.Threading.Interlocked.CompareExchange(ref this.ListItemChangedEvent, combined, assumed);
				} while (handler != assumed);
			}
		}
		#endregion
		
		/// <summary>
		/// Releases all resources used by this instance.
		/// </summary>
		public override void Dispose()
		{
			foreach (object reflectedObject in this.ReflectedObjects)
			{
				INotifyListItemChanged proxyChanged = reflectedObject as INotifyListItemChanged;

				if (proxyChanged != null)
				{
					proxyChanged.ListItemChanged -= this.ReflectedObject_ListItemChanged;
				}
			}

			base.Dispose();
		}

		/// <summary>
		/// Creates a <see cref="PropertyContainer"/> for every property of the the item contained in the referenced
		/// <see cref="PropertyHolder"/>.
		/// </summary>
		internal override void UpdateChildren()
		{
			// ReflectionHelper fills this map from the first reflected object's type, keyed by
			// property name; each child later looks up its own name here.
			Dictionary<string, PropertyDescriptor> interfaceDescriptors = new Dictionary<string, PropertyDescriptor>();

			ReflectionHelper.GetPropertiesDeclaredInInterfaces(
				this.PropertyDescriptor, 
				this.ReflectedObjects[0].GetType(), 
				ref interfaceDescriptors);
			
			foreach (PropertyDescriptor propertyDescriptor in this.ParentTableHolder.ListMemberPropertyDescriptors)
			{
				// Descriptors without a converter produce no child. Both results of the
				// converter's GetProperties lead to the same child; the value is only tested for
				// null.
				if (propertyDescriptor.Converter != null)
				{
					PropertyDescriptorCollection converterProperties =
						propertyDescriptor.Converter.GetProperties(this.ReflectedObjects[0]);

					PropertyDescriptor[] propertyDescriptors
						= new PropertyDescriptor[this.ReflectedObjects.Length];

					// The same descriptor is repeated once for each reflected object, so the
					// child's context pairs every object with it.
					for (int j = 0; j < this.ReflectedObjects.Length; j++)
					{
						propertyDescriptors[j] = propertyDescriptor;
					}

					PropertyContainerContext context =
						new PropertyContainerContext(
						this.ReflectedObjects, 
						propertyDescriptors, 
						this, 
						this.Core);
					
					if (converterProperties == null)
					{
						PropertyContainer child = new PropertyContainer(context);
						PropertyDescriptor selectedDescriptor = null;
						// When a name has no interface descriptor, TryGetValue leaves the out
						// value null, so the child gets null.
						interfaceDescriptors.TryGetValue(child.Name, out selectedDescriptor);
						child.PropertyDescriptorFromInterface = selectedDescriptor;
						this.propertyContainers.Add(child);
					}
					else
					{
						PropertyContainer child = new PropertyContainer(context);
						PropertyDescriptor selectedDescriptor = null;
						interfaceDescriptors.TryGetValue(child.Name, out selectedDescriptor);
						child.PropertyDescriptorFromInterface = selectedDescriptor;
						this.propertyContainers.Add(child);
					}
				}
			}

			this.propertyContainers.Sort(this.CellSort);
		}
		#endregion

		/// <summary>
		/// Containers with a SortOrderID come first when it is positive and after the others when
		/// it is zero or negative. Two IDs sort in descending order, so 3 comes before 1. When
		/// neither has an ID, display names decide through string.CompareTo.
		/// </summary>
		private int CellSort(PropertyContainer h1, PropertyContainer h2)
		{
			if (h2.SortOrderID != null)
			{
				if (h1.SortOrderID != null)
				{
					if (h2.SortOrderID > h1.SortOrderID && h2.SortOrderID.HasValue && h1.SortOrderID.HasValue)
					{
						return 1;
					}

					if (h2.SortOrderID == h1.SortOrderID && h2.SortOrderID.HasValue == h1.SortOrderID.HasValue)
					{
						return 0;
					}

					return -1;
				}

				if (h2.SortOrderID > 0 && h2.SortOrderID.HasValue)
				{
					return 1;
				}

				return -1;
			}

			if (h1.SortOrderID != null)
			{
				if (h1.SortOrderID > 0 && h1.SortOrderID.HasValue)
				{
					return -1;
				}
				else
				{
					return 1;
				}
			}
			
			return h1.DisplayName.CompareTo(h2.DisplayName);
		}

		private void ReflectedObject_ListItemChanged(object sender, EventArgs e)
		{
			// Relays the notification to this container's own subscribers, with this container as
			// the sender.
			if (this.ListItemChangedEvent != null)
			{
				this.ListItemChangedEvent(this, new EventArgs());
			}
		}
	}
}
