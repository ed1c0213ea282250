using System;

namespace torneTec.Visualization.PropertyGrid
{
	/// <summary>
	/// Shows a bool property as a push button.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
	public class ActionButtonAttribute : Attribute
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ActionButtonAttribute"/> class.
		/// </summary>
		/// <param name="type">How the button behaves.</param>
		/// <param name="description">The button text.</param>
		public ActionButtonAttribute(ActionButtonType type, string description)
		{
			Type = type;
			Description = description;
		}

		/// <summary>
		/// Gets how the button behaves.
		/// </summary>
		public ActionButtonType Type { get; private set; }

		/// <summary>
		/// Gets the button text.
		/// </summary>
		public string Description { get; private set; }
	}
}
