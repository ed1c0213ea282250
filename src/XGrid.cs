/*
 * A user control that puts a fill-docked Core above a bottom-docked footer panel and passes the
 * object selection on to Core. SelectedObject and SelectedObjects both store an array in Core, and
 * both setters turn null into an empty array. The footer texts are kept here and drawn in
 * Footer_Paint; each text setter invalidates the footer so that it repaints. FireHelpRequest and
 * OnPropertyValueChanged raise their events only when a handler is attached.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using torneTec.Common.UndoService;

namespace torneTec.Visualization.PropertyGrid
{
	/// <summary>
	/// The property grid control. It hosts the drawing surface (Core) and a footer that shows the
	/// display name and description of the selected row; expand states and column widths are kept
	/// across selections.
	/// </summary>
	public class XGrid : UserControl
	{
		private Core m_Core;
		private Panel m_Footer;
		private string m_FooterHeaderText = String.Empty;
		private string m_FooterText = String.Empty;
		private bool m_IsReadOnly;
		private Color m_TableCellBackgroundColor = SystemColors.Window;
		private Pen m_TableBorderPen = SystemPens.ControlDark;
		private TypeFactory m_TypeFactory = new TypeFactory();
		private ExpandStateProvider m_ExpandStateProvider = new ExpandStateProvider();
		private SperatorRegionStorage m_SeperatorRegionStorage = new SperatorRegionStorage();

		public event PropertyValueChangedHandler PropertyValueChanged;
		public event EventHandler<HelpRequestEventArgs> HelpRequest;

		public XGrid()
		{
			m_Footer = new Panel();
			m_Footer.Dock = DockStyle.Bottom;
			m_Footer.Height = 48;
			m_Footer.Paint += new PaintEventHandler(Footer_Paint);
			m_Core = new Core(this);
			m_Core.Dock = DockStyle.Fill;
			// Core is added before the footer because WinForms docks the last-added control first,
			// so the footer takes its 48 pixels at the bottom and Core fills what remains.
			this.Controls.Add(m_Core);
			this.Controls.Add(m_Footer);
		}

		#region Properties

		public object SelectedObject
		{
			get
			{
				// When several objects are selected, only the first is returned; an empty
				// selection gives null.
				return (m_Core.SelectedObjects.Length > 0) ? m_Core.SelectedObjects[0] : null;
			}
			set
			{
				// A single object is wrapped in a one-element array, so the single and multiple
				// selection paths end in the same Core setter.
				this.SelectedObjects = (value == null) ? new object[0] : new object[] { value };
			}
		}

		public object[] SelectedObjects
		{
			get { return m_Core.SelectedObjects; }
			set { m_Core.SelectedObjects = value ?? new object[0]; }
		}

		public IUndoStack UndoStack { get; set; }

		public bool UndoStackEnabled { get; set; }

		public bool IsReadOnly
		{
			get { return m_IsReadOnly; }
			set { m_IsReadOnly = value; }
		}

		public string FooterHeaderText
		{
			get { return m_FooterHeaderText; }
			set
			{
				m_FooterHeaderText = value ?? String.Empty;
				m_Footer.Invalidate();
			}
		}

		public string FooterText
		{
			get { return m_FooterText; }
			set
			{
				m_FooterText = value ?? String.Empty;
				m_Footer.Invalidate();
			}
		}

		public Color TableCellBackgroundColor
		{
			get { return m_TableCellBackgroundColor; }
			set { m_TableCellBackgroundColor = value; }
		}

		public Pen TableBorderPen
		{
			get { return m_TableBorderPen; }
			set { m_TableBorderPen = value; }
		}

		public ExpandStateProvider ExpandStateProvider
		{
			get { return m_ExpandStateProvider; }
		}

		public SperatorRegionStorage SeperatorRegionStorage
		{
			get { return m_SeperatorRegionStorage; }
		}

		internal TypeFactory TypeFactory
		{
			get { return m_TypeFactory; }
		}

		#endregion

		#region Methods

		public void FireHelpRequest(int helpID)
		{
			if (HelpRequest != null)
			{
				HelpRequest(this, new HelpRequestEventArgs(helpID));
			}
		}

		public Form CreateExternalPropertyGrid()
		{
			return new ExternalPropertyGridControl();
		}

		internal void OnPropertyValueChanged(object component, string propertyName)
		{
			if (PropertyValueChanged != null)
			{
				PropertyValueChanged(this, new PropertyValueChangedEventArgs(component, propertyName));
			}
		}

		private void Footer_Paint(object sender, PaintEventArgs e)
		{
			Rectangle r = m_Footer.ClientRectangle;
			// Leaves a 3-pixel margin on every side of the footer.
			r.Inflate(-3, -3);
			using (Font bold = new Font(this.Font, FontStyle.Bold))
			{
				int headerHeight = bold.Height;
				// The header is clipped to one bold line, and EndEllipsis cuts long text with an
				// ellipsis.
				TextRenderer.DrawText(e.Graphics, m_FooterHeaderText, bold, new Rectangle(r.X, r.Y, r.Width, headerHeight), this.ForeColor, TextFormatFlags.EndEllipsis);
				// The description starts 2 pixels below the header; with a 48-pixel footer the
				// inner height is 42, so a 15-pixel header leaves 42 - 15 - 2 = 25 pixels for
				// wrapped text.
				Rectangle textBounds = new Rectangle(r.X, r.Y + headerHeight + 2, r.Width, r.Height - headerHeight - 2);
				TextRenderer.DrawText(e.Graphics, m_FooterText, this.Font, textBounds, this.ForeColor, TextFormatFlags.WordBreak | TextFormatFlags.EndEllipsis);
			}
		}

		#endregion
	}
}
