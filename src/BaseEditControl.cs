/*
 * Abstract base for the WinForms controls that edit one property value in place. It holds the
 * owning Core and the property holder, and it holds a back-link to a ValueItem once that item
 * assigns it as its EditControl. Escape, Return and loss of focus are passed back to Core, which
 * removes the editor and repaints the grid. Subclasses supply focusing, resetting and clipboard
 * behaviour by overriding the virtual and abstract members.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace torneTec.Visualization.PropertyGrid 
{
	internal abstract partial class BaseEditControl : System.Windows.Forms.Control
	{
		private Core m_Core;
		private BasePropertyHolder m_propertyHolder;
		private ValueItem m_ValueItem = null;
		private bool m_IgnoreWriteValue = false;

		public bool EditableEditControl
		{
			get
			{
				// Free-text editing is offered only when all of these hold: the holder's converter
				// can turn strings into values and values back into strings, the property has a
				// setter, and it is not an enum. A missing holder or converter gives false through
				// short-circuiting rather than throwing.
				bool isEditable = (PropertyHolder != null &&
					PropertyHolder.Converter != null && 
					PropertyHolder.Converter.CanConvertFrom(typeof(string)) &&
					PropertyHolder.Converter.CanConvertTo(typeof(string)) &&
					PropertyHolder.HasSet && 
					!PropertyHolder.IsEnum);
				return(isEditable);
			}
		}

		public abstract bool EditControlHasFocus
		{
			get;
		}

		public BasePropertyHolder PropertyHolder
		{
			get
			{
				return(m_propertyHolder);
			}
			set
			{
				m_propertyHolder = value;
			}
		}

		public Core Core
		{
			get
			{
				return(m_Core);
			}
			set
			{
				m_Core = value;
			}
		}

		public bool IgnoreWriteValue
		{
			get
			{
				return(m_IgnoreWriteValue);
			}
			set
			{
				m_IgnoreWriteValue = value;
			}
		}
		//////////////////////////////////////////////////////////////////////////
		public BaseEditControl(Core parent, BasePropertyHolder propertyHolder) : base()
		{
			m_Core = parent;
			m_propertyHolder = propertyHolder;
		}

		//////////////////////////////////////////////////////////////////////////
		public virtual void ActivateEditControl()
		{

		}
		public virtual void FocusEditControlAtPosition(System.Drawing.Point point)
		{
			// The point is not used here; by default the editor simply takes focus.
			FocusedEditControl();
		}
		//////////////////////////////////////////////////////////////////////////
		public abstract void ResetValue();

		//////////////////////////////////////////////////////////////////////////
		public abstract void FocusedEditControl();

		//////////////////////////////////////////////////////////////////////////
		public virtual void WriteValue()
		{

		}

		//////////////////////////////////////////////////////////////////////////
		public virtual void ClearValue()
		{

		}

		//////////////////////////////////////////////////////////////////////////
		public virtual void SelectAll()
		{
		}
		//////////////////////////////////////////////////////////////////////////
		public virtual void CutAll()
		{
		}
		//////////////////////////////////////////////////////////////////////////
		public virtual void CopyAll()
		{
		}
		//////////////////////////////////////////////////////////////////////////
		public virtual void PasteAll()
		{
		}

		

		//////////////////////////////////////////////////////////////////////////
		internal ValueItem OwningValueItem
		{
			get
			{
				return(m_ValueItem);
			}
			set
			{
				m_ValueItem = value;
			}
		}

		//////////////////////////////////////////////////////////////////////////
		protected override void OnKeyDown(KeyEventArgs e) 
		{
			// Both keys are marked handled and ask Core to remove the editor, passing false for
			// Escape and true for Return, and then the grid is repainted. Other keys pass through
			// untouched.
			switch (e.KeyCode)
			{
				case Keys.Escape :
					e.Handled = true;
					Core.RemoveControl(false);
					Core.Invalidate();
					break;

				case Keys.Return:
					e.Handled = true;
					Core.RemoveControl(true);
					Core.Invalidate();
					break;
			}

		}

		//////////////////////////////////////////////////////////////////////////	
		protected override bool IsInputChar(char charCode)
		{
			// Returning true makes every character count as input for this control, so no
			// character is taken as a dialog mnemonic.
			return(true);
		}

		//////////////////////////////////////////////////////////////////////////
		/// <!doctext BaseEditControl_OnLostFocus>
		///		Calls only CellLostFocus() at the m_Core.
		/// <param name="e">
		///		ignored.
		/// </param>
		/// </!doctext>
		protected override void OnLostFocus(EventArgs e) 
		{
			// The base handler runs first, so LostFocus subscribers are notified before Core
			// reacts.
			base.OnLostFocus(e);
			Core.CellLostFocus();
		}

		
		//////////////////////////////////////////////////////////////////////////
		protected override void OnMouseEnter(EventArgs e)
		{
			// Core's cursor goes back to the default arrow whenever the pointer moves onto the
			// editor, whatever cursor the grid showed before.
			Core.Cursor = System.Windows.Forms.Cursors.Default;
			base.OnMouseEnter (e);
		}
	}
}
