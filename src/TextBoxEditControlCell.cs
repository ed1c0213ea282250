/*
 * TextBox used as an in-cell editor that announces pastes through TextPasted and keeps Ctrl+0 from
 * being treated as an input key.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

namespace torneTec.Visualization.PropertyGrid 
{
	[DesignTimeVisible(false)]
	public class TextBoxEditControlCell : System.Windows.Forms.TextBox 
	{
		// see http://msdn.microsoft.com/library/en-us/winui/winui/windowsuserinterface/windowing/windowmessages/aboutwindowmessages.asp
		private const int WM_PASTE = 0x302; 
		/// <summary>
		/// Raised after a WM_PASTE message has been processed.
		/// </summary>
		internal event System.EventHandler TextPasted;

		protected override bool IsInputKey(Keys keyData) 
		{
			// Returning false for Ctrl+0 sends that combination through normal key preprocessing
			// instead of letting the box take it as input.
			if (keyData ==	(Keys.D0 | Keys.Control)) 
			{
				return(false);
			}
			return(base.IsInputKey (keyData));
		}

		protected override void WndProc(ref Message m) 
		{
			// The base window procedure runs first, so TextPasted fires after the pasted text is
			// already in the box.
			base.WndProc (ref m);
			if (m.Msg == WM_PASTE && TextPasted != null) 
			{
				TextPasted(this, new System.EventArgs());
			}
		}
	}
}
