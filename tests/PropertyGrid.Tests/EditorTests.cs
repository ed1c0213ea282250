/*
 * Drives the grid's value editors with simulated clicks and keys on a TestHost, then checks where
 * each editor window appears and what it writes back into the edited objects. Painted gives one
 * property per editor kind: an extended-grid struct, a colour, a drop-down UITypeEditor, a plain
 * class for the external grid dialog, and a modal dialog editor. WhileShown starts its timer
 * before the opening call, so the ticks can find the window and act on it inside any message loop
 * that window runs while the opening call is still executing. Assertions run only after the
 * opening call returns. Cell finds rows by property name, and Raise calls protected handlers
 * through reflection.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using torneTec.Common.UndoService;
using torneTec.Visualization.PropertyGrid;
using Xunit;

namespace PropertyGrid.Tests
{
	/// <summary>
	/// The colour well, UITypeEditor drop-downs and dialogs, and the extended and external grids,
	/// opened by clicks on an XGrid. Each modal window is handled from a timer while it runs.
	/// </summary>
	public class EditorTests
	{
		/// <summary>
		/// A value type, so a change made in the extended grid reaches Painted.Border only if the
		/// whole struct is written back, which ExtendedGridDropsDownOverTheValueAndWritesItBack
		/// checks.
		/// </summary>
		public struct Span
		{
			public int Width { get; set; }
		}

		/// <summary>
		/// A reference type without an Equals override, so the array comparisons of SelectedObjects
		/// below succeed only when the embedded grid holds these very instances.
		/// </summary>
		public class Frame
		{
			public int Width { get; set; }
		}

		public class Painted
		{
			/// <summary>
			/// Makes the cell a ValueItemUIType whose click drops down a nested XGrid.
			/// </summary>
			[ExtendedPropertyGrid]
			public Span Border { get; set; } = new Span { Width = 2 };

			public Color Colour { get; set; } = Color.Red;

			/// <summary>
			/// The start value 128 makes PaintValue fill grey (128, 128, 128), which two tests
			/// sample from a snapshot.
			/// </summary>
			[Editor(typeof(ShadeEditor), typeof(UITypeEditor))]
			public int Shade { get; set; } = 128;

			/// <summary>
			/// Without an editor attribute this class gets a ValueItemPropertyGrid, and F1 on the
			/// row reports 7.
			/// </summary>
			[torneTec.Visualization.HelpID(7)]
			public Frame Spacing { get; set; } = new Frame();

			[Editor(typeof(DialogEditor), typeof(UITypeEditor))]
			public Font TextFont { get; set; } = new Font("Arial", 9);
		}

		/// <summary>
		/// Drops down a list of shades that closes on a selection; paints the shade.
		/// </summary>
		public class ShadeEditor : UITypeEditor
		{
			/// <summary>
			/// Static, so it holds the provider of the most recent EditValue call in any test; the
			/// drop-down test checks that the grid passed its Core.
			/// </summary>
			public static IServiceProvider LastProvider;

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
				// The shade is used for red, green and blue, so 128 paints (128, 128, 128).
				using (SolidBrush brush = new SolidBrush(Color.FromArgb(shade, shade, shade)))
				{
					e.Graphics.FillRectangle(brush, e.Bounds);
				}
			}

			public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
			{
				LastProvider = provider;
				IWindowsFormsEditorService service = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
				ListBox list = new ListBox();
				list.Items.AddRange(new object[] { 0, 64, 128, 192, 255 });
				// Closing on a selection change ends DropDownControl, so EditValue returns as soon
				// as the test sets SelectedIndex.
				list.SelectedIndexChanged += delegate { service.CloseDropDown(); };
				service.DropDownControl(list);
				// If the drop-down closes with nothing selected, the old value is kept.
				return list.SelectedItem ?? value;
			}
		}

		/// <summary>
		/// Shows a dialog through the editor service and returns what the dialog left in its Tag.
		/// </summary>
		public class DialogEditor : UITypeEditor
		{
			public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
			{
				return UITypeEditorEditStyle.Modal;
			}

			public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
			{
				IWindowsFormsEditorService service = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
				using (Form dialog = new Form())
				{
					// The Tag is read inside the using block, before the form is disposed; any
					// result but OK keeps the old value.
					return (service.ShowDialog(dialog) == DialogResult.OK) ? dialog.Tag : value;
				}
			}
		}

		/// <summary>
		/// Does nothing; the tests only check that embedded grids are handed this same instance.
		/// </summary>
		private class Undo : IUndoStack
		{
			public void StartRecording(string description)
			{
			}

			public void StopRecording()
			{
			}
		}

		private static ValueItem Cell(Core core, string name)
		{
			// Searches only SimpleItem rows directly under categories, and First throws
			// InvalidOperationException when no row has the name.
			return core.RootItem.Childs.OfType<Category>().SelectMany(c => c.Childs.OfType<SimpleItem>()).First(i => i.ValueItem.Property.Name == name).ValueItem;
		}

		private static void Raise(Control control, string handler, EventArgs e)
		{
			// The handler is found by name and exact argument type on the control's runtime type
			// and invoked at once, without going through the message queue.
			control.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic, null, new Type[] { e.GetType() }, null).Invoke(control, new object[] { e });
		}

		/// <summary>
		/// Runs open; once a window of type T shows up, act handles it from a timer tick. A window
		/// still open two seconds later is closed, and the test fails. Plain forms must be modal.
		/// </summary>
		private static void WhileShown<T>(Action open, Action<T> act) where T : Form
		{
			// Once set, shown stays set, so act runs for the first matching window only.
			T shown = null;
			// Exceptions from the tick are kept here and rethrown after open returns, so they
			// reach the test instead of the message loop.
			Exception error = null;
			int ticks = 0;
			using (Timer timer = new Timer { Interval = 50 })
			{
				timer.Tick += delegate
				{
					if (shown == null)
					{
						// For T = Form the window must be modal, so the host's own visible,
						// non-modal form is never picked; subclasses only need to be visible.
						shown = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible && (f.Modal || typeof(T) != typeof(Form)));
						if (shown != null)
						{
							try
							{
								act(shown);
							}
							catch (Exception e)
							{
								error = e;
							}
						}
					}
					else if (shown.Visible && ++ticks > 40)
					{
						// An exception thrown by act takes precedence over the timeout error.
						error = error ?? new InvalidOperationException(typeof(T).Name + " stayed open");
						// Drop-downs are not modal, so they are hidden rather than closed.
						if (shown.Modal)
							shown.Close();
						else
							shown.Hide();
					}
				};
				timer.Start();
				open();
				// Lets messages still queued after open returns run before the timer is disposed.
				Application.DoEvents();
			}
			if (error != null)
			{
				// Rethrows with the original stack trace.
				ExceptionDispatchInfo.Capture(error).Throw();
			}
			// A failure here throws Xunit's TrueException, which the read-only checks below
			// expect.
			Assert.True(shown != null, typeof(T).Name + " was not shown");
		}

		[Fact]
		public void ColourWellOpensAtCellAndWritesPickedField()
		{
			Painted painted = new Painted();
			using (TestHost host = new TestHost(painted))
			{
				ValueItem cell = Cell(host.Core, "Colour");
				Assert.IsType<ValueItemColor>(cell);
				Assert.IsType<ColorComparer>(cell.Property.CustomComparer);
				// The well's top-left is expected at the cell's left edge, one pixel below its
				// bottom, in screen coordinates.
				Point expected = host.Core.PointToScreen(new Point(cell.Bounds.X, cell.Bounds.Bottom + 1));
				Point location = Point.Empty;

				WhileShown<ColorWell>(() => host.Click(cell.Bounds.X + 5, cell.Bounds.Y + 5), well =>
				{
					location = well.Location;
					// The third field of the first row is green.
					Raise(well, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 50, 30, 0));
				});
				Assert.Equal(expected, location);
				// Compared by ARGB because Color equality also compares names, so a known colour
				// never equals the same value from FromArgb.
				Assert.Equal(Color.FromArgb(0, 255, 0).ToArgb(), painted.Colour.ToArgb());
			}
		}

		[Fact]
		public void ColoursCompareByArgbAndOnlyAPickedFieldIsWritten()
		{
			Painted a = new Painted { Colour = Color.Red };
			// Equal by ARGB but not by Color equality, so a clean IsDirty shows the comparer uses
			// ARGB.
			Painted b = new Painted { Colour = Color.FromArgb(255, 0, 0) };
			using (TestHost host = new TestHost(a))
			{
				host.Grid.SelectedObjects = new object[] { a, b };
				ValueItem cell = Cell(host.Core, "Colour");
				Assert.False(cell.Property.IsDirty);
				Assert.Equal(Color.Red.ToArgb(), ((Color)cell.Property.Value).ToArgb());

				b.Colour = Color.Blue;
				host.Core.Refresh();
				// With Red and Blue the values differ, so the row is mixed.
				Assert.True(cell.Property.IsDirty);

				// Return opens the well; a click outside confirms the empty (mixed) colour and
				// Escape confirms nothing: neither writes.
				host.Click(cell.Bounds.X - 30, cell.Bounds.Y + 5);
				// (-50, -50) lies outside the well.
				WhileShown<ColorWell>(() => host.Key(Keys.Return), well => Raise(well, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, -50, -50, 0)));
				WhileShown<ColorWell>(() => host.Key(Keys.Return), well => Raise(well, "OnKeyDown", new KeyEventArgs(Keys.Escape)));
				Assert.Equal(Color.Red, a.Colour);
				Assert.Equal(Color.Blue, b.Colour);

				WhileShown<ColorWell>(() => host.Key(Keys.Return), well => Raise(well, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 50, 30, 0)));
				Assert.Equal(Color.FromArgb(0, 255, 0), a.Colour);
				Assert.Equal(Color.FromArgb(0, 255, 0), b.Colour);

				// Return on the "..." button, reached with the arrows, opens the colour dialog; the
				// palette leaves the mouse to the dialog while it runs.
				bool pressed = false;
				// Nullable, so the final check also fails when the dialog never showed up.
				bool? captured = null;
				// Run through BeginInvoke, so the tick returns before Return opens the nested
				// dialog and its loop.
				void PressOpenButton()
				{
					ColorWell well = Application.OpenForms.OfType<ColorWell>().Single();
					for (int i = 0; i < 6; i++)
					{
						Raise(well, "OnKeyDown", new KeyEventArgs(Keys.Down));
					}
					Raise(well, "OnKeyDown", new KeyEventArgs(Keys.Return));
				}
				void Look(object sender, EventArgs e)
				{
					// The newest open form tells the stage: first the well, then the dialog over
					// it.
					Form last = Application.OpenForms[Application.OpenForms.Count - 1];
					// pressed makes the button press happen only once.
					if (last is ColorWell && !pressed)
					{
						pressed = true;
						last.BeginInvoke(new MethodInvoker(PressOpenButton));
					}
					else if (last != host.Form)
					{
						if (!(last is ColorWell))
						{
							ColorWell well = Application.OpenForms.OfType<ColorWell>().Single();
							well.Refresh();
							// Read while the dialog is still up.
							captured = well.Capture;
						}
						// Closes the dialog first. A later tick finds the well on top again with
						// pressed set and closes it too, which lets host.Key return.
						last.Close();
					}
				}
				using (Timer timer = new Timer { Interval = 50 })
				{
					timer.Tick += new EventHandler(Look);
					timer.Start();
					host.Key(Keys.Return);
				}
				// Also false when captured is still null.
				Assert.True(captured == false);
			}
		}

		[Fact]
		public void DropDownEditorShowsItsControlUnderTheCellAndWritesTheChoice()
		{
			Painted painted = new Painted();
			using (TestHost host = new TestHost(painted))
			{
				ValueItem cell = Cell(host.Core, "Shade");
				Assert.IsType<ValueItemUIType>(cell);
				using (Bitmap bitmap = host.Snapshot())
				{
					Assert.Equal(Color.FromArgb(128, 128, 128).ToArgb(), bitmap.GetPixel(cell.Bounds.X + 8, cell.Bounds.Y + 6).ToArgb());
				}
				// Unlike the well, the drop-down sits exactly at the cell's bottom.
				Point expected = host.Core.PointToScreen(new Point(cell.Bounds.X, cell.Bounds.Bottom));
				Point location = Point.Empty;

				WhileShown<PopUpContainer>(() => host.Click(cell.Bounds.Right - 9, cell.Bounds.Y + 5), popUp =>
				{
					location = popUp.Location;
					// Index 4 holds 255, and the selection change closes the drop-down.
					popUp.Controls.OfType<ListBox>().Single().SelectedIndex = 4;
				});
				Assert.Same(host.Core, ShadeEditor.LastProvider);
				Assert.Equal(expected, location);
				Assert.Equal(255, painted.Shade);
				// The container is released once the drop-down has closed.
				Assert.Null(host.Core.PopUpContainer);
			}
		}

		[Fact]
		public void ModalEditorShowsItsDialogOverTheGridAndWritesTheResult()
		{
			Painted painted = new Painted();
			using (TestHost host = new TestHost(painted))
			{
				ValueItem cell = Cell(host.Core, "TextFont");
				Assert.IsType<ValueItemUIType>(cell);
				Form owner = null;

				WhileShown<Form>(() => host.Click(cell.Bounds.Right - 9, cell.Bounds.Y + 5), dialog =>
				{
					owner = dialog.Owner;
					dialog.Tag = new Font("Arial", 12);
					dialog.DialogResult = DialogResult.OK;
				});
				Assert.Same(host.Form, owner);
				Assert.Equal(12f, painted.TextFont.SizeInPoints);
			}
		}

		[Fact]
		public void EditorPreviewIsDrawnInTheScrolledRow()
		{
			// A height of 120 is small enough for the rows to scroll.
			using (TestHost host = new TestHost(new Painted(), 400, 120))
			{
				host.Raise("OnMouseWheel", new MouseEventArgs(MouseButtons.None, 0, 10, 10, -120));
				Assert.True(host.Core.VerticalScrollOffset > 0);
				// Bounds are read after the wheel, so they already include the scroll offset.
				Rectangle row = Cell(host.Core, "Shade").Bounds;
				using (Bitmap bitmap = host.Snapshot())
				{
					Assert.Equal(Color.FromArgb(128, 128, 128).ToArgb(), bitmap.GetPixel(row.X + 8, row.Y + 6).ToArgb());
				}
			}
		}

		[Fact]
		public void ExtendedGridDropsDownOverTheValueAndWritesItBack()
		{
			Painted painted = new Painted();
			using (TestHost host = new TestHost(painted))
			{
				Undo undo = new Undo();
				host.Grid.UndoStack = undo;
				ValueItem cell = Cell(host.Core, "Border");
				Assert.IsType<ValueItemUIType>(cell);
				XGrid embedded = null;

				WhileShown<PopUpContainer>(() => host.Click(cell.Bounds.X + 5, cell.Bounds.Y + 5), popUp =>
				{
					Assert.Same(host.Core.ExtendetPopUpContainer, popUp);
					embedded = popUp.Controls.OfType<XGrid>().Single();
					// The nested grid's first control is cast to Core, so that Cell can search its
					// rows.
					BasePropertyHolder width = Cell((Core)embedded.Controls[0], "Width").Property;
					width.Value = 9;
					// Hiding ends the drop-down; otherwise WhileShown would hide it after two
					// seconds and fail.
					popUp.Hide();
				});
				Assert.Same(undo, embedded.UndoStack);
				Assert.Equal(9, painted.Border.Width);
			}
		}

		[Fact]
		public void ExternalGridDialogEditsOneOrSeveralValuesWithTheUndoStack()
		{
			Painted a = new Painted();
			Painted b = new Painted();
			using (TestHost host = new TestHost(a))
			{
				Undo undo = new Undo();
				host.Grid.UndoStack = undo;
				ValueItem cell = Cell(host.Core, "Spacing");
				Assert.IsType<ValueItemPropertyGrid>(cell);
				XGrid embedded = null;
				string title = null;
				// Closes the dialog itself, so WhileShown's timeout path is not taken.
				Action<ExternalPropertyGridControl> look = dialog =>
				{
					title = dialog.Text;
					embedded = dialog.Controls.OfType<XGrid>().Single();
					dialog.Close();
				};

				// T is inferred as ExternalPropertyGridControl from look.
				WhileShown(() => host.Click(cell.Bounds.Right - 9, cell.Bounds.Y + 5), look);
				Assert.Equal("Spacing", title);
				Assert.Same(undo, embedded.UndoStack);
				Assert.Equal(new object[] { a.Spacing }, embedded.SelectedObjects);

				host.Grid.SelectedObjects = new object[] { a, b };
				// The row is looked up again after the selection change, and Refresh with DoEvents
				// brings its Bounds up to date before the click.
				cell = Cell(host.Core, "Spacing");
				host.Core.Refresh();
				Application.DoEvents();
				WhileShown(() => host.Click(cell.Bounds.Right - 9, cell.Bounds.Y + 5), look);
				Assert.Same(undo, embedded.UndoStack);
				Assert.Equal(new object[] { a.Spacing, b.Spacing }, embedded.SelectedObjects);

				// Read-only by its parent, the button is drawn disabled and opens nothing.
				cell.Property.IsReadOnlyByParent = true;
				void ClickButton() { host.Click(cell.Bounds.Right - 9, cell.Bounds.Y + 5); }
				void PressReturn() { host.Key(Keys.Return); }
				void ClickOpens() { WhileShown(ClickButton, look); }
				void ReturnOpens() { WhileShown(PressReturn, look); }
				// With nothing opened, WhileShown's final Assert.True throws TrueException, the
				// exact type that Assert.Throws requires.
				Assert.Throws<Xunit.Sdk.TrueException>(ClickOpens);
				Assert.Throws<Xunit.Sdk.TrueException>(ReturnOpens);
			}
		}

		[Fact]
		public void HelpRequestOfTheExternalGridIsRaisedByTheGrid()
		{
			using (TestHost host = new TestHost(new Painted()))
			{
				int helpID = 0;
				host.Grid.HelpRequest += (sender, e) => helpID = e.HelpID;
				ValueItem cell = Cell(host.Core, "Spacing");

				WhileShown<ExternalPropertyGridControl>(() => host.Click(cell.Bounds.Right - 9, cell.Bounds.Y + 5), dialog =>
				{
					// A help request from the nested grid comes out as the outer grid's
					// HelpRequest with the same ID.
					dialog.Controls.OfType<XGrid>().Single().FireHelpRequest(42);
					dialog.Close();
				});
				Assert.Equal(42, helpID);

				// F1 on a row asks for the help of its property.
				host.Core.SelectItem(cell.OwningItem);
				host.Raise("OnHelpRequested", new HelpEventArgs(Point.Empty));
				Assert.Equal(7, helpID);
			}
		}
	}
}
