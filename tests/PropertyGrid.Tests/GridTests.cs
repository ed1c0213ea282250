/*
 * Walks one small grid from end to end. Categories are sorted by name, with the property that has
 * no category placed under "Misc". The test also covers row display names, drawn text, selection
 * by click and arrow key with the footer following, collapsing and expanding a category, and wheel
 * scrolling once the form is made too short.
 */
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using torneTec.Visualization.PropertyGrid;
using Xunit;

namespace PropertyGrid.Tests
{
	public class GridTests
	{
		/// <summary>
		/// Factor has no category attribute, so it falls into Misc.
		/// </summary>
		public class Sample
		{
			[Category("Zeta"), Description("The name.")]
			public string Name { get; set; } = "abc";

			[Category("Alpha"), DisplayName("Amount"), Description("How many.")]
			public int Count { get; set; } = 3;

			[Category("Alpha")]
			public bool Enabled { get; set; } = true;

			public double Factor { get; set; } = 1.5;
		}

		[Fact]
		public void ShowsSortedCategoriesSelectsCollapsesAndScrolls()
		{
			using (TestHost host = new TestHost(new Sample(), 300, 200))
			{
				Category[] categories = host.Core.RootItem.Childs.Cast<Category>().ToArray();
				Assert.Equal(new[] { "Alpha", "Misc", "Zeta" }, categories.Select(c => c.Name));
				// With both categories marked as quick access, Misc still sorts before Zeta, and a
				// category compares equal to itself; the flags are then reset for the rest of the
				// test.
				categories[1].IsQuickAccess = categories[2].IsQuickAccess = true;
				Assert.Equal(0, categories[2].CompareTo(categories[2]));
				Assert.True(categories[1].CompareTo(categories[2]) < 0 && categories[2].CompareTo(categories[1]) > 0);
				categories[1].IsQuickAccess = categories[2].IsQuickAccess = false;
				Assert.Equal(new[] { "Amount", "Enabled" }, categories[0].Childs.Select(i => ((ISupportPropertyAccess)i).Property.DisplayName));

				// Names are drawn: the name column of the first row holds text pixels.
				Rectangle row = categories[0].Childs[0].Bounds;
				using (Bitmap bitmap = host.Snapshot())
				{
					// Scans 40 pixels from X + 14 along the row's middle line for one darker than
					// brightness 0.5.
					Assert.Contains(Enumerable.Range(row.X + 14, 40), x => bitmap.GetPixel(x, row.Y + row.Height / 2).GetBrightness() < 0.5f);
				}

				host.Click(row.X + 20, row.Y + 5);
				Assert.Same(categories[0].Childs[0], host.Core.SelectedItem);
				Assert.Equal("Amount", host.Grid.FooterHeaderText);
				Assert.Equal("How many.", host.Grid.FooterText);
				host.Key(Keys.Down);
				Assert.Same(categories[0].Childs[1], host.Core.SelectedItem);

				Rectangle header = categories[0].Bounds;
				host.Click(header.X + 8, header.Y + 8);
				Assert.False(categories[0].IsExpanded);
				// A collapsed category has no child rows between it and the next category.
				Assert.Equal(categories[0].Bounds.Bottom, categories[1].Bounds.Y);
				host.Key(Keys.Add);
				Assert.True(categories[0].IsExpanded);

				// At 110 pixels high the rows overflow, so the scrollbar appears.
				host.Form.ClientSize = new Size(300, 110);
				Application.DoEvents();
				Assert.True(host.Core.Scrollbar.Visible);
				int before = categories[2].Bounds.Y;
				host.Raise("OnMouseWheel", new MouseEventArgs(MouseButtons.None, 0, 10, 10, -120));
				Assert.True(host.Core.VerticalScrollOffset > 0);
				// Rows move up by exactly the scroll offset.
				Assert.Equal(before - host.Core.VerticalScrollOffset, categories[2].Bounds.Y);
			}
		}
	}
}
