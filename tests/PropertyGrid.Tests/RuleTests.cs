/*
 * Exercises the property grid's attribute-driven rules by showing the sample types declared here
 * in a TestHost. The rules covered are dependency masters and bindings, identifiers that feed spin
 * limits, synchronization groups, get and set validators, change notifications, activation, undo
 * recording and table refresh. Each test finds value cells by walking the grid's item tree with
 * Items and Cells, drives them with simulated clicks and keys, then checks both the grid's holders
 * and the objects behind them. RecordValue fills the instance list m_Values, and xUnit builds a
 * fresh class instance for every test, so a test sees only the values it recorded itself.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using torneTec.Common.UndoService;
using torneTec.Visualization.PropertyGrid;
using Xunit;

namespace PropertyGrid.Tests
{
	/// <summary>
	/// Property rules: dependencies, identifiers, synchronization, validators, notifications,
	/// activation, undo recording and the value-changed event.
	/// </summary>
	public class RuleTests
	{
		public enum Mode { Simple, Advanced }

		/// <summary>
		/// Expandable so that each Part under Parts gets its own rows. On is a Boolean master for
		/// Level, and Max carries the identifier that the spin increment on Value looks up among
		/// the rows of the same Part.
		/// </summary>
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public class Part
		{
			/// <summary>
			/// Guid strings that the tests also parse with new Guid to query the identifier
			/// collector.
			/// </summary>
			public const string OnId = "6a000000-0000-4000-8000-000000000001";
			public const string MaxId = "6a000000-0000-4000-8000-000000000002";

			/// <summary>
			/// The tests treat this master as local: turning A.On on unlocks A.Level only, and
			/// B.Level stays read-only.
			/// </summary>
			[DependencyMaster(OnId, true)]
			public bool On { get; set; }

			/// <summary>
			/// Level is read-only until On equals the bound value true.
			/// </summary>
			[DependencyBinding(OnId, true)]
			public int Level { get; set; } = 1;

			[PropertyIdentifier(MaxId)]
			public double Max { get; set; } = 2;

			/// <summary>
			/// In IdentifiersServeLocalSpinLimitsOnceCollected, one click on the up button leaves
			/// A.Value at 2, the Max of A, but raises B.Value from 2 to 3 because B has Max 5.
			/// </summary>
			[SpinButtonIncrement(1.0, 1.0, 0.0, MaxId, IsLocal = true)]
			public double Value { get; set; } = 2;
		}

		public class Parts
		{
			public const string ModeId = "6a000000-0000-4000-8000-000000000003";

			[Expanded(true)]
			public Part A { get; set; } = new Part();

			/// <summary>
			/// B starts with Max 5 so that the two parts differ in spin limit and identifier
			/// holder.
			/// </summary>
			[Expanded(true)]
			public Part B { get; set; } = new Part { Max = 5 };

			/// <summary>
			/// A global master: a change to Mode re-evaluates Depth and Note, both of which bind to
			/// Advanced.
			/// </summary>
			[DependencyMaster(ModeId, false)]
			public Mode Mode { get; set; }

			[DependencyBinding(ModeId, Mode.Advanced)]
			public int Depth { get; set; } = 2;

			/// <summary>
			/// Binds to another property by its name rather than by a Guid. Note in turn is the
			/// master of Remark, which is enabled only while Note is "m".
			/// </summary>
			[DependencyInvokeBinding("Mode", Mode.Advanced)]
			public string Note { get; set; } = "n";

			[DependencyInvokeBinding("Note", "m")]
			public string Remark { get; set; }
		}

		/// <summary>
		/// Implements both notification interfaces. On and State share the sync group "state",
		/// while Unsynced computes the same text without a group, so the grid is expected to
		/// re-read only State after a write to On.
		/// </summary>
		public class Watched : INotifyPropertyChanged, INotifyObjectChanged
		{
			private bool m_On;

			public event PropertyChangedEventHandler PropertyChanged;
			public event EventHandler ObjectChanged;

			[PropertySynchronization("state")]
			public bool On { get { return m_On; } set { m_On = value; } }

			[PropertySynchronization("state")]
			public string State { get { return m_On ? "on" : "off"; } }

			public string Unsynced { get { return m_On ? "on" : "off"; } }

			public string Name { get; set; } = "a";

			public int Size { get; set; } = 1;

			/// <summary>
			/// Names only Name in its event, so the grid is expected to re-read Name and leave Size
			/// as it was.
			/// </summary>
			public void Rename(string name)
			{
				Name = name;
				PropertyChanged(this, new PropertyChangedEventArgs("Name"));
			}

			/// <summary>
			/// ObjectChanged names no property, and the test expects Size to be read again after
			/// it.
			/// </summary>
			public void Resize(int size)
			{
				Size = size;
				ObjectChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Secret can be read only while CanRead returns Open. Name rejects any text longer than
		/// three characters and reports a message.
		/// </summary>
		public class Checked
		{
			public bool Open;

			[ValidatorGet("CanRead")]
			public int Secret { get; set; } = 7;

			[ValidatorSet("CheckName")]
			public string Name { get; set; } = "abc";

			public bool CanRead()
			{
				return Open;
			}

			/// <summary>
			/// "toolong" has seven characters and fails, while "xyz" and "ab" pass. errorString is
			/// set before every return.
			/// </summary>
			public bool CheckName(object value, out string errorString)
			{
				errorString = "At most three letters.";
				return ((string)value).Length <= 3;
			}
		}

		/// <summary>
		/// A struct with a checking setter. Machine.Gear returns a copy of it, so a write to Ratio
		/// only reaches the machine if the whole Gear is assigned back.
		/// </summary>
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public struct Gear
		{
			private int m_Ratio;

			public int Ratio
			{
				get { return m_Ratio; }
				set
				{
					if (value < 0)
						throw new ArgumentOutOfRangeException("value");
					m_Ratio = value;
				}
			}
		}

		/// <summary>
		/// Counts calls to its validator so a test can check that it ran exactly once for its
		/// object.
		/// </summary>
		public class Named
		{
			public int Checks;

			[ValidatorSet("CheckName")]
			public string Name { get; set; } = "abc";

			public bool CheckName(object value, out string errorString)
			{
				Checks++;
				errorString = null;
				return true;
			}
		}

		/// <summary>
		/// The setter raises ActiveStateChanged with the new value on every assignment, even when
		/// the value is unchanged.
		/// </summary>
		public class Machine : IActivatable
		{
			private bool m_IsActive = true;

			public event ActiveStateChangedEventHandler ActiveStateChanged;

			public bool IsActive
			{
				get { return m_IsActive; }
				set
				{
					m_IsActive = value;
					if (ActiveStateChanged != null)
						ActiveStateChanged(this, new ActiveStateChangedEventArgs(value));
				}
			}

			public bool Fast { get; set; }

			[Expanded(true)]
			public Gear Gear { get; set; }

			/// <summary>
			/// Speed throws on negative values, so tests can check that a failed write still ends
			/// the undo recording.
			/// </summary>
			private int m_Speed = 3;

			public int Speed
			{
				get { return m_Speed; }
				set
				{
					if (value < 0)
						throw new ArgumentOutOfRangeException("value");
					m_Speed = value;
				}
			}
		}

		/// <summary>
		/// Not IActivatable, which leaves the activation box mixed when Plain is selected together
		/// with a Machine.
		/// </summary>
		public class Plain
		{
			public int Speed { get; set; }
		}

		/// <summary>
		/// Records the calls and the Fast values of the machines at each.
		/// </summary>
		private class Recorder : IUndoStack
		{
			/// <summary>
			/// Each entry ends with one digit per machine, 1 when Fast is set, e.g. "start Change
			/// property value 00" then "stop 11". Machines must be assigned before the grid
			/// records, or Select runs on null.
			/// </summary>
			public readonly List<string> Calls = new List<string>();
			public Machine[] Machines;

			public void StartRecording(string description)
			{
				Calls.Add("start " + description + " " + string.Join("", Machines.Select(m => m.Fast ? "1" : "0")));
			}

			public void StopRecording()
			{
				Calls.Add("stop " + string.Join("", Machines.Select(m => m.Fast ? "1" : "0")));
			}
		}

		public class Tag
		{
			public string Text { get; set; } = "t";
		}

		/// <summary>
		/// A list whose Title adds an item and reports its Size changed.
		/// </summary>
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public class Tags : IPropertyGridBaseList, INotifyPropertyChanged
		{
			public readonly List<Tag> Items = new List<Tag> { new Tag() };
			private string m_Title = "a";

			public event PropertyChangedEventHandler PropertyChanged;

			[Browsable(false)]
			public Type ListItemType { get { return typeof(Tag); } }

			[Browsable(false)]
			public int Count { get { return Items.Count; } }

			public object Item(int index)
			{
				return Items[index];
			}

			public string Title
			{
				get { return m_Title; }
				set
				{
					m_Title = value;
					Items.Add(new Tag());
					PropertyChanged(this, new PropertyChangedEventArgs("Size"));
				}
			}

			public int Size { get { return Items.Count; } }
		}

		public class TagOwner
		{
			public Tags Tags { get; set; } = new Tags();
		}

		private readonly List<object> m_Values = new List<object>();

		/// <summary>
		/// Casts to ValueChangeEventArgs, so it may only be attached to holder events that pass
		/// that type.
		/// </summary>
		private void RecordValue(object sender, EventArgs e)
		{
			m_Values.Add(((ValueChangeEventArgs)e).Value);
		}

		/// <summary>
		/// Pre-order walk: each item is yielded before its children, and every expandable item is
		/// entered, including collapsed ones whose Childs may be empty.
		/// </summary>
		private static IEnumerable<GridBaseItem> Items(GridBaseExpandableItem parent)
		{
			foreach (GridBaseItem item in parent.Childs)
			{
				yield return item;
				GridBaseExpandableItem expandable = item as GridBaseExpandableItem;
				if (expandable != null)
				{
					foreach (GridBaseItem child in Items(expandable))
						yield return child;
				}
			}
		}

		/// <summary>
		/// The value cells of the named property, top to bottom.
		/// </summary>
		private static ValueItem[] Cells(TestHost host, string name)
		{
			// Only SimpleItem rows count. With several Parts a name such as "Level" yields A's
			// cell first, then B's.
			return Items(host.Core.RootItem).OfType<SimpleItem>().Select(i => i.ValueItem).Where(c => c.Property.Name == name).ToArray();
		}

		/// <summary>
		/// dx is measured from the cell's left edge. The default 8 is used for Boolean cells and 20
		/// for cells whose editor opens.
		/// </summary>
		private static void Click(TestHost host, ValueItem cell, int dx = 8)
		{
			host.Click(cell.Bounds.X + dx, cell.Bounds.Y + cell.Bounds.Height / 2);
		}

		private static void KeyDown(Control control, Keys key)
		{
			// OnKeyDown is protected, so it is called by reflection. DoEvents then lets queued
			// messages, such as a refreshed layout, run before the caller asserts.
			typeof(Control).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { new KeyEventArgs(key) });
			Application.DoEvents();
		}

		/// <summary>
		/// Opens the text editor of the cell, types the text and presses Enter.
		/// </summary>
		private static void TypeText(TestHost host, ValueItem cell, string text)
		{
			Click(host, cell, 20);
			// Single throws unless the open editor holds exactly one TextBox.
			TextBox box = cell.EditControl.Controls.OfType<TextBox>().Single();
			box.Text = text;
			KeyDown(box, Keys.D1);
			KeyDown(box, Keys.Return);
		}

		[Fact]
		public void DependentsFollowTheirMasterAtOnce()
		{
			// Note starts as null, so Remark, bound to "m", starts read-only along with the other
			// dependents.
			Parts parts = new Parts { Note = null };
			using (TestHost host = new TestHost(parts, 400, 400))
			{
				ValueItem[] on = Cells(host, "On");
				ValueItem[] level = Cells(host, "Level");
				ValueItem depth = Cells(host, "Depth")[0];
				ValueItem note = Cells(host, "Note")[0];
				Assert.True(level[0].Property.IsReadOnly && level[1].Property.IsReadOnly && depth.Property.IsReadOnly && note.Property.IsReadOnly);
				Assert.True(Cells(host, "Remark")[0].Property.IsReadOnly);
				int updates = 0;
				// Counts events on Depth. One event is expected when Mode changes, although Depth
				// keeps its value 2.
				depth.Property.PropertyValueChanged += delegate { updates++; };

				// A local Boolean master: only the level of the same part follows it.
				Click(host, on[0]);
				Assert.True(parts.A.On);
				Assert.False(level[0].Property.IsReadOnly);
				Assert.True(level[1].Property.IsReadOnly);
				Click(host, level[0], 20);
				Assert.NotNull(level[0].EditControl);
				// Closes the open editor. With true, as used below, the combo's selection is
				// written, which parts.Mode confirms.
				host.Core.RemoveControl(false);
				Click(host, level[1], 20);
				Assert.Null(level[1].EditControl);

				// A global enum master, and a binding to a property by name.
				ValueItem mode = Cells(host, "Mode")[0];
				Click(host, mode, 20);
				mode.EditControl.Controls.OfType<ComboBox>().Single().SelectedItem = "Advanced";
				host.Core.RemoveControl(true);
				Assert.Equal(Mode.Advanced, parts.Mode);
				Assert.Equal(1, updates);
				Assert.False(depth.Property.IsReadOnly);
				Assert.False(note.Property.IsReadOnly);
			}
		}

		[Fact]
		public void IdentifiersServeLocalSpinLimitsOnceCollected()
		{
			Parts parts = new Parts();
			using (TestHost host = new TestHost(parts, 400, 400))
			{
				foreach (ValueItem cell in Cells(host, "Value"))
				{
					// The point 10 pixels left of the right edge and 3 below the top hits the spin
					// up button. A stays at its Max of 2 while B rises to 3.
					host.Click(cell.Bounds.Right - 10, cell.Bounds.Y + 3);
					host.Core.RemoveControl(true);
				}
				Assert.Equal(2, parts.A.Value);
				Assert.Equal(3, parts.B.Value);

				// Lookups by Guid return the first holder, by objects the holder of those objects.
				ValueItem[] max = Cells(host, "Max");
				PropertyIdentifierCollector collector = host.Core.PropertyIdentifierCollector;
				Guid id = new Guid(Part.MaxId);
				// GetProperty returns the first holder with the Guid, which is A's Max.
				// GetLocalProperty returns the holder over the given objects. Mode's Guid belongs
				// to a dependency master, not an identifier, so it finds nothing.
				Assert.Same(max[0].Property, collector.GetProperty(id));
				Assert.Same(max[1].Property, collector.GetLocalProperty(id, new object[] { parts.B }));
				Assert.Null(collector.GetLocalProperty(id, new object[] { parts }));
				Assert.Null(collector.GetProperty(new Guid(Parts.ModeId)));

				// Rows built again over the same objects are equal and hash alike.
				SimpleItem row = Items(host.Core.RootItem).OfType<SimpleItem>().First();
				// Selecting the same object again builds new rows. HashSet.Contains needs both
				// GetHashCode and Equals to match the old row.
				host.Grid.SelectedObject = parts;
				Assert.Contains(Items(host.Core.RootItem).OfType<SimpleItem>().First(), new HashSet<GridBaseItem> { row });
			}
		}

		[Fact]
		public void SynchronizedPropertiesRefreshEachOther()
		{
			Watched watched = new Watched();
			using (TestHost host = new TestHost(watched, 400, 400))
			{
				BasePropertyHolder state = Cells(host, "State")[0].Property;
				BasePropertyHolder unsynced = Cells(host, "Unsynced")[0].Property;
				Assert.Equal("off", state.Value);
				Assert.Equal("off", unsynced.Value);
				// Only the write to On should be reported, once, with true, and State but not
				// Unsynced should follow it.
				Cells(host, "On")[0].Property.PropertyValueChanged += new EventHandler(RecordValue);
				Click(host, Cells(host, "On")[0]);
				Assert.Equal(new object[] { true }, m_Values);
				Assert.True(watched.On);
				Assert.Equal("on", state.Value);
				Assert.Equal("off", unsynced.Value);
			}
		}

		[Fact]
		public void ValidatorsHideValuesAndRefuseWrites()
		{
			Checked obj = new Checked();
			using (TestHost host = new TestHost(obj, 400, 300))
			{
				ValueItem secret = Cells(host, "Secret")[0];
				// With Open false the holder is invalid and read-only, and a click activates no
				// cell.
				Assert.False(secret.Property.IsValid);
				Assert.True(secret.Property.IsReadOnly);
				Click(host, secret, 20);
				Assert.Null(host.Core.CurrentActiveCell);
				obj.Open = true;
				host.Core.Refresh();
				Assert.Equal(7, secret.Property.Value);
				Assert.True(secret.Property.IsValid);
				Assert.False(secret.Property.IsReadOnly);

				ValueItem name = Cells(host, "Name")[0];
				int failed = 0;
				name.Property.SetValueFailedByValidator += delegate { failed++; };
				string message = null;
				// A rejected write shows a modal box whose message loop keeps this timer ticking.
				// Every 50 ms it looks for the modal form, reads the message from its private
				// string fields and closes it, which lets TypeText return.
				using (Timer timer = new Timer { Interval = 50 })
				{
					timer.Tick += delegate
					{
						Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal);
						if (box != null)
						{
							timer.Stop();
							message = box.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Select(f => f.GetValue(box) as string).FirstOrDefault(s => s == "At most three letters.");
							box.Close();
						}
					};
					timer.Start();
					TypeText(host, name, "toolong");
				}
				Assert.Equal("At most three letters.", message);
				Assert.Equal(1, failed);
				Assert.Equal("abc", obj.Name);
				// After the rejection the cell stays active, so the second TypeText edits the same
				// cell.
				Assert.Same(name, host.Core.CurrentActiveCell);
				TypeText(host, name, "xyz");
				Assert.Equal("xyz", obj.Name);
				Assert.Equal(1, failed);

				// Objects of different types each run their own validator, once.
				Named[] named = { new Named(), new Named() };
				// The three objects share one merged Name row. Writing "ab" is expected to run
				// each validator once, which Checks counts for named[1].
				host.Grid.SelectedObjects = new object[] { obj, named[0], named[1] };
				Cells(host, "Name")[0].Property.Value = "ab";
				Assert.Equal("ab", obj.Name);
				Assert.Equal("ab", named[1].Name);
				Assert.Equal(1, named[1].Checks);
			}
		}

		[Fact]
		public void NotifyingObjectsGetTheirValuesRead()
		{
			Watched watched = new Watched();
			using (TestHost host = new TestHost(watched, 400, 400))
			{
				BasePropertyHolder name = Cells(host, "Name")[0].Property;
				BasePropertyHolder size = Cells(host, "Size")[0].Property;
				Assert.Equal("a", name.Value);
				Assert.Equal(1, size.Value);
				watched.Rename("b");
				Assert.Equal("b", name.Value);
				Assert.Equal(1, size.Value);
				watched.Resize(2);
				Assert.Equal(2, size.Value);
			}
		}

		[Fact]
		public void ActivationMakesEverythingElseReadOnly()
		{
			Machine machine = new Machine();
			using (TestHost host = new TestHost(machine, 400, 300))
			{
				GridBaseItem activate = host.Core.RootItem.Childs[0];
				Assert.IsType<ActivatableItem>(activate);
				ValueItem speed = Cells(host, "Speed")[0];
				ValueItem isActive = Cells(host, "IsActive")[0];
				Assert.IsType<ActivationPropertyHolder>(isActive.Property);

				// The first root child is the activation box, and a click at 8 pixels into it
				// toggles IsActive. While inactive, every row except IsActive is read-only and
				// clicks on Fast change nothing.
				host.Click(activate.Bounds.X + 8, activate.Bounds.Y + 8);
				Assert.False(machine.IsActive);
				Assert.False(host.Core.IsActive);
				Assert.True(speed.Property.IsReadOnly);
				Assert.False(isActive.Property.IsReadOnly);
				Click(host, Cells(host, "Fast")[0]);
				Assert.False(machine.Fast);

				Click(host, isActive);
				Assert.True(machine.IsActive);
				Assert.True(host.Core.IsActive);
				Assert.False(speed.Property.IsReadOnly);

				// A read-only grid keeps the box from toggling, by mouse or by key.
				host.Core.SelectItem(activate);
				// With a read-only grid, neither the click nor Space toggles the box. Space works
				// again once the grid is writable.
				host.Grid.IsReadOnly = true;
				host.Click(activate.Bounds.X + 8, activate.Bounds.Y + 8);
				Assert.True(machine.IsActive);
				host.Key(Keys.Space);
				Assert.True(machine.IsActive);
				host.Grid.IsReadOnly = false;
				host.Key(Keys.Space);
				Assert.False(machine.IsActive);
			}
		}

		[Fact]
		public void MixedSelectionsActivateEveryActivatableObject()
		{
			Machine first = new Machine();
			Machine second = new Machine { IsActive = false };
			using (TestHost host = new TestHost(null, 400, 300))
			{
				// second starts inactive, so the grid starts inactive, and one click activates
				// both machines.
				host.Grid.SelectedObjects = new object[] { first, second };
				Assert.False(host.Core.IsActive);
				GridBaseItem activate = host.Core.RootItem.Childs[0];
				host.Click(activate.Bounds.X + 8, activate.Bounds.Y + 8);
				Assert.True(first.IsActive && second.IsActive && host.Core.IsActive);

				// An object that is not IActivatable leaves the box mixed; a click still works.
				host.Grid.SelectedObjects = new object[] { second, new Plain() };
				second.IsActive = false;
				activate = host.Core.RootItem.Childs[0];
				host.Click(activate.Bounds.X + 8, activate.Bounds.Y + 8);
				Assert.True(second.IsActive);
			}
		}

		[Fact]
		public void EachWriteIsRecordedAndReported()
		{
			Machine[] machines = { new Machine(), new Machine() };
			using (TestHost host = new TestHost(null, 400, 300))
			{
				host.Grid.SelectedObjects = machines;
				Recorder recorder = new Recorder { Machines = machines };
				host.Grid.UndoStack = recorder;
				host.Grid.UndoStackEnabled = true;
				List<string> changes = new List<string>();
				// Logs each write per component with its index in machines, so a single click on
				// Fast gives "Fast 0" then "Fast 1".
				host.Grid.PropertyValueChanged += (sender, e) => changes.Add(e.PropertyName + " " + Array.IndexOf(machines, e.Component));

				ValueItem fast = Cells(host, "Fast")[0];
				Click(host, fast);
				// One recording wraps both writes: Fast is 00 at start and 11 at stop.
				Assert.Equal(new[] { "start Change property value 00", "stop 11" }, recorder.Calls);
				Assert.Equal(new[] { "Fast 0", "Fast 1" }, changes);

				host.Grid.UndoStackEnabled = false;
				// With undo disabled the click toggles Fast back to false on both machines without
				// adding any Recorder call.
				Click(host, fast);
				Assert.False(machines[0].Fast);
				Assert.Equal(2, recorder.Calls.Count);
				Assert.Equal(4, changes.Count);

				// A setter that refuses the value still ends the recording and the lock.
				host.Grid.UndoStackEnabled = true;
				BasePropertyHolder speed = Cells(host, "Speed")[0].Property;
				try
				{
					// The setter throws and the exception escapes. The test still expects the
					// recording to stop (Fast is 00 by now) and PropertyGridValueChangeLock to be
					// cleared.
					speed.Value = -1;
				}
				catch (ArgumentOutOfRangeException)
				{
				}
				Assert.Equal("stop 00", recorder.Calls[recorder.Calls.Count - 1]);
				Assert.False(speed.PropertyGridValueChangeLock);

				// So does a struct member that refuses it; a written member reports its new value.
				BasePropertyHolder ratio = Cells(host, "Ratio")[0].Property;
				// No try block is needed here: the write returns, the recording stops and Ratio
				// stays 0.
				ratio.Value = -1;
				Assert.Equal("stop 00", recorder.Calls[recorder.Calls.Count - 1]);
				Assert.Equal(0, ratio.Value);
				ratio.PropertyValueChanged += new EventHandler(RecordValue);
				ratio.Value = 2;
				Assert.Equal(2, machines[1].Gear.Ratio);
				// After the write of 2 the handler must see the new value, not the old 0.
				Assert.DoesNotContain(0, m_Values);
			}
		}

		[Fact]
		public void TableRefreshWaitsForTheWriteToEnd()
		{
			TagOwner owner = new TagOwner();
			using (TestHost host = new TestHost(owner, 400, 400))
			{
				// The single table in the tree is the Tags list, which starts with one row.
				TablePropertyHolder table = Items(host.Core.RootItem).OfType<Table>().Single().Property;
				List<string> log = new List<string>();
				host.Grid.PropertyValueChanged += (sender, e) => log.Add(e.PropertyName);
				table.ListChanged += delegate { log.Add("list " + table.Rows.Count); };
				TypeText(host, Cells(host, "Title")[0], "b");
				Assert.Equal("b", owner.Tags.Title);
				// Typing "b" into Title adds a row. The grid's Title event is expected first and
				// the table's ListChanged with two rows after it, and the change counter ends back
				// at 0.
				Assert.Equal(new[] { "Title", "list 2" }, log);
				Assert.Equal(0, host.Core.PropertyChangeCounter);
			}
		}
	}
}
