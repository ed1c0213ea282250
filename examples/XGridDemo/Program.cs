/*
 * Starts a Windows Forms window filled by an XGrid that shows one Sample object, whose attributes
 * sort its properties into named categories, each with a description.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using torneTec.Visualization.PropertyGrid;

namespace XGridDemo
{
	/// <summary>
	/// The kinds of shape that <see cref="Sample"/> offers.
	/// </summary>
	public enum Shape
	{
		Circle,
		Square,
		Triangle
	}

	/// <summary>
	/// A small object to show in the grid.
	/// </summary>
	public class Sample
	{
		[Category("General"), Description("The name of the sample.")]
		public string Name { get; set; } = "Sample";

		[Category("General"), Description("How many items there are.")]
		public int Count { get; set; } = 3;

		[Category("Look"), Description("Whether the sample is shown.")]
		public bool Visible { get; set; } = true;

		[Category("Look"), Description("The shape that is drawn.")]
		public Shape Shape { get; set; } = Shape.Square;

		/// <summary>
		/// The only property with no Category attribute, so it shows where the grid puts a value
		/// without a category.
		/// </summary>
		[Description("A factor without a category.")]
		public double Factor { get; set; } = 1.5;
	}

	static class Program
	{
		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			Form form = new Form { Text = "XGrid demo", Width = 400, Height = 400 };
			// Docked to fill the form; the new Sample becomes the object whose properties the grid
			// lists.
			form.Controls.Add(new XGrid { Dock = DockStyle.Fill, SelectedObject = new Sample() });
			Application.Run(form);
		}
	}
}
