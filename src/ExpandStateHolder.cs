namespace torneTec.Visualization.PropertyGrid
{
	using System;
	using System.Collections.Generic;

	public class ExpandStateHolder
	{
		private bool m_IsExpanded;
		/// <summary>
		/// Children are keyed by name and type together; adding the same pair twice throws.
		/// </summary>
		private readonly Dictionary<PropertyDefinition, ExpandStateHolder> m_Childs 
			= new Dictionary<PropertyDefinition, ExpandStateHolder>();

		#region Construction and Destruction

		/// <summary>
		/// Initializes a new instance of the <see cref="ExpandStateHolder"/> class.
		/// </summary>
		/// <param name="propertyName">Name of the property.</param>
		/// <param name="propertyType">Type of the property.</param>
		/// <param name="isExpanded">if set to <c>true</c> [is expanded].</param>
		public ExpandStateHolder(string propertyName, Type propertyType, bool isExpanded)
		{
			this.ItemName = propertyName;
			this.PropertyType = propertyType;
			this.m_IsExpanded = isExpanded;
		}

		#endregion
		
		public string ItemName { get; set; }

		public Type PropertyType { get; set; }

		public ExpandStateHolder CreateStateHolder(string propertyName, Type propertyType, bool isExpanded)
		{
			ExpandStateHolder holder = new ExpandStateHolder(propertyName, propertyType, isExpanded);
			this.m_Childs.Add(new PropertyDefinition(propertyName, propertyType), holder);
			return holder;
		}

		/// <summary>
		/// Gets the expanded state.
		/// </summary>
		/// <param name="owningObject">The owning object.</param>
		/// <returns>The expanded state</returns>
		public bool GetExpandedState(object owningObject)
		{
			// owningObject is not used; one state is shared by every object.
			return this.m_IsExpanded;
		}

		/// <summary>
		/// Sets the expanded state.
		/// </summary>
		/// <param name="owningObject">The owning object.</param>
		/// <param name="state">if set to <c>true</c> [state].</param>
		public void SetExpandedState(object owningObject, bool state)
		{
			this.m_IsExpanded = state;
		}

		/// <summary>
		/// Tryes to get the state.
		/// </summary>
		/// <param name="propertyName">Name of the property.</param>
		/// <param name="propertyType">Type of the property.</param>
		/// <param name="selectedObject">The selected object.</param>
		/// <param name="expStateHolder">The exp state holder.</param>
		public bool TryGetState(
			string propertyName, 
			Type propertyType, 
			object selectedObject,
			out ExpandStateHolder expStateHolder)
		{
			return this.m_Childs.TryGetValue(new PropertyDefinition(propertyName, propertyType), out expStateHolder);
		}
	}
}
