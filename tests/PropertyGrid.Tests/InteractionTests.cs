/*
 * Checks how Core passes drawing, mouse, keys, context menus and tooltips on to rows and their
 * editors. RecordingCell and RecordingEditor log the calls they get, so tests can compare whole
 * sequences. Owned supplies one of each row kind: owner-drawn with a custom editor, text, enum,
 * expandable Size, and a list table of Cell. It also returns context menu items per property. The
 * helpers raise protected handlers through reflection, find shown menus and the tooltip window
 * through private fields of the Windows Forms implementation, and pump messages while waiting.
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

namespace PropertyGrid.Tests
{
	/// <summary>
	/// Owner-drawn cells, custom edit controls, context menus, tooltips and keys, fed through Core.
	/// </summary>
	public class InteractionTests
	{
		/// <summary>
		/// Records what the grid hands to an owner-drawn cell and asks of it.
		/// </summary>
		public class RecordingCell : IGridCellContentProvider2
		{
			/// <summary>
			/// Tests compare the whole list, so both order and repeats matter.
			/// </summary>
			public readonly List<string> Calls = new List<string>();
			public IPropertyGridCell GridCell;
			public Control Parent;
			public bool WantsEditor;

			/// <summary>
			/// The grid passes the ValueItemOwnerDraw itself, which the first test checks.
			/// </summary>
			public IPropertyGridCell Cell { set { GridCell = value; } }
			public Control ParentControl { set { Parent = value; } }
			/// <summary>
			/// False makes a mouse press capture; true makes a click open the custom editor.
			/// </summary>
			public bool NeedEditControl { get { return WantsEditor; } }
			public void Draw(PaintEventArgs e) { e.Graphics.FillRectangle(Brushes.Lime, GridCell.Bounds); }
			public void OnPropertyHolderChange() { }
			public void OnSizeChanged() { Calls.Add("Size"); }
			/// <summary>
			/// Only Up is marked handled, so the grid leaves the selection alone for Up and handles
			/// other keys itself.
			/// </summary>
			public void OnKeyDown(KeyEventArgs e) { Calls.Add("KeyDown " + e.KeyCode); e.Handled = e.KeyCode == Keys.Up; }
			public void OnKeyUp(KeyEventArgs e) { Calls.Add("KeyUp " + e.KeyCode); }
			/// <summary>
			/// Writes the digit's value, so '3' becomes 3.
			/// </summary>
			public void OnKeyPress(KeyPressEventArgs e) { GridCell.PropertyHolder.Value = e.KeyChar - '0'; e.Handled = true; }
			/// <summary>
			/// Capture is taken only when no editor is wanted; while held, moves and releases
			/// outside the cell still come here.
			/// </summary>
			public void OnMouseDown(MouseEventArgs e) { Calls.Add("Down"); GridCell.Capture = !WantsEditor; }
			public void OnMouseMove(MouseEventArgs e) { Calls.Add("Move " + e.X); }
			public void OnMouseEnter(EventArgs e) { Calls.Add("Enter"); }
			public void OnMouseLeave(EventArgs e) { Calls.Add("Leave"); }
			public void OnMouseClick(object sender, MouseEventArgs e) { Calls.Add("Click"); }

			public void OnMouseUp(MouseEventArgs e)
			{
				Calls.Add("Up");
				// Only a captured press writes, so the drag in the first test sets Stars to 4.
				if (GridCell.Capture)
				{
					GridCell.Capture = false;
					GridCell.PropertyHolder.Value = 4;
				}
			}
		}

		/// <summary>
		/// Edits the value as text and records the calls the grid routes to it.
		/// </summary>
		public class RecordingEditor : TextBox, IGridCellEditingControlProvider, IGridCellEditingControlCopyPasteProvider
		{
			public readonly List<string> Calls = new List<string>();
			public IPropertyHolder Holder;
			public Control Grid;

			/// <summary>
			/// Resets at once, so the text shows the value, "2", as soon as the grid hands over the
			/// holder.
			/// </summary>
			public IPropertyHolder PropertyHolder { set { Holder = value; ResetValue(); } }
			public Control PropertyGridContainer { set { Grid = value; } }
			public void FocusEditControl() { Calls.Add("Focus"); }
			public void ResetValue() { Text = Holder.Value.ToString(); }
			/// <summary>
			/// The text must parse as an integer, or int.Parse throws.
			/// </summary>
			public void WriteValue() { Holder.Value = int.Parse(Text); }
			/// <summary>
			/// The grid's Ctrl+C, Ctrl+X and Ctrl+V arrive here; each is preceded by a
			/// FocusEditControl call.
			/// </summary>
			public void CopyAll() { Calls.Add("Copy"); }
			public void CutAll() { Calls.Add("Cut"); }
			/// <summary>
			/// new hides TextBox.Paste, so only a call through this type is recorded.
			/// </summary>
			public new void Paste() { Calls.Add("Paste"); }
		}

		/// <summary>
		/// Menu items built by an object.
		/// </summary>
		public class MenuItems : ICustomContextMenuItems
		{
			public MenuItems(params ToolStripItem[] items) { Items = items; }
			public ToolStripItem[] Items { get; private set; }
		}

		public class Owned : ISupportsCustomContextMenu
		{
			[Description("Drawn by the test."), OwnerDrawCell(typeof(RecordingCell)), EditControlCell(typeof(RecordingEditor))]
			public int Stars { get; set; } = 2;

			[Description("The name.")]
			public string Name { get; set; } = "abc";

			public DayOfWeek Day { get; set; } = DayOfWeek.Monday;

			public Size Size { get; set; } = new Size(3, 4);

			public Cells Cells { get; set; } = new Cells();

			/// <summary>
			/// Only Stars and Name get items; null for the others means the row offers no object
			/// menu.
			/// </summary>
			public ICustomContextMenuItems GetContextMenuItems(string propertyName)
			{
				if (propertyName == "Stars")
				{
					return new MenuItems(new ToolStripMenuItem("Reset", null, delegate { Stars = 0; }));
				}
				return propertyName == "Name" ? new MenuItems(new ToolStripMenuItem("Upper", null, delegate { Name = Name.ToUpper(); })) : null;
			}
		}

		public class Cell : ISupportsCustomContextMenu
		{
			public int Value { get; set; }

			public ICustomContextMenuItems GetContextMenuItems(string propertyName)
			{
				// Every list element offers the same item whatever the property, and it appears in
				// the table's menu.
				return new MenuItems(new ToolStripMenuItem("Cell item"));
			}
		}

		[TypeConverter(typeof(ExpandableObjectConverter))]
		public class Cells : IPropertyGridList
		{
			/// <summary>
			/// Starts with two cells; Insert on the table adds a third through Add.
			/// </summary>
			private readonly List<Cell> m_Cells = new List<Cell> { new Cell(), new Cell() };
			/// <summary>
			/// Browsable(false) keeps ListItemType and Count from showing as rows.
			/// </summary>
			[Browsable(false)] public Type ListItemType { get { return typeof(Cell); } }
			[Browsable(false)] public int Count { get { return m_Cells.Count; } }
			public object Item(int index) { return m_Cells[index]; }
			public void Add() { m_Cells.Add(new Cell()); }
			public void Remove(int index) { m_Cells.RemoveAt(index); }
		}

		/// <summary>
		/// Has no context menu interface, which leaves a mixed selection without the merged menu,
		/// and it replaces the selection in the tooltip test.
		/// </summary>
		public class Plain
		{
			public string Name { get; set; }
		}

		[Fact]
		public void OwnerDrawnCellDrawsTakesMouseWithCaptureAndKeysAndOpensAnEditorWhenAsked()
		{
			Owned owned = new Owned();
			using (TestHost host = new TestHost(owned))
			{
				ValueItemOwnerDraw cell = (ValueItemOwnerDraw)((SimpleItem)Row(host, "Stars")).ValueItem;
				RecordingCell provider = (RecordingCell)cell.OwnDrawCell;
				Assert.Same(cell, provider.GridCell);
				Assert.Same(host.Core, provider.Parent);
				Assert.Equal(2, provider.GridCell.PropertyHolder.Value);
				Rectangle r = cell.Bounds;
				using (Bitmap bitmap = host.Snapshot())
				{
					// The centre of the cell shows the Lime that Draw filled.
					Assert.Equal(Color.Lime.ToArgb(), bitmap.GetPixel(r.X + r.Width / 2, r.Y + r.Height / 2).ToArgb());
				}

				// Hover, then a drag that leaves the cell: move and up stay with the capturing cell.
				provider.Calls.Clear();
				// The first move into the cell logs Enter before Move.
				host.Raise("OnMouseMove", Mouse(MouseButtons.None, r.X + 5, r.Y + 5));
				host.Raise("OnMouseDown", Mouse(MouseButtons.Left, r.X + 5, r.Y + 5));
				Assert.Same(cell, host.Core.CapturedValueItem);
				// x = 7 is outside the cell, yet the move and the release still reach it because
				// it holds the capture.
				host.Raise("OnMouseMove", Mouse(MouseButtons.Left, 7, r.Y + 5));
				host.Raise("OnMouseUp", Mouse(MouseButtons.Left, 7, r.Y + 5));
				Assert.Equal(new[] { "Enter", "Move " + (r.X + 5), "Down", "Move 7", "Up" }, provider.Calls);
				Assert.Null(host.Core.CapturedValueItem);
				Assert.Equal(4, owned.Stars);
				// No editor opened, because WantsEditor was false.
				Assert.Null(cell.EditControl);

				// Keys go to the cell first; Up that it handles does not move the selection.
				provider.Calls.Clear();
				// host.Key sends Up down and up; the cell handles it, so the selection stays on
				// the row.
				host.Key(Keys.Up);
				host.Raise("OnKeyPress", new KeyPressEventArgs('3'));
				Assert.Equal(new[] { "KeyDown Up", "KeyUp Up" }, provider.Calls);
				Assert.Same(cell.OwningItem, host.Core.SelectedItem);
				Assert.Equal(3, owned.Stars);
				// Widening the form resizes the cell, which logs Size.
				host.Form.Width += 20;
				Application.DoEvents();
				Assert.Contains("Size", provider.Calls);

				provider.WantsEditor = true;
				host.Click(cell.Bounds.X + 5, cell.Bounds.Y + 5);
				Assert.IsType<CustomEditControl>(cell.EditControl);
				Assert.Same(cell, host.Core.CurrentActiveCell);
				Assert.IsType<RecordingEditor>(provider.GridCell.EditControl);
			}
		}

		[Fact]
		public void CustomEditControlGetsHolderAndGridAndRoutesFocusResetWriteAndClipboard()
		{
			Owned owned = new Owned();
			using (TestHost host = new TestHost(owned))
			{
				ValueItemOwnerDraw cell = (ValueItemOwnerDraw)((SimpleItem)Row(host, "Stars")).ValueItem;
				((RecordingCell)cell.OwnDrawCell).WantsEditor = true;
				host.Click(cell.Bounds.X + 5, cell.Bounds.Y + 5);
				RecordingEditor editor = (RecordingEditor)((IPropertyGridCell)cell).EditControl;
				Assert.Same(host.Core, editor.Grid);
				Assert.Equal("2", editor.Text);

				host.Key(Keys.Control | Keys.C);
				host.Key(Keys.Control | Keys.X);
				host.Key(Keys.Control | Keys.V);
				// The first Focus comes from opening the editor, and each clipboard key adds one
				// more before its own call.
				Assert.Equal(new[] { "Focus", "Focus", "Copy", "Focus", "Cut", "Focus", "Paste" }, editor.Calls);
				editor.Text = "7";
				// Reads the holder again, so the typed "7" is dropped.
				cell.EditControl.ResetValue();
				Assert.Equal("2", editor.Text);

				// Escape in the hosted control closes the cell unwritten, Enter writes.
				editor.Text = "7";
				// Send calls Control.OnKeyDown on the editor and then pumps messages, so the
				// closing has run before the asserts.
				Send(editor, "OnKeyDown", new KeyEventArgs(Keys.Escape));
				Assert.Null(cell.EditControl);
				Assert.Equal(2, owned.Stars);
				host.Click(cell.Bounds.X + 5, cell.Bounds.Y + 5);
				editor = (RecordingEditor)((IPropertyGridCell)cell).EditControl;
				editor.Text = "7";
				Send(editor, "OnKeyDown", new KeyEventArgs(Keys.Enter));
				Assert.Null(cell.EditControl);
				Assert.Equal(7, owned.Stars);
			}
		}

		[Fact]
		public void RightClickAndMenuKeyShowTheItemMenuWithTheObjectItemsAndTheTableMenu()
		{
			Owned owned = new Owned();
			using (TestHost host = new TestHost(owned))
			{
				GridBaseItem row = Row(host, "Name");
				RightClick(host, row.Bounds.X + 20, row.Bounds.Y + 5);
				ToolStripItem upper = ShownItem("Upper");
				upper.PerformClick();
				Assert.Equal("ABC", owned.Name);
				// Hidden so that later ShownItem calls find a single match.
				upper.Owner.Hide();

				host.Core.SelectItem(row);
				// The menu key opens the same menu for the selected row.
				host.Key(Keys.Apps);
				ShownItem("Upper").Owner.Hide();

				// The editor that the press opens is closed before the menu can change the value.
				ValueItemOwnerDraw stars = (ValueItemOwnerDraw)((SimpleItem)Row(host, "Stars")).ValueItem;
				((RecordingCell)stars.OwnDrawCell).WantsEditor = true;
				// With WantsEditor set, the press also opens the custom editor, and the menu still
				// offers Reset.
				RightClick(host, stars.Bounds.X + 5, stars.Bounds.Y + 5);
				ToolStripItem reset = ShownItem("Reset");
				reset.PerformClick();
				reset.Owner.Hide();
				host.Core.SelectItem(row);
				// Stars is read after the selection has left the row.
				Assert.Equal(0, owned.Stars);

				Table table = (Table)Row(host, "Cells");
				host.Core.SelectItem(table);
				// Add expands the table so that its rows get bounds; the second row's first cell
				// is clicked.
				host.Key(Keys.Add);
				Rectangle cell = ((Row)table.Childs[1]).Cells[0].Bounds;
				RightClick(host, cell.X + 5, cell.Y + 5);
				ToolStripItem item = ShownItem("Cell item");
				Assert.IsType<ContexteMenuTable>(item.Owner);
				// A right click on a table cell also selects that cell's row.
				Assert.Same(table.Childs[1], host.Core.SelectedItem);
				item.Owner.Hide();
			}
		}

		[Fact]
		public void TooltipShowsTheDescriptionOnHoverAndGoesOnLeaveAndOnScroll()
		{
			// Only 60 pixels high, so the wheel can scroll.
			using (TestHost host = new TestHost(new Owned(), 300, 60))
			{
				Control tip = TipWindow(host);
				Rectangle n = Row(host, "Name").Bounds;
				host.Raise("OnMouseMove", Mouse(MouseButtons.None, n.X + 20, n.Y + 5));
				// The tip appears after a delay, so WaitFor pumps messages until it is visible.
				Assert.True(WaitFor(() => tip.Visible));
				Assert.Equal("The name.", tip.Text);
				host.Raise("OnMouseLeave", EventArgs.Empty);
				Assert.False(tip.Visible);

				host.Raise("OnMouseMove", Mouse(MouseButtons.None, n.X + 21, n.Y + 5));
				Assert.True(WaitFor(() => tip.Visible));
				host.Raise("OnMouseWheel", Mouse(MouseButtons.None, n.X + 21, n.Y + 5, -120));
				Assert.True(host.Core.VerticalScrollOffset > 0);
				Assert.False(tip.Visible);

				// A new object takes the old one's tooltip away.
				host.Raise("OnMouseWheel", Mouse(MouseButtons.None, n.X + 21, n.Y + 5, 120));
				host.Raise("OnMouseMove", Mouse(MouseButtons.None, n.X + 20, n.Y + 5));
				Assert.True(WaitFor(() => tip.Visible));
				host.Grid.SelectedObject = new Plain();
				Assert.False(tip.Visible);
			}
		}

		[Fact]
		public void KeysReachTheSelectedItemMoveTheSelectionAndOpenAndCloseTheEditor()
		{
			Owned owned = new Owned();
			using (TestHost host = new TestHost(owned))
			{
				// The table takes Add (expand) and Insert, its row takes Right (next cell).
				Category misc = host.Core.RootItem.Childs.Cast<Category>().Single();
				host.Core.SelectItem(misc);
				host.Key(Keys.Down);
				Table table = Assert.IsType<Table>(host.Core.SelectedItem);
				host.Key(Keys.Add);
				// Insert adds a third cell, so table.Childs[2] is the last row.
				host.Key(Keys.Insert);
				Assert.Equal(3, owned.Cells.Count);
				host.Key(Keys.Down);
				Assert.Same(table.Childs[0], host.Core.SelectedItem);
				host.Key(Keys.Right);
				Assert.Equal(0, table.SelectedColummIndex);
				host.Core.SelectItem(table.Childs[2]);
				// Down from the last table row leaves the table and reaches Day.
				host.Key(Keys.Down);
				Assert.Same(Row(host, "Day"), host.Core.SelectedItem);
				host.Key(Keys.Up);
				Assert.Same(table.Childs[2], host.Core.SelectedItem);
				host.Key(Keys.Down);

				// Enter opens the drop-down editor of an enum and typing the text editor; Escape in
				// either closes it without writing, and the grid takes the focus back.
				host.Key(Keys.Enter);
				ComboBoxEditControl combo = Assert.IsType<ComboBoxEditControl>(host.Core.CurrentActiveCell.EditControl);
				// Escape is sent to the combo's inner control, not to the ComboBoxEditControl
				// itself.
				Send(combo.Controls[0], "OnKeyDown", new KeyEventArgs(Keys.Escape));
				Assert.Null(host.Core.CurrentActiveCell);
				Assert.True(host.Core.Focused);
				host.Key(Keys.Down);
				// Typing a character on the Name row opens the text editor.
				host.Key(Keys.X);
				TextFieldEditControl text = Assert.IsType<TextFieldEditControl>(host.Core.CurrentActiveCell.EditControl);
				text.TextBox.Text = "typed";
				Send(text.TextBox, "OnKeyDown", new KeyEventArgs(Keys.Escape));
				Assert.Null(host.Core.CurrentActiveCell);
				Assert.Equal("abc", owned.Name);

				// Enter toggles an expandable row; Down walks into its children; Subtract collapses
				// the category and Down stops at the last visible row.
				host.Key(Keys.Down);
				ExpandableItem size = (ExpandableItem)host.Core.SelectedItem;
				host.Key(Keys.Enter);
				Assert.True(size.IsExpanded);
				host.Key(Keys.Down);
				Assert.Same(size.Childs[0], host.Core.SelectedItem);
				host.Core.SelectItem(misc);
				// Subtract collapses the selected category; Down then has no visible row below
				// misc.
				host.Key(Keys.Subtract);
				Assert.False(misc.IsExpanded);
				host.Key(Keys.Down);
				Assert.Same(misc, host.Core.SelectedItem);
			}
		}

		[Fact]
		public void MergedMenuOfSeveralObjectsKeepsTheCommonItemsAndClicksEachObjectsItem()
		{
			Owned first = new Owned();
			Owned second = new Owned { Name = "xyz" };
			using (TestHost host = new TestHost(first))
			{
				// Both objects offer an "Upper" item, and one click runs each object's own item:
				// "abc" becomes "ABC" and "xyz" becomes "XYZ".
				host.Grid.SelectedObjects = new object[] { first, second };
				GridBaseItem row = Row(host, "Name");
				RightClick(host, row.Bounds.X + 20, row.Bounds.Y + 5);
				ToolStripItem upper = ShownItem("Upper");
				upper.PerformClick();
				Assert.Equal("ABC", first.Name);
				Assert.Equal("XYZ", second.Name);
				upper.Owner.Hide();

				// An object without items for the property leaves the row without a menu.
				host.Grid.SelectedObjects = new object[] { first, new Plain() };
				row = Row(host, "Name");
				RightClick(host, row.Bounds.X + 20, row.Bounds.Y + 5);
				Assert.DoesNotContain(ShownMenus(), m => m.Items.Cast<ToolStripItem>().Any(i => i.Text == "Upper"));
				// Any null among the inputs makes Merge return null.
				Assert.Null(CustomContextMenuMerger.Merge(new ICustomContextMenuItems[] { new MenuItems(new ToolStripMenuItem("A")), null }));
				// Only items found in every input are kept, so just "B" remains, disabled because
				// it is disabled in one input.
				ContextMenuStrip merged = CustomContextMenuMerger.Merge(new ICustomContextMenuItems[] { new MenuItems(new ToolStripMenuItem("A"), new ToolStripMenuItem("B")), new MenuItems(new ToolStripMenuItem("B") { Enabled = false }) });
				Assert.Equal("B", merged.Items.Cast<ToolStripItem>().Single().Text);
				Assert.False(merged.Items[0].Enabled);
			}
		}

		/// <summary>
		/// The top-level row of the property; a SimpleItem unless the property expands.
		/// </summary>
		private static GridBaseItem Row(TestHost host, string name)
		{
			// Checks only rows directly under categories; First throws when the name is missing.
			return host.Core.RootItem.Childs.Cast<Category>().SelectMany(c => c.Childs).First(i => ((ISupportPropertyAccess)i).Property.Name == name);
		}

		private static MouseEventArgs Mouse(MouseButtons button, int x, int y, int delta = 0)
		{
			// The click count is always 1.
			return new MouseEventArgs(button, 1, x, y, delta);
		}

		private static void RightClick(TestHost host, int x, int y)
		{
			host.Raise("OnMouseDown", Mouse(MouseButtons.Right, x, y));
			host.Raise("OnMouseUp", Mouse(MouseButtons.Right, x, y));
		}

		/// <summary>
		/// The menus shown now (Mono lists every tool strip in ToolStripManager).
		/// </summary>
		private static IEnumerable<ContextMenuStrip> ShownMenus()
		{
			// Reads the private list of weak references in ToolStripManager; collected entries
			// have a null Target and are skipped.
			List<WeakReference> strips = (List<WeakReference>)typeof(ToolStripManager).GetField("toolstrips", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
			return strips.Select(w => w.Target as ContextMenuStrip).Where(m => m != null && m.Visible).ToArray();
		}

		private static ToolStripItem ShownItem(string text)
		{
			// Assert.Single fails on zero or several matches, which is why the tests hide each
			// menu before looking for the next one.
			return Assert.Single(ShownMenus().SelectMany(m => m.Items.Cast<ToolStripItem>()).Where(i => i.Text == text));
		}

		private static void Send(Control control, string handler, EventArgs e)
		{
			// Unlike Raise in EditorTests, the handler is looked up on Control, and the virtual
			// call still reaches the control's override.
			typeof(Control).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { e.GetType() }, null).Invoke(control, new object[] { e });
			Application.DoEvents();
		}

		private static Control TipWindow(TestHost host)
		{
			// Reads the private ToolTip behind the grid's XGridToolTip.
			ToolTip tip = (ToolTip)typeof(XGridToolTip).GetField("m_ToolTip", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(host.Core.ToolTip);
			// Mono keeps the shown tip in this window.
			return (Control)typeof(ToolTip).GetField("tooltip_window", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(tip);
		}

		private static bool WaitFor(Func<bool> condition)
		{
			// Polls every 10 ms for up to two seconds while pumping messages. The condition is
			// checked once more at the end, so it still counts if it turns true at the deadline.
			DateTime end = DateTime.Now.AddSeconds(2);
			while (!condition() && DateTime.Now < end)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(10);
			}
			return condition();
		}
	}
}
