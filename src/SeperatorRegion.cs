/*
 * Stores a table's column separator widths and turns separator moves into width changes and
 * notifications. Each anchor holds a width relative to the previous separator, so absolute
 * positions are running sums of anchors, as HitTest and SetSeperatorPosition compute them. Changes
 * go through SetSeperatorPositionRelative, which clamps the width, writes the anchor, records it
 * in the optional storage keyed by the table's list item type, and raises SeperatorChanged. The
 * start, end and optimal-size events are raised only by their explicit Fire calls.
 */
namespace torneTec.Visualization.PropertyGrid
{
	using System;
	using System.Collections;
	using System.Drawing;

	internal class SeperatorRegion : IEnumerable
	{
		/// <summary>
		/// Field behind the SperatorRegionStorage property; while it is null, no widths are
		/// recorded.
		/// </summary>
		public SperatorRegionStorage m_SperatorRegionStorage;

		/// <summary>
		/// Its length is fixed by the constructor. Indexes past it are ignored when setting, but
		/// reading one throws IndexOutOfRangeException.
		/// </summary>
		private readonly int[] m_SeperatorAnchors;

		/// <summary>
		/// The table.
		/// </summary>
		private readonly Table m_Table;

		/// <summary>
		/// This gets fired every time a sperator movement is finished.
		/// </summary>
		private EventHandler EndSeperatorMoveEvent;

		/// <summary>
		/// This gets fired when the optimal size is requested.
		/// </summary>
		private EventHandler OptimalSizeRequestedEvent;

		/// <summary>
		/// This gets fired every time a sperator has changed its position.
		/// </summary>
		private SperatorChangedEventHandler SeperatorChangedEvent;

		/// <summary>
		/// This gets fired every time a sperator movement is started.
		/// </summary>
		private EventHandler StartSeperatorMoveEvent;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="SeperatorRegion"/> class. 
		/// </summary>
		/// <param name="seperatorCount">The seperator count.</param>
		public SeperatorRegion(int seperatorCount, Table table)
		{
			this.m_SeperatorAnchors = new int[seperatorCount];
			this.m_Table = table;
		}

		/// <summary>
		/// Each event here adds and removes handlers with a compare-exchange loop that retries
		/// until the field still holds the delegate read before the swap, so concurrent
		/// subscriptions don't overwrite each other.
		/// </summary>
		public event EventHandler EndSeperatorMove
		{
			add
			{
				EventHandler handler = this.EndSeperatorMoveEvent;
				EventHandler assumed;

				do
				{
					assumed = handler;
					EventHandler combined = (EventHandler)Delegate.Combine(assumed, value);
					handler = System.Threading.Interlocked.CompareExchange(ref this.EndSeperatorMoveEvent, combined, assumed);
				} while (handler != assumed);
			}
			remove
			{
				EventHandler handler = this.EndSeperatorMoveEvent;
				EventHandler assumed;
				do
				{
					assumed = handler;
					EventHandler combined = (EventHandler)Delegate.Remove(assumed, value);
					handler = System.Threading.Interlocked.CompareExchange(ref this.EndSeperatorMoveEvent, combined, assumed);
				} while (handler != assumed);
			}
		}

		public event EventHandler OptimalSizeRequested
		{
			add
			{
				EventHandler handler = this.OptimalSizeRequestedEvent;
				EventHandler assumed;
				do
				{
					assumed = handler;
					EventHandler combined = (EventHandler)Delegate.Combine(assumed, value);
					handler = System.Threading.Interlocked.CompareExchange(ref this.OptimalSizeRequestedEvent, combined, assumed);
				} while (handler != assumed);
			}
			remove
			{
				EventHandler handler = this.OptimalSizeRequestedEvent;
				EventHandler assumed;
				do
				{
					assumed = handler;
					
					EventHandler combined = (EventHandler)Delegate.Remove(assumed, value);
					
					handler = System.Threading.Interlocked.CompareExchange(ref this.OptimalSizeRequestedEvent, combined, assumed);
				} while (handler!= assumed);
			}
		}

		public event SperatorChangedEventHandler SeperatorChanged
		{
			add
			{
				SperatorChangedEventHandler handler = this.SeperatorChangedEvent;
				SperatorChangedEventHandler assumed;
				do
				{
					assumed = handler;
					
					SperatorChangedEventHandler combined = (SperatorChangedEventHandler)Delegate.Combine(assumed, value);
					
					handler = System.Threading.Interlocked.CompareExchange(ref this.SeperatorChangedEvent, combined, assumed);
				} while (handler != assumed);
			}
			remove
			{
				SperatorChangedEventHandler handler = this.SeperatorChangedEvent;
				SperatorChangedEventHandler assumed;
				do
				{
					assumed = handler;
					
					SperatorChangedEventHandler combined = (SperatorChangedEventHandler)Delegate.Remove(assumed, value);
					
					handler = System.Threading.Interlocked.CompareExchange(ref this.SeperatorChangedEvent, combined, assumed);
				} while (handler != assumed);
			}
		}

