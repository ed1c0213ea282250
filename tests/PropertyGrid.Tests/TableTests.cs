/*
 * Drives expandable rows and list tables of the property grid through a TestHost. It covers lazily
 * built child rows, header columns and cell editing of list items, the add, remove and move
 * buttons, keys and context menu, list and item notifications, vertical scrolling and dragging of
 * column separators. The sample types offer lists of Entry items with differing capabilities.
 * Helpers find rows by name or index, simulate clicks, drags and typing, and answer message boxes
 * with a polling timer. Tests fetch rows again through Row, Table and Find after each action
 * before asserting on the grid and the objects behind it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using torneTec.Visualization.PropertyGrid;
using torneTec.Visualization.PropertyGrid.ContextMenu;
using Xunit;
using SortOrder = torneTec.Visualization.PropertyGrid.SortOrder;

namespace PropertyGrid.Tests
{
	public class TableTests
	{
		/// <summary>
		/// Its converter turns a string into a new Outer with that Title, so typing into Nested's
		/// own cell replaces the whole object.
		/// </summary>
		[TypeConverter(typeof(OuterConverter))]
		public class Outer
		{
			public Point Location { get; set; } = new Point(1, 2);

			public string Title { get; set; } = "t";
		}

		public class OuterConverter : ExpandableObjectConverter
		{
			public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
			{
				return sourceType == typeof(string);
			}

			public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
			{
				return new Outer { Title = (string)value };
			}
		}

		public class Shapes
		{
			/// <summary>
			/// Point's converter makes Origin expandable. It starts collapsed, with no child rows
			/// until it is opened.
			/// </summary>
			public Point Origin { get; set; } = new Point(10, 20);

			[Expanded(true)]
			public Outer Nested { get; set; } = new Outer();
		}

		/// <summary>
		/// Shares the name Origin with Shapes. Selecting an Other and then Shapes again shows that
		/// expansion state returns with the object.
		/// </summary>
		public class Other
		{
			public Point Origin { get; set; }

			public int Count { get; set; }
		}

		public interface ISwitch
		{
			/// <summary>
			/// The header shows this display name, while the row cell keeps the property name On.
			/// </summary>
			[DisplayName("Switched on")]
			bool On { get; }
		}

		public class Entry : ISwitch, INotifyListItemChanged
		{
			[SortOrder(2)]
			public string Name { get; set; }

			/// <summary>
			/// Gives the Size column a header width of exactly 70.
			/// </summary>
			[TableCellDefaultWidth(70)]
			public int Size { get; set; }

			public bool On { get; set; }

			/// <summary>
			/// The getter always throws, so its cell must be left blank when drawn.
			/// </summary>
			public bool Broken
			{
				get { throw new InvalidOperationException(); }
				set { }
			}

			public event EventHandler ListItemChanged;

			public void Changed()
			{
				ListItemChanged(this, EventArgs.Empty);
			}

			/// <summary>
			/// Rows use this text as their description, and EntryList.ToString joins it, e.g.
			/// "a,b,c".
			/// </summary>
			public override string ToString()
			{
				return Name;
			}
		}

		[TypeConverter(typeof(ExpandableObjectConverter))]
		public class EntryList : IPropertyGridList, IConfigurableSortableList, INotifyListChanged, ISelectionChangedCallback
		{
			public readonly List<Entry> Items = new List<Entry> { new Entry { Name = "a" }, new Entry { Name = "b" }, new Entry { Name = "c" } };
			public int[] Selected;

			[Browsable(false)]
			public Type ListItemType { get { return typeof(Entry); } }

			[Browsable(false)]
			public int Count { get { return Items.Count; } }

			[Browsable(false)]
			public bool MoveUpEnabled { get; set; } = true;

			[Browsable(false)]
			public bool MoveDownEnabled { get { return true; } }

			public event EventHandler ListChanged;

			public object Item(int index) { return Items[index]; }

			/// <summary>
			/// The new name uses the count before adding: with four items the next one is "n4".
			/// </summary>
			public void Add() { Items.Add(new Entry { Name = "n" + Items.Count }); }

			public void Remove(int index) { Items.RemoveAt(index); }

			/// <summary>
			/// Swaps the item with the one above it, e.g. MoveUp(1) on a,b,c gives b,a,c.
			/// MoveDown(1) swaps with the one below, giving a,c,b.
			/// </summary>
			public void MoveUp(int index) { Items.Reverse(index - 1, 2); }

			public void MoveDown(int index) { Items.Reverse(index, 2); }

			/// <summary>
			/// Stores the indices the grid reports when the selected row changes.
			/// </summary>
			public void SelectionChanged(int[] indices) { Selected = indices; }

			public void Changed() { ListChanged(this, EventArgs.Empty); }

			public override string ToString() { return string.Join(",", Items); }
		}

		/// <summary>
		/// A list that adds and removes only through IProvideAddEx / IProvideRemoveEx.
		/// </summary>
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public class Notes : IPropertyGridBaseList, IProvideAddEx, IProvideRemoveEx
		{
			public readonly List<Entry> Items = new List<Entry> { new Entry { Name = "x" } };
			private bool m_CanAdd;

			[Browsable(false)]
			public Type ListItemType { get { return typeof(Entry); } }

			[Browsable(false)]
			public int Count { get { return Items.Count; } }

			[Browsable(false)]
			public bool IsAddPossible
			{
				get { return m_CanAdd; }
				// Every assignment raises AddStateChanged, which the add button is expected to
				// follow.
				set { m_CanAdd = value; AddStateChanged(this, EventArgs.Empty); }
			}

			[Browsable(false)]
			public bool IsRemovePossible { get { return false; } }

			public event EventHandler AddStateChanged;
			/// <summary>
			/// Both accessors are empty, so handlers are never stored and this event is never
			/// raised.
			/// </summary>
			public event EventHandler RemoveStateChanged { add { } remove { } }

			public object Item(int index) { return Items[index]; }

			public void Add() { Items.Add(new Entry { Name = "y" }); }

			public void Remove(int index) { Items.RemoveAt(index); }
		}

		/// <summary>
		/// A list that offers no add or remove.
		/// </summary>
		public class Bare : IPropertyGridBaseList
		{
			[Browsable(false)]
			public Type ListItemType { get; set; } = typeof(Entry);

			[Browsable(false)]
			public int Count { get { return 1; } }

			/// <summary>
			/// Returns a fresh Entry on each call. With ListItemType set to object the rows get no
			/// cells.
			/// </summary>
			public object Item(int index) { return new Entry(); }
		}

		public class MixedOwner
		{
			/// <summary>
			/// Typed as the interface so that different list classes can be selected side by side.
			/// </summary>
			[Expanded(true), TypeConverter(typeof(ExpandableObjectConverter))]
			public IPropertyGridBaseList List { get; set; }
		}

		public class Owner
		{
			[Expanded(true)]
			public EntryList Entries { get; set; } = new EntryList();

			public string Name { get; set; } = "o";

			public Point Origin { get; set; }
		}

		public class NoteOwner
		{
			[Expanded(true)]
			public Notes Notes { get; set; } = new Notes();

			public int Other { get; set; }
		}

		private static T Find<T>(GridBaseExpandableItem parent, string name) where T : GridBaseItem
		{
			foreach (GridBaseItem item in parent.Childs)
			{
				ISupportPropertyAccess access = item as ISupportPropertyAccess;
				GridBaseExpandableItem expandable = item as GridBaseExpandableItem;
				// Matches only items that are T and carry the given property name. Otherwise it
				// searches expandable items depth-first and returns the first match in pre-order.
				T found = (item is T && access.Property.Name == name) ? (T)item : (expandable != null ? Find<T>(expandable, name) : null);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}

		private static Row Row(TestHost host, int index)
		{
			return (Row)Table(host).Childs[index];
		}

		private static Table Table(TestHost host)
		{
			// Cast requires every root child to be a Category. The first table found is used.
			return host.Core.RootItem.Childs.Cast<Category>().SelectMany(c => c.Childs).OfType<Table>().First();
		}

		private static void ClickIn(TestHost host, Rectangle r)
		{
			host.Click(r.X + r.Width / 2, r.Y + r.Height / 2);
		}

		private static void Drag(TestHost host, int x, int y, int dx)
		{
			// One press, one move by dx and one release at the same height, sent through the
			// host's Raise.
			host.Raise("OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
			host.Raise("OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, x + dx, y, 0));
			host.Raise("OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, x + dx, y, 0));
		}

		/// <summary>
		/// Drags the separator at the right edge of a header cell, one pixel left of that edge.
		/// </summary>
		private static void DragColumn(TestHost host, TableHeaderCell cell, int dx)
		{
			// Pressing one pixel left of the right edge lands on the separator rather than the
			// next column.
			Drag(host, cell.Bounds.Right - 1, cell.Bounds.Y + 5, dx);
		}

		/// <summary>
		/// Opens the cell's editor with a click, types the text into its box and presses Enter.
		/// </summary>
		private static void Type(TestHost host, ValueItem cell, string text)
		{
			ClickIn(host, cell.Bounds);
			// Unlike TypeText in RuleTests, it clicks the cell's center and presses only Return.
			TextBox box = cell.EditControl.Controls.OfType<TextBox>().First();
			box.Text = text;
			typeof(Control).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(box, new object[] { new KeyEventArgs(Keys.Return) });
		}

		/// <summary>
		/// Answers the next message box with the button of the given result; dispose it after the
		/// action that shows the box.
		/// </summary>
		private static Timer Answer(DialogResult result)
		{
			Timer timer = new Timer { Interval = 100 };
			timer.Tick += delegate
			{
				foreach (Form form in Application.OpenForms)
				{
					Button button = form.Modal ? form.Controls.OfType<Button>().FirstOrDefault(b => b.Text == result.ToString()) : null;
					if (button != null)
					{
						timer.Stop();
						button.PerformClick();
						return;
					}
				}
			};
			timer.Start();
			return timer;
		}

		private static ContexteMenuTable Menu(TestHost host)
		{
			return (ContexteMenuTable)host.Core.SelectedItem.GetContexteMenu(Point.Empty);
		}

		[Fact]
		public void ExpandableRowsBuildLazilyWriteBackAndKeepTheirState()
		{
			Shapes shapes = new Shapes();
			using (TestHost host = new TestHost(shapes))
			{
				ExpandableItem origin = Find<ExpandableItem>(host.Core.RootItem, "Origin");
				ExpandableItem nested = Find<ExpandableItem>(host.Core.RootItem, "Nested");
				// Origin has no child rows until it is expanded. Nested starts expanded with its
				// two rows, Location and Title.
				Assert.False(origin.IsExpanded);
				Assert.Empty(origin.Childs);
				Assert.True(nested.IsExpanded);
				Assert.Equal(2, nested.Childs.Count);

				host.Click(origin.Bounds.X + 8, origin.Bounds.Y + 8);
				Assert.True(origin.IsExpanded);
				// Writing X gives a new Point that is set back on shapes, so Y keeps 20.
				Type(host, Find<SimpleItem>(origin, "X").ValueItem, "7");
				Assert.Equal(new Point(7, 20), shapes.Origin);
				Assert.Equal(7, Find<SimpleItem>(origin, "X").ValueItem.Property.Value);
				// The text "5, 6" is converted as a whole Point, and the child rows are expected
				// to show its new members.
				Type(host, origin.ValueItem, "5, 6");
				Assert.Equal(new object[] { 5, 6 }, origin.Childs.Cast<SimpleItem>().Select(i => i.ValueItem.Property.Value));

				ExpandableItem location = Find<ExpandableItem>(nested, "Location");
				Assert.False(location.IsExpanded);
				ClickIn(host, nested.Description.Bounds);
				// Multiply expands the selected row's subtree, which includes Location.
				host.Key(Keys.Multiply);
				Assert.True(location.IsExpanded);
				Type(host, Find<SimpleItem>(location, "Y").ValueItem, "9");
				Assert.Equal(new Point(1, 9), shapes.Nested.Location);
				Type(host, nested.ValueItem, "u");
				Type(host, Find<SimpleItem>(nested, "Title").ValueItem, "v");
				Assert.Equal("v", shapes.Nested.Title);

				host.Grid.SelectedObject = new Other();
				Assert.False(Find<ExpandableItem>(host.Core.RootItem, "Origin").IsExpanded);
				host.Grid.SelectedObject = shapes;
				Assert.True(Find<ExpandableItem>(host.Core.RootItem, "Origin").IsExpanded);
				// Returning to shapes restores the expansion of both Origin and the nested
				// Location.
				Assert.True(Find<ExpandableItem>(host.Core.RootItem, "Location").IsExpanded);

				// Rows under a collapsed row stay hidden when the rows above it are shown again.
				nested = Find<ExpandableItem>(host.Core.RootItem, "Nested");
				ClickIn(host, nested.Description.Bounds);
				// Collapses Nested, then collapses and expands its category. Location must stay
				// hidden because its parent is still collapsed.
				host.Key(Keys.Subtract);
				host.Core.SelectItem((Category)nested.Parent);
				host.Key(Keys.Subtract);
				host.Key(Keys.Add);
				Assert.False(Find<ExpandableItem>(nested, "Location").Visible);
			}
		}

		[Fact]
		public void ListTableShowsColumnsRowsAndEditsCells()
		{
			Owner owner = new Owner();
			using (TestHost host = new TestHost(owner))
			{
				Table table = Table(host);
				Assert.Equal(new[] { "EntryList", "Name", "Broken", "Size", "Switched on" }, table.HeaderCells.Select(h => h.Text));
				// The first header shows the list's type name, 60 pixels wider than its text. The
				// Switched on column is 4 wider than its text, and Size takes its attribute width
				// of 70.
				Assert.Equal(TextRenderer.MeasureText("EntryList", host.Core.Font).Width + 60, table.HeaderCells[0].Bounds.Width);
				Assert.Equal(70, table.HeaderCells[3].Bounds.Width);
				Assert.Equal(TextRenderer.MeasureText("Switched on", host.Core.Font).Width + 4, table.HeaderCells[4].Bounds.Width);
				Assert.Equal(new[] { "a", "b", "c" }, table.Childs.Cast<Row>().Select(r => r.Description.Text));
				Assert.Equal(new[] { "Name", "Broken", "Size", "On" }, Row(host, 0).Cells.Select(c => c.Property.Name));
				// Each header cell after the first starts one pixel left of the matching row cell.
				Assert.All(table.HeaderCells.Skip(1).Zip(Row(host, 0).Cells, (h, c) => h.Bounds.X - c.Bounds.X), d => Assert.Equal(-1, d));

				// A cell whose value cannot be read is left blank.
				Rectangle broken = Row(host, 0).Cells[1].Bounds;
				using (Bitmap bitmap = host.Snapshot())
				{
					// Across the middle line of the Broken cell, leaving two pixels at each side,
					// every pixel must be the grid's back color.
					Assert.All(Enumerable.Range(broken.X + 2, broken.Width - 4), x => Assert.Equal(host.Core.BackColor.ToArgb(), bitmap.GetPixel(x, broken.Y + broken.Height / 2).ToArgb()));
				}

				Type(host, Row(host, 1).Cells[0], "bee");
				ClickIn(host, Row(host, 0).Description.Bounds);
				Assert.Equal("bee", owner.Entries.Items[1].Name);
				Assert.Equal("bee", Row(host, 1).Description.Text);
				// Clicking row 0 reports the selection [0] to the list through SelectionChanged.
				Assert.Equal(new[] { 0 }, owner.Entries.Selected);
			}

			// Return on a row without cells, after Tab has selected the first column, opens nothing.
			using (TestHost host = new TestHost(new MixedOwner { List = new Bare { ListItemType = typeof(object) } }))
			{
				// Bare rows have no cells, so Tab followed by Return must leave no active cell.
				ClickIn(host, Row(host, 0).Description.Bounds);
				host.Key(Keys.Tab);
				host.Key(Keys.Return);
				Assert.Null(host.Core.CurrentActiveCell);
			}
		}

		[Fact]
		public void ListTableAddsRemovesAndMovesItems()
		{
			Owner owner = new Owner();
			using (TestHost host = new TestHost(owner))
			{
				Table table = Table(host);
				// Toolbar buttons of the first header cell: index 0 adds, 1 moves down, 2 moves
				// up, as the expected orders show.
				Func<int, TableHeaderButton> button = i => ((FirstTableHeaderCell)table.HeaderCells[0]).ToolBarButtons[i];
				ClickIn(host, Row(host, 1).Description.Bounds);
				Assert.Equal(new[] { 1 }, owner.Entries.Selected);
				ClickIn(host, button(2).Bounds);
				Assert.Equal("b,a,c", owner.Entries.ToString());
				// The selection follows the moved item, from row 1 to row 0.
				Assert.Same(Row(host, 0), host.Core.SelectedItem);
				ClickIn(host, button(1).Bounds);
				Assert.Equal("a,b,c", owner.Entries.ToString());
				host.Key(Keys.Control | Keys.Down);
				Assert.Equal("a,c,b", owner.Entries.ToString());
				host.Key(Keys.Control | Keys.Up);
				Assert.Equal("a,b,c", owner.Entries.ToString());

				// The up button and menu entry are disabled, while moving down by menu still
				// works: a,b,c becomes a,c,b.
				owner.Entries.MoveUpEnabled = false;
				ClickIn(host, Row(host, 1).Description.Bounds);
				Assert.Equal(TableHeaderButtonState.Disabled, button(2).ButtonState);
				Assert.False(Menu(host).toolStripMenuItemUp.Enabled);
				Menu(host).toolStripMenuItemDown.PerformClick();
				Assert.Equal("a,c,b", owner.Entries.ToString());

				ClickIn(host, button(0).Bounds);
				Assert.Equal("a,c,b,n3", owner.Entries.ToString());
				// The add button appends "n3" and selects its new row. Insert on a row, Insert
				// with the table selected and the menu's Add then give n4 to n6.
				Assert.Same(Row(host, 3), host.Core.SelectedItem);
				host.Key(Keys.Insert);
				ClickIn(host, table.HeaderCells[1].Bounds);
				Assert.Same(table, host.Core.SelectedItem);
				host.Key(Keys.Insert);
				Menu(host).toolStripMenuItemAdd.PerformClick();
				Assert.Equal("a,c,b,n3,n4,n5,n6", owner.Entries.ToString());

				ClickIn(host, Row(host, 1).Description.Bounds);
				// Cancel keeps all seven items. OK removes the selected row 1, then the menu
				// removes the item now at that row.
				using (Answer(DialogResult.Cancel))
				{
					host.Key(Keys.Delete);
				}
				Assert.Equal(7, owner.Entries.Count);
				using (Answer(DialogResult.OK))
				{
					host.Key(Keys.Delete);
				}
				Assert.Equal("a,b,n3,n4,n5,n6", owner.Entries.ToString());
				using (Answer(DialogResult.OK))
				{
					Menu(host).toolStripMenuItemRemove.PerformClick();
				}
				Assert.Equal("a,n3,n4,n5,n6", owner.Entries.ToString());
				// Refresh lays out the rows again so the remove icon's bounds are current before
				// it is clicked.
				host.Core.Refresh();
				Rectangle icon = Row(host, 0).Description.RemoveIconBound;
				using (Answer(DialogResult.OK))
				{
					ClickIn(host, icon);
				}
				Assert.Equal("n3,n4,n5,n6", owner.Entries.ToString());
			}
		}

		[Fact]
		public void ListTableFollowsNotificationsAndAddRemoveStates()
		{
			Owner owner = new Owner();
			using (TestHost host = new TestHost(owner))
			{
				owner.Entries.Items.RemoveAt(0);
				// The item is removed behind the grid's back, and the rows follow only after
				// ListChanged.
				owner.Entries.Changed();
				Assert.Equal(new[] { "b", "c" }, Table(host).Childs.Cast<Row>().Select(r => r.Description.Text));

				List<Rectangle> invalidated = new List<Rectangle>();
				host.Core.Invalidated += (sender, e) => invalidated.Add(e.InvalidRect);
				owner.Entries.Items[1].Name = "z";
				// An item's own notification is expected to redraw its row's description and show
				// the new text.
				owner.Entries.Items[1].Changed();
				Assert.Contains(Row(host, 1).Description.Bounds, invalidated);
				Assert.Equal("z", Row(host, 1).Description.Text);
			}

			NoteOwner notes = new NoteOwner();
			using (TestHost host = new TestHost(notes))
			{
				TableHeaderButton add = ((FirstTableHeaderCell)Table(host).HeaderCells[0]).ToolBarButtons[0];
				Assert.Equal(TableHeaderButtonState.Disabled, add.ButtonState);
				ClickIn(host, Row(host, 0).Description.Bounds);
				// Add is off and removal is never possible, so neither key changes the count even
				// with an OK answer waiting.
				using (Answer(DialogResult.OK))
				{
					host.Key(Keys.Insert);
					host.Key(Keys.Delete);
				}
				Assert.Equal(1, notes.Notes.Count);

				notes.Notes.IsAddPossible = true;
				Assert.Equal(TableHeaderButtonState.Normal, add.ButtonState);
				host.Key(Keys.Insert);
				Assert.Equal(2, notes.Notes.Count);

				// A table whose first list offers no add has no add button when another list's add state changes.
				host.Grid.SelectedObjects = new object[] { new MixedOwner { List = new Bare() }, new MixedOwner { List = notes.Notes } };
				// Bare offers no add, so the table shows no buttons. The add state change raised
				// afterwards must not fail.
				Assert.Empty(((FirstTableHeaderCell)Table(host).HeaderCells[0]).ToolBarButtons);
				notes.Notes.IsAddPossible = false;
			}
		}

		[Fact]
		public void ClicksAndTextFollowTheVerticalScroll()
		{
			Owner owner = new Owner();
			using (TestHost host = new TestHost(owner, 400, 150))
			{
				// A wheel delta of -120 scrolls down in a host only 150 pixels high.
				host.Raise("OnMouseWheel", new MouseEventArgs(MouseButtons.None, 0, 10, 10, -120));
				Assert.True(host.Core.VerticalScrollOffset > 0);

				Rectangle description = Row(host, 2).Description.Bounds;
				using (Bitmap bitmap = host.Snapshot())
				{
					// A dark pixel just inside the description of row 2 shows its text is drawn at
					// the scrolled bounds.
					Assert.Contains(Enumerable.Range(description.X + 15, 30), x => bitmap.GetPixel(x, description.Y + description.Height / 2).GetBrightness() < 0.5f);
				}
				using (Answer(DialogResult.OK))
				{
					// The remove icon of the scrolled row 2 removes c.
					ClickIn(host, Row(host, 2).Description.RemoveIconBound);
				}
				Assert.Equal("a,b", owner.Entries.ToString());

				ExpandableItem origin = Find<ExpandableItem>(host.Core.RootItem, "Origin");
				host.Click(origin.Bounds.X + 8, origin.Bounds.Y + 8);
				Assert.True(origin.IsExpanded);
			}
		}

		[Fact]
		public void SeparatorsResizeColumnsKeepWidthsAndScrollWithTheTable()
		{
			Owner owner = new Owner();
			using (TestHost host = new TestHost(owner))
			{
				Table table = Table(host);
				int name = table.HeaderCells[1].Bounds.Width;
				DragColumn(host, table.HeaderCells[1], 30);
				// The header grows by the full 30, while the row cell is one pixel narrower than
				// it.
				Assert.Equal(name + 30, table.HeaderCells[1].Bounds.Width);
				Assert.Equal(name + 29, Row(host, 0).Cells[0].Bounds.Width);
				DragColumn(host, table.HeaderCells[2], -40);
				// Dragging the Broken column 40 to the left stops at a width of 16.
				Assert.Equal(16, table.HeaderCells[2].Bounds.Width);

				host.Grid.SelectedObject = new Shapes();
				host.Grid.SelectedObject = owner;
				table = Table(host);
				// Widths set by dragging are kept after another object was shown in between.
				Assert.Equal(new[] { name + 30, 16 }, table.HeaderCells.Skip(1).Take(2).Select(h => h.Bounds.Width));

				Assert.False(table.ScrollBar.Visible);
				DragColumn(host, table.HeaderCells[4], 300);
				// Widening the last column past the view shows the table's scroll bar.
				Assert.True(table.ScrollBar.Visible);
				int header = table.HeaderCells[1].Bounds.X;
				int cell = Row(host, 0).Cells[0].Bounds.X;
				table.ScrollBar.Value = 50;
				Assert.Equal(header - 50, table.HeaderCells[1].Bounds.X);
				Assert.Equal(cell - 50, Row(host, 0).Cells[0].Bounds.X);
				// Scrolling by 50 moves the other header cells and row cells 50 to the left, while
				// the first header cell stays at X 10.
				Assert.Equal(10, table.HeaderCells[0].Bounds.X);
				DragColumn(host, table.HeaderCells[3], 20);
				// Even while scrolled, dragging Size from 70 by 20 gives 90.
				Assert.Equal(90, table.HeaderCells[3].Bounds.Width);

				int splitter = host.Core.SeperatorPosition;
				// A drag at the splitter on the Name row moves the grid's separator by the same 40
				// pixels.
				Drag(host, splitter, Find<SimpleItem>(host.Core.RootItem, "Name").Bounds.Y + 5, 40);
				Assert.Equal(splitter + 40, host.Core.SeperatorPosition);
			}
		}
	}
}
