namespace torneTec.Visualization.PropertyGrid
{
	/// <summary>
	/// An edit control that handles copy, cut and paste.
	/// </summary>
	public interface IGridCellEditingControlCopyPasteProvider
	{
		/// <summary>
		/// Copies the whole value to the clipboard.
		/// </summary>
		void CopyAll();

		/// <summary>
		/// Cuts the whole value to the clipboard.
		/// </summary>
		void CutAll();

		/// <summary>
		/// Pastes the clipboard text.
		/// </summary>
		void Paste();
	}
}