		public event EventHandler StartSeperatorMove
		{
			add
			{
				EventHandler handler = this.StartSeperatorMoveEvent;
				EventHandler assumed;
				do
				{
					assumed = handler;
					EventHandler combined = (EventHandler)Delegate.Combine(assumed, value);
					handler = System.Threading.Interlocked.CompareExchange(ref this.StartSeperatorMoveEvent, combined, assumed);
				} while (handler != assumed);
			}
				
			remove
			{
				EventHandler handler = this.StartSeperatorMoveEvent;
				EventHandler assumed;
				do
				{
					assumed = handler;
					EventHandler combined = (EventHandler)Delegate.Remove(assumed, value);
					handler = System.Threading.Interlocked.CompareExchange(ref this.StartSeperatorMoveEvent, combined, assumed);
				} while (handler != assumed);
			}
		}

		/// <summary>
		/// Gets the anchors.
		/// </summary>
		/// <value>The anchors.</value>
		public int[] Anchors
		{
			get
			{
				return this.m_SeperatorAnchors;
			}
		}

		/// <summary>
		/// Gets the bounds.
		/// </summary>
		/// <value>The bounds.</value>
		public Rectangle Bounds
		{
			get
			{
				return this.m_Table.Bounds;
			}
		}

		/// <summary>
		/// Gets the seperator count.
		/// </summary>
		/// <value>The seperator count.</value>
		public int SeperatorCount
		{
			get
			{
				return this.m_SeperatorAnchors.Length;
			}
		}

		public SperatorRegionStorage SperatorRegionStorage
		{
			get
			{
				return this.m_SperatorRegionStorage;
			}
			set
			{
				this.m_SperatorRegionStorage = value;
			}
		}

		/// <summary>
		/// Gets the table.
		/// </summary>
		/// <value>The table.</value>
		public Table Table
		{
			get
			{
				return this.m_Table;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this <see cref="SeperatorRegion"/> is visible.
		/// </summary>
		/// <value><c>true</c> if visible; otherwise, <c>false</c>.</value>
		public bool Visible
		{
			get
			{
				return this.m_Table.Visible;
			}
		}

		public void FireEndSeperatorMove()
		{
			// Raised only when there are subscribers, with empty EventArgs.
			if (this.EndSeperatorMoveEvent != null)
			{
				this.EndSeperatorMoveEvent(this, new EventArgs());
			}
		}

		public void FireOptimalSizeRequested(int index)
		{
			// The index is not passed on; handlers receive empty EventArgs.
			if (this.OptimalSizeRequestedEvent != null)
			{
				this.OptimalSizeRequestedEvent(this, new EventArgs());
			}
		}

		public void FireStartSeperatorMove()
		{
			if (this.StartSeperatorMoveEvent != null)
			{
				this.StartSeperatorMoveEvent(this, new EventArgs());
			}
		}

		public IEnumerator GetEnumerator()
		{
			// Enumerates the stored relative widths, not absolute positions.
			return this.m_SeperatorAnchors.GetEnumerator();
		}

		/// <summary>
		/// Gets the seperator postion.
		/// </summary>
		/// <param name="index">The index.</param>
		public int GetSeperatorPosition(int index)
		{
			return this.m_SeperatorAnchors[index];
		}

		/// <summary>
		/// Hits the test.
		/// </summary>
		/// <param name="x">The x.</param>
		public int HitTest(int x)
		{
			// Adds up anchors from the table's left edge, subtracting the horizontal scroll offset
			// once from the second separator on, so only separator 0 ignores scrolling. A hit is
			// any x strictly within 4 pixels; the first match is returned, or -1 when none
			// matches. With table X 0, anchors [100, 80] and scroll 30, the separators sit at 100
			// and 150, so x 148 hits separator 1.
			int hit = -1;
			int offset = this.m_Table.Bounds.X;

			for (int count = 0; count < this.m_SeperatorAnchors.Length; count++)
			{
				if (count == 1)
				{
					offset -= this.m_Table.HorizontalScrollOffset;
				}
				offset += this.m_SeperatorAnchors[count];
				if (offset - 4 < x && offset + 4 > x)
				{
					hit = count;
					break;
				}
			}

			return hit;			
		}

		public void SetSeperatorPosition(int index, int position)
		{
			// Turns a position measured from the table's start into a relative width by
			// subtracting all preceding anchors; with anchors [100, 80], SetSeperatorPosition(1,
			// 200) stores 100.
			int precedingWidths = 0;

			for (int count =  index - 1; count >= 0; count--)
			{
				precedingWidths += this.GetSeperatorPosition(count);
			}

			this.SetSeperatorPositionRelative(index, position - precedingWidths);
		}

		public void SetSeperatorPositionRelative(int index, int position)
		{

			// The stored relative width is never less than 16.
			if (position < 16)
			{
				// A width of 5 is stored as 16.
				position = 16;
			}

			// Any open edit control is removed before the width changes, even when the index is
			// out of range.
			this.Table.RemoveControl(true);

			// An index at or past the anchor count changes nothing and raises no event.
			if (this.m_SeperatorAnchors.Length > index)
			{
				int oldPos = this.m_SeperatorAnchors[index];
				this.m_SeperatorAnchors[index] = position;

				if (this.SperatorRegionStorage != null)
				{
					this.SperatorRegionStorage.SetInfo(
						this.Table.Property.ListItemType,
						index,
						this.m_SeperatorAnchors[index]);
				}

				if (this.SeperatorChangedEvent != null)
				{
					// The event args carry the index, the stored (clamped) width and the previous
					// width.
					this.SeperatorChangedEvent(this, new SperatorChangedEventArgs(index, this.m_SeperatorAnchors[index], oldPos));
				}
			}
		}
	}
}
