/*
 * Drives the property grid's cell editors end to end and checks what reaches the edited objects.
 * Each test wraps sample objects in a TestHost, finds cells by property name with Cell, and acts
 * on them through host clicks and keys, reflected protected handlers (Raise), or raw window
 * messages sent to an open editor (Spin). After spin presses, the tests call RemoveControl(true)
 * before reading the object, so the edit is ended and its value written first. Several tests reset
 * SelectedObjects to two objects to check how values that differ between them are shown and
 * edited.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using torneTec.Visualization.Common;
using torneTec.Visualization.PropertyGrid;
using Xunit;

namespace PropertyGrid.Tests
{
	public class EditingTests
	{
		/// <summary>
		/// Its members are listed in a drop-down; the list test picks Triangle from it.
		/// </summary>
		public enum Shape
		{
			Circle,
			Square,
			Triangle
		}

		public class Texts
		{
			public string Text { get; set; } = "abc";

			public TimeSpan Span { get; set; } = TimeSpan.FromSeconds(5);
		}

		/// <summary>
		/// Every property starts at 5, so one step up must show 6 for each integer width, signed
		/// and unsigned alike.
		/// </summary>
		public class Integers
		{
			public sbyte I8 { get; set; } = 5;
			public byte U8 { get; set; } = 5;
			public short I16 { get; set; } = 5;
			public ushort U16 { get; set; } = 5;
			public int I32 { get; set; } = 5;
			public uint U32 { get; set; } = 5;
			public long I64 { get; set; } = 5;
			public ulong U64 { get; set; } = 5;
		}

		/// <summary>
		/// Each property pairs a display format with a value whose expected text the formats test
		/// checks: a byte, a negative sbyte, a negative short and an int with a format string.
		/// </summary>
		public class Formats
		{
			[DisplayFormat(DisplayFormat.Hex), Unit("h")]
			public byte Hex { get; set; } = 0x2A;

			[DisplayFormat(DisplayFormat.Hex)]
			public sbyte SignedHex { get; set; } = -1;

			[DisplayFormat(DisplayFormat.Binary)]
			public short Bits { get; set; } = -2;

			[DisplayFormat(DisplayFormat.Native), StringFormat("{0} %")]
			public int Native { get; set; } = 42;
		}

		/// <summary>
		/// The third and fourth arguments are read by the tests as whether the lower and upper
		/// bound may be taken: Low may reach 0 but not 100, and High may reach 10 but not -10.
		/// </summary>
		public class Ranges
		{
			[RangeCheck(0, 100, true, false)]
			public short Low { get; set; } = 40;

			[RangeCheck(-10, 10, false, true)]
			public long High { get; set; } = 5;
		}

		/// <summary>
		/// Gain's upper limit is not a number but the identifier of Limit, so it follows Limit's
		/// current value, and it is unresolved while Limit is null or differs between selected
		/// objects.
		/// </summary>
		public class Limited
		{
			public const string LimitId = "0b0a0000-0000-4000-8000-000000000001";

			[PropertyIdentifier(LimitId)]
			public double? Limit { get; set; } = 2;

			[SpinButtonIncrement(0.5, 1.0, 0.0, LimitId)]
			public double Gain { get; set; } = 1;

			/// <summary>
			/// Stepping Fixed down from 0 by 0.25 gives -0.25, -0.5, -0.75 and -1.0, and a fifth
			/// step stays at -1.0.
			/// </summary>
			[SpinButtonIncrement(0.25, 1.0, -1.0, 1.0)]
			public float Fixed { get; set; } = 0;
		}

		public class Choices
		{
			[PredefinedValues(50, 60, 100)]
			public int Rate { get; set; } = 60;

			[PredefinedValues(0.5, 1.0)]
			public double Ratio { get; set; } = 1;

			public Shape Shape { get; set; } = Shape.Square;

			[TypeConverter(typeof(SpeedConverter))]
			public int Speed { get; set; } = 2;

			public bool Flag { get; set; }

			[ActionButton(ActionButtonType.Switch, "On")]
			public bool Power { get; set; }

			[ActionButton(ActionButtonType.Trigger, "Go")]
			public bool Fire { get; set; }
		}

		/// <summary>
		/// Supplies standard values, so Speed is edited through a list with the entries 1, 2, 4 and
		/// 8.
		/// </summary>
		public class SpeedConverter : Int32Converter
		{
			public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
			{
				return true;
			}

			public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
			{
				return new StandardValuesCollection(new int[] { 1, 2, 4, 8 });
			}
		}

		/// <summary>
		/// Searches the cells one level below each category; Cast throws if a top-level child is
		/// not a Category, and First throws if no cell has the name.
		/// </summary>
		private static ValueItem Cell(TestHost host, string name)
		{
			return host.Core.RootItem.Childs.Cast<Category>().SelectMany(c => c.Childs).OfType<SimpleItem>()
				.Select(i => i.ValueItem).First(v => v.Property.Name == name);
		}

		private static string CellText(ValueItem cell)
		{
			// FormatText is declared on ValueItemText, so the reflected call throws for a cell of
			// an unrelated type.
			return (string)typeof(ValueItemText).GetMethod("FormatText", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(cell, null);
		}

		private static void Raise(Control control, string handler, EventArgs e)
		{
			// The lookup matches the exact runtime type of e, which selects the overload; a name
			// with no match leaves GetMethod null and the call throws. DoEvents then lets messages
			// posted by the handler run before the test asserts.
			control.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic, null, new Type[] { e.GetType() }, null).Invoke(control, new object[] { e });
			Application.DoEvents();
		}

		private static void ClickCell(TestHost host, ValueItem cell)
		{
			// Clicks 20 pixels in from the cell's left edge at half its height.
			host.Click(cell.Bounds.X + 20, cell.Bounds.Y + cell.Bounds.Height / 2);
		}

		/// <summary>
		/// Presses the upper or lower arrow of a spin cell; an open editor gets the press itself,
		/// as window messages, so the platform's own mouse handling runs.
		/// </summary>
		private static void Spin(TestHost host, ValueItem cell, bool up)
		{
			// The point lies 10 pixels in from the cell's right edge, 3 pixels below its top for
			// up and 12 for down.
			Point p = new Point(cell.Bounds.Width - 10, up ? 3 : 12);
			Control editor = cell.EditControl;
			if (editor == null)
			{
				// With no editor open, the point is shifted by the cell's position into host
				// coordinates and clicked.
				host.Click(cell.Bounds.X + p.X, cell.Bounds.Y + p.Y);
				return;
			}
			MethodInfo wndProc = typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic);
			foreach (int message in new[] { 0x201, 0x202 })
			{
				// The editor gets the point unshifted. The first message carries wParam 1 and the
				// second 0, and lParam packs y into the high 16 bits and x into the low 16 bits;
				// for y 3 and x 90 that is (3 << 16) | 90.
				wndProc.Invoke(editor, new object[] { Message.Create(editor.Handle, message, (IntPtr)(message == 0x201 ? 1 : 0), (IntPtr)((p.Y << 16) | p.X)) });
				Application.DoEvents();
			}
		}

		private static Control Editor(TestHost host)
		{
			return host.Core.CurrentActiveCell.EditControl;
		}

		private static TextBox Box(TestHost host)
		{
			// Single throws unless the editor holds exactly one text box.
			return Editor(host).Controls.OfType<TextBox>().Single();
		}

		/// <summary>
		/// Opens the cell's editor, replaces its text as typing would, and ends with the given key.
		/// </summary>
		private static void Enter(TestHost host, ValueItem cell, string text, Keys end = Keys.Return)
		{
			ClickCell(host, cell);
			TextBox box = Box(host);
			box.Text = text;
			Raise(box, "OnKeyDown", new KeyEventArgs(Keys.D1));
			Raise(box, "OnKeyDown", new KeyEventArgs(end));
		}

		/// <summary>
		/// Clicks entry index of the next drop-down list that opens.
		/// </summary>
		private static void PickFromDropDown(int index)
		{
			// The timer is started before the click that opens the list, so it is already polling
			// when the list appears; it checks each 50 ms and disposes itself on the first find,
			// so it picks once.
			Timer timer = new Timer { Interval = 50 };
			timer.Tick += delegate
			{
				ListBox list = Application.OpenForms.OfType<PopUpContainer>().Where(f => f.Visible).SelectMany(f => f.Controls.OfType<ListBox>()).FirstOrDefault();
				if (list != null)
				{
					timer.Dispose();
					list.SelectedIndex = index;
					Raise(list, "OnClick", EventArgs.Empty);
				}
			};
			timer.Start();
		}

		[Fact]
		public void TextIsTypedWrittenOnEnterKeptOnEscapeAndRefusedWhenTheConverterRejectsIt()
		{
			Texts item = new Texts();
			using (TestHost host = new TestHost(item))
			{
				ValueItem text = Cell(host, "Text");
				ClickCell(host, text);
				Assert.IsType<TextFieldEditControl>(Editor(host));
				Enter(host, text, "xyz", Keys.Escape);
				Assert.Null(host.Core.CurrentActiveCell);
				Assert.Equal("abc", item.Text);
				Enter(host, text, "xyz");
				Assert.Null(host.Core.CurrentActiveCell);
				Assert.Equal("xyz", item.Text);

				// Typing on the selected row opens the editor and replaces the old text.
				X11Active.Set(host.Form.Handle);
				Application.DoEvents();
				host.Raise("OnKeyDown", new KeyEventArgs(Keys.Q));
				host.Raise("OnKeyPress", new KeyPressEventArgs('q'));
				Raise(Box(host), "OnKeyDown", new KeyEventArgs(Keys.Return));
				Assert.Equal("q", item.Text);

				ValueItem span = Cell(host, "Span");
				// The value is edited as text; the test expects a TimeSpan text to convert and
				// text that does not convert to leave the value unchanged.
				Assert.IsType<ValueItemExpandableStringConverter>(span);
				ClickCell(host, span);
				Assert.IsType<ExpandableStringConverterEditControl>(Editor(host));
				// 0:01:10 is one minute and ten seconds, which is 70 seconds.
				Enter(host, span, "0:01:10");
				Assert.Equal(TimeSpan.FromSeconds(70), item.Span);
				Enter(host, span, "no time");
				Assert.Equal(TimeSpan.FromSeconds(70), item.Span);

				// A value of another type that differs between the objects shows as empty text.
				host.Grid.SelectedObjects = new object[] { item, new Texts() };
				using (TextFieldEditControl control = new TextFieldEditControl(host.Core, Cell(host, "Span").Property))
				{
					Assert.Equal("", control.TextBox.Text);
				}
			}
		}

		[Fact]
		public void SpinButtonsStepEveryIntegerType()
		{
			Integers item = new Integers();
			using (TestHost host = new TestHost(item, 400, 400))
			{
				foreach (PropertyInfo property in typeof(Integers).GetProperties())
				{
					ValueItem cell = Cell(host, property.Name);
					// Every integer type is expected to get a spin cell; the first press opens the
					// editor, and the later presses go to it.
					Assert.IsType<ValueItemSpinButton>(cell);
					Spin(host, cell, true);
					Assert.IsType<IntegerSpinButtonEditControl>(Editor(host));
					Assert.Equal("6", Box(host).Text);
					Spin(host, cell, true);
					// Up to 7 and back down leaves 6, which the commit writes.
					Spin(host, cell, false);
					host.Core.RemoveControl(true);
					// Converting to long lets one assertion cover all eight property types.
					Assert.Equal(6L, Convert.ToInt64(property.GetValue(item)));
				}
			}

			// The editor of a read-only value has no text box and no spin button; it is still
			// sized and clicked.
			using (TestHost host = new TestHost(new { Count = 3 }))
			{
				IntegerSpinButtonEditControl control = new IntegerSpinButtonEditControl(host.Core, Cell(host, "Count").Property);
				control.Bounds = new Rectangle(0, 0, 100, 18);
				// x 95 in a 100-wide control is where a spin button would sit.
				Raise(control, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 95, 5, 0));
				Raise(control, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 95, 5, 0));
				control.Dispose();
			}
		}

		[Fact]
		public void DoubleSpinButtonsStepByTheIncrementUpToAReferencedLimit()
		{
			Limited item = new Limited();
			using (TestHost host = new TestHost(item))
			{
				ValueItem gain = Cell(host, "Gain");
				Spin(host, gain, true);
				Assert.IsType<DoubleSpinButtonEditControl>(Editor(host));
				// The small step is 0.5, so 1 becomes 1.5.
				Assert.Equal(1.5, item.Gain);
				Spin(host, gain, true);
				Spin(host, gain, true);
				// 1.5 plus 0.5 reaches the referenced limit of 2.0, and the third press is clamped
				// there.
				Assert.Equal(2.0, item.Gain);
				host.Core.RemoveControl(true);
			}
		}

		[Fact]
		public void PredefinedValuesArePickedFromTheDropDown()
		{
			Choices item = new Choices();
			using (TestHost host = new TestHost(item))
			{
				ValueItem rate = Cell(host, "Rate");
				Assert.IsType<ValueItemPredefinedSpinButton>(rate);
				// Index 2 of the values 50, 60 and 100 is 100.
				PickFromDropDown(2);
				// The click, 8 pixels in from the cell's right edge, opens the list the timer
				// waits for.
				host.Click(rate.Bounds.Right - 8, rate.Bounds.Y + 5);
				Assert.Equal(100, item.Rate);

				// The editor draws its own drop-down button, also where visual styles are missing.
				ClickCell(host, rate);
				Assert.IsType<IntegerSpinButtonPredefinedEditControl>(Editor(host));
				Editor(host).Refresh();

				// A double with predefined values is typed like any other double.
				Enter(host, Cell(host, "Ratio"), "0.75");
				Assert.Equal(0.75, item.Ratio);
			}
		}

		[Fact]
		public void EnumsAndStandardValuesArePickedFromTheList()
		{
			Choices item = new Choices();
			using (TestHost host = new TestHost(item))
			{
				foreach (string name in new[] { "Shape", "Speed" })
				{
					ClickCell(host, Cell(host, name));
					ComboBox combo = Editor(host).Controls.OfType<ComboBox>().Single();
					Assert.True(combo.DroppedDown);
					// Speed's list holds the converter's values as text, so "8" is selected as a
					// string.
					combo.SelectedItem = name == "Shape" ? "Triangle" : "8";
					Raise(combo, "OnKeyDown", new KeyEventArgs(Keys.Return));
				}
				Assert.Null(host.Core.CurrentActiveCell);
				Assert.Equal(Shape.Triangle, item.Shape);
				Assert.Equal(8, item.Speed);
			}
		}

		[Fact]
		public void BooleansToggleOnClickAndSpaceAndShowMixedValues()
		{
			Choices a = new Choices(), b = new Choices { Flag = true };
			using (TestHost host = new TestHost(a))
			{
				ValueItem flag = Cell(host, "Flag");
				Assert.IsType<ValueItemCheckBox>(flag);
				ClickCell(host, flag);
				Assert.True(a.Flag);
				host.Key(Keys.Space);
				Assert.False(a.Flag);

				// Samples 12 pixels along a diagonal, offsets 3 to 14, which the test takes as
				// inside the check box.
				Func<Bitmap, Color[]> box = bitmap => Enumerable.Range(3, 12).Select(i => bitmap.GetPixel(flag.Bounds.X + i, flag.Bounds.Y + 2 + i)).ToArray();
				Color[] unchecked_ = box(host.Snapshot());
				// a.Flag is false and b.Flag is true, so the shared value is null and the box is
				// drawn as mixed.
				host.Grid.SelectedObjects = new object[] { a, b };
				flag = Cell(host, "Flag");
				Assert.Null(flag.Property.Value);
				Color[] mixed = box(host.Snapshot());
				ClickCell(host, flag);
				// Clicking a mixed box sets every selected object to true.
				Assert.True(a.Flag && b.Flag);
				Color[] checked_ = box(host.Snapshot());
				Assert.NotEqual(unchecked_, mixed);
				Assert.NotEqual(checked_, mixed);

				// The check box editor shows values that come to differ as mixed and writes nothing.
				using (CheckBoxEditControl control = new CheckBoxEditControl(host.Core, flag.Property))
				{
					b.Flag = false;
					host.Core.Refresh();
					control.ResetValue();
					Assert.True(a.Flag);
					Assert.False(b.Flag);
				}
			}
		}

		[Fact]
		public void ActionButtonsSwitchAndTrigger()
		{
			Choices item = new Choices();
			using (TestHost host = new TestHost(item))
			{
				ValueItemActionButton power = (ValueItemActionButton)Cell(host, "Power");
				ClickCell(host, power);
				Assert.True(item.Power);
				// A switch that is on is drawn pressed.
				Assert.Equal(System.Windows.Forms.VisualStyles.PushButtonState.Pressed, power.ButtonState);
				ClickCell(host, power);
				Assert.False(item.Power);

				ValueItemActionButton fire = (ValueItemActionButton)Cell(host, "Fire");
				ClickCell(host, fire);
				Assert.True(item.Fire);
				// A trigger writes true but is drawn normal afterwards.
				Assert.Equal(System.Windows.Forms.VisualStyles.PushButtonState.Normal, fire.ButtonState);

				// Moving over the rows with the arrows toggles nothing; Space does.
				host.Click(10, power.Bounds.Y + 5);
				host.Key(Keys.Down);
				host.Key(Keys.Up);
				// After Down and Up the Power row is selected again, which Space then toggles.
				Assert.False(item.Power);
				Assert.True(item.Fire);
				host.Key(Keys.Space);
				Assert.True(item.Power);

				// A button drawn disabled toggles nothing, by click or by key; a mixed switch is released.
				power.Property.IsReadOnlyByParent = true;
				ClickCell(host, power);
				Assert.True(item.Power);
				host.Key(Keys.Space);
				Assert.True(item.Power);
				Choices other = new Choices();
				host.Grid.SelectedObjects = new object[] { item, other };
				ClickCell(host, Cell(host, "Power"));
				// The click leaves both objects unchanged: item stays on and other stays off.
				Assert.True(item.Power && !other.Power);
			}
		}

		[Fact]
		public void ClipboardKeysCopyCutAndPasteTheValue()
		{
			Texts item = new Texts();
			using (TestHost host = new TestHost(item))
			{
				ValueItem text = Cell(host, "Text");
				host.Click(10, text.Bounds.Y + 5);
				host.Key(Keys.Control | Keys.C);
				Assert.Equal("abc", Clipboard.GetText());
				// Nothing was typed, so removing the control without writing leaves the value as
				// it was.
				host.Core.RemoveControl(false);

				Clipboard.SetText("pasted");
				host.Key(Keys.Control | Keys.V);
				Assert.Equal("pasted", Box(host).Text);
				host.Core.RemoveControl(true);
				Assert.Equal("pasted", item.Text);

				host.Key(Keys.Control | Keys.X);
				Assert.Equal("pasted", Clipboard.GetText());
				Raise(Box(host), "OnKeyDown", new KeyEventArgs(Keys.Return));
				// After a cut the box is empty, so Return writes an empty string.
				Assert.Equal("", item.Text);

				// A cut is written when the cell is left without another key.
				host.Key(Keys.Control | Keys.V);
				host.Core.RemoveControl(true);
				host.Key(Keys.Control | Keys.X);
				host.Core.RemoveControl(true);
				Assert.Equal("", item.Text);
			}
		}

		[Fact]
		public void RangeCheckClampsAtAllowedBoundsAndKeepsTheOldValueAtExcludedOnes()
		{
			Ranges item = new Ranges();
			using (TestHost host = new TestHost(item))
			{
				ValueItem low = Cell(host, "Low"), high = Cell(host, "High");
				// 0 is an allowed bound, so -5 is clamped to it.
				Enter(host, low, "-5");
				Assert.Equal(0, item.Low);
				Enter(host, low, "50");
				Assert.Equal(50, item.Low);
				Enter(host, low, "100");
				// 100 is an excluded bound, so the typed value is refused and 50 is kept.
				Assert.Equal(50, item.Low);

				Enter(host, high, "20");
				// 20 is above the allowed bound 10 and is clamped to it.
				Assert.Equal(10, item.High);
				Enter(host, high, "-10");
				Assert.Equal(10, item.High);
				Enter(host, high, "-9");
				Assert.Equal(-9, item.High);
				// One step down from -9 would reach the excluded -10, so the value stays -9.
				Spin(host, high, false);
				host.Core.RemoveControl(true);
				Assert.Equal(-9, item.High);
			}
		}

		[Fact]
		public void DisplayFormatsShowAndReadHexBinaryAndDecimal()
		{
			Formats item = new Formats();
			using (TestHost host = new TestHost(item))
			{
				ValueItem hex = Cell(host, "Hex"), signedHex = Cell(host, "SignedHex"), bits = Cell(host, "Bits"), native = Cell(host, "Native");
				// Hex format adds the 0x prefix and the unit follows after a space.
				Assert.Equal("0x2A h", CellText(hex));
				// -1 as an sbyte is shown as its 8-bit pattern, FF, not with a minus sign.
				Assert.Equal("0xFF", CellText(signedHex));
				// -2 as a short is shown as its 16-bit pattern, all ones but the last bit.
				Assert.Equal("1111111111111110", CellText(bits));
				Assert.Equal("42 %", CellText(native));

				ClickCell(host, hex);
				// The editor shows the digits without the 0x prefix and without the unit.
				Assert.Equal("2A", Box(host).Text);
				host.Core.RemoveControl(false);
				Enter(host, hex, "FF");
				Assert.Equal(255, item.Hex);
				Enter(host, signedHex, "80");
				// 80 is read as the sbyte's bit pattern, so the sign bit makes it -128.
				Assert.Equal(-128, item.SignedHex);
				Enter(host, bits, "1010");
				Assert.Equal(10, item.Bits);
				Enter(host, bits, "1111111111111101");
				// The 16-bit pattern 1111111111111101 is -3 as a short.
				Assert.Equal(-3, item.Bits);
				Enter(host, native, "-7");
				Assert.Equal(-7, item.Native);
				Spin(host, native, true);
				Assert.Equal("-6", Box(host).Text);
			}
		}

		[Fact]
		public void IncrementLimitsClampAndDisableTheSpinButtonsWhileAReferenceIsUnresolved()
		{
			Limited a = new Limited(), b = new Limited { Limit = 4 };
			using (TestHost host = new TestHost(a))
			{
				ValueItem fixedCell = Cell(host, "Fixed");
				for (int i = 0; i < 5; i++)
				{
					Spin(host, fixedCell, false);
				}
				host.Core.RemoveControl(true);
				Assert.Equal(-1f, a.Fixed);

				ValueItem limit = Cell(host, "Limit"), gain = Cell(host, "Gain");
				// Empty text makes the nullable Limit null, which leaves Gain's limit unresolved.
				Enter(host, limit, "");
				Assert.Null(a.Limit);
				Spin(host, gain, true);
				host.Core.RemoveControl(true);
				// With the limit unresolved the press changes nothing, so Gain stays 1.0.
				Assert.Equal(1.0, a.Gain);

				a.Gain = 1;
				// Limit is null on a and 4 on b, so it differs between the objects and Gain's
				// limit stays unresolved.
				host.Grid.SelectedObjects = new object[] { a, b };
				Spin(host, Cell(host, "Gain"), true);
				host.Core.RemoveControl(true);
				Assert.Equal(1.0, a.Gain);
			}
		}
	}
}
