using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using torneTec.Visualization.PropertyGrid;

namespace XGridDemo
{
	/// <summary>
	/// The colour well, UITypeEditors and the extended and external grids.
	/// </summary>
	public partial class Sample
	{
		[Category("Editors"), Description("A colour picked in the colour well.")]
		public Color Colour { get; set; } = Color.Red;

		[Category("Editors"), Description("A font chosen in the font dialog.")]
		public Font TextFont { get; set; } = new Font("Arial", 9);

		[Category("Editors"), Description("Where the text sits, picked in a drop-down.")]
		public ContentAlignment Alignment { get; set; } = ContentAlignment.MiddleCenter;

		[Category("Editors"), Description("A grey shade, previewed in the cell."), Editor(typeof(ShadeEditor), typeof(UITypeEditor))]
		public int Shade { get; set; } = 128;

		[Category("Editors"), Description("A frame edited in a drop-down grid."), ExtendedPropertyGrid]
		public Frame Border { get; set; } = new Frame();

		[Category("Editors"), Description("A frame edited in a dialog.")]
		public Frame Spacing { get; set; } = new Frame();
	}

	/// <summary>
	/// A small object without a converter, edited in a grid of its own.
	/// </summary>
	public class Frame
	{
		public int Width { get; set; } = 2;

		public Color Colour { get; set; } = Color.Blue;

		public override string ToString()
		{
			return Width + " px, " + Colour.Name;
		}
	}

	/// <summary>
	/// Drops down a list of grey shades and paints the chosen one in the cell.
	/// </summary>
	public class ShadeEditor : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;
		}

		public override bool GetPaintValueSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override void PaintValue(PaintValueEventArgs e)
		{
			int shade = (int)e.Value;
			using (SolidBrush brush = new SolidBrush(Color.FromArgb(shade, shade, shade)))
			{
				e.Graphics.FillRectangle(brush, e.Bounds);
			}
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			IWindowsFormsEditorService service = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
			ListBox list = new ListBox { Height = 80 };
			list.Items.AddRange(new object[] { 0, 64, 128, 192, 255 });
			list.SelectedItem = value;
			list.Click += delegate { service.CloseDropDown(); };
			service.DropDownControl(list);
			return list.SelectedItem ?? value;
		}
	}
}
