using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using torneTec.Visualization.PropertyGrid;

namespace XGridDemo
{
	/// <summary>
	/// Expandable properties and a list shown as a table.
	/// </summary>
	public partial class Sample
	{
		[Category("Tables"), Description("A point, expanded into X and Y.")]
		public Point Origin { get; set; } = new Point(10, 20);

		[Category("Tables"), Description("A nested object, expanded at the start."), Expanded(true)]
		public Placement Placement { get; set; } = new Placement();

		[Category("Tables"), Description("Layers shown as a table.")]
		public LayerList Layers { get; set; } = new LayerList();
	}

	/// <summary>
	/// An object with a point and a size, expanded by its converter.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class Placement
	{
		public Point Location { get; set; } = new Point(1, 2);

		public Size Size { get; set; } = new Size(30, 40);

		public override string ToString()
		{
			return Location + " " + Size;
		}
	}

	/// <summary>
	/// One row of <see cref="LayerList"/>.
	/// </summary>
	public class Layer
	{
		[SortOrder(2), Description("The name of the layer.")]
		public string Name { get; set; }

		[SortOrder(1), TableCellDefaultWidth(60)]
		public int Opacity { get; set; } = 100;

		public bool Visible { get; set; } = true;

		public Shape Shape { get; set; }

		public override string ToString()
		{
			return Name;
		}
	}

	/// <summary>
	/// A list the grid shows as a table, with add, remove and move.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class LayerList : IPropertyGridList, IPropertyGridSortableList
	{
		private readonly List<Layer> m_Items = new List<Layer> { new Layer { Name = "Base" }, new Layer { Name = "Text", Opacity = 50 } };

		[Browsable(false)]
		public Type ListItemType
		{
			get { return typeof(Layer); }
		}

		[Browsable(false)]
		public int Count
		{
			get { return m_Items.Count; }
		}

		public object Item(int index)
		{
			return m_Items[index];
		}

		public void Add()
		{
			m_Items.Add(new Layer { Name = "Layer " + (m_Items.Count + 1) });
		}

		public void Remove(int index)
		{
			m_Items.RemoveAt(index);
		}

		public void MoveUp(int index)
		{
			m_Items.Reverse(index - 1, 2);
		}

		public void MoveDown(int index)
		{
			m_Items.Reverse(index, 2);
		}
	}
}
