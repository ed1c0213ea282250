/*
 * PropertyDefinition is a struct, so its default value equality over name and return type lets it
 * serve as a dictionary key; WrappedPredefinedValue pairs a value with the text its ToString
 * returns.
 */
namespace torneTec.Visualization.PropertyGrid
{
	internal struct PropertyDefinition
	{
		public string Name;
		public System.Type ReturnType;

		public PropertyDefinition(string name, System.Type returnType)
		{
			this.Name = name;
			this.ReturnType = returnType;
		}
	}

	internal class WrappedPredefinedValue
	{
		private readonly string m_DisplayString;

		public WrappedPredefinedValue(object value, string displayString)
		{
			this.Value = value;
			this.m_DisplayString = displayString;
		}
		
		public object Value { get; set; }

		public override string ToString()
		{
			return this.m_DisplayString;
		}
	}
}
