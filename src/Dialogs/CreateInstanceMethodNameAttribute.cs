using System;

namespace torneTec.Visualization.PropertyGrid.Dialogs
{
	/// <summary>
	///   <para>Applying a <see cref="CreateInstanceMethodNameAttribute"/> to a property inside an 
	///   <see cref="System.Windows.Forms.PropertyGrid"/> object enables the user to set a new 
	///   object in the <see cref="System.Windows.Forms.PropertyGrid"/>, using a strongly typed way.</para>
    ///   
    ///   <para>To achieve this the property has to implement an empty constructor. The <see cref="CreateInstanceMethodNameAttribute"/>
	///   contains a public method <see 
	///   cref="CreateInstanceMethodNameAttribute.MethodName"/>. This method has to be implemented 
	///   by the user. The return type of this method has to be the owning property type. So you 
	///   are able to return every inherited type of this property type.</para>
    ///   
    ///   <para>Example with a selected ImageCache object in an Sample project:<br></br>Dim mycache 
	///   = New Sample.MemorySampleImageCacheImplementation()<br></br>return mycache</para>
	/// </summary>
	[CLSCompliant (false)]
	[AttributeUsage (AttributeTargets.Property, AllowMultiple = false)]
	public class CreateInstanceMethodNameAttribute: Attribute
	{
		/// <summary>
		/// Initializes a new attribute.
		/// </summary>
		/// <param name="methodName">The name of the static method to create a new object.</param>
		public CreateInstanceMethodNameAttribute (string methodName)
		{
			// Only the name is stored here; the method is looked up and called elsewhere, so a
			// wrong name does not fail until that lookup.
			MethodName = methodName;
		}

		/// <summary>
		/// Gets the method name of the static create method, used to create a new type instance.
		/// </summary>
		/// <value>The method name.</value>
		public string MethodName { get; private set; }
	}
}
