// Stand-in for the maker's visualization library, written from this project's calls.
using System.Drawing;
using System.Windows.Forms;

namespace torneTec.Visualization.Common
{
    /// <summary>
    /// The control a windowless part (a spin button) is drawn on.
    /// </summary>
    public interface IParentWindow
    {
        bool Capture { get; set; }

        Cursor Cursor { get; set; }

        /// <summary>
        /// Repaints rect, in the coordinates the part is drawn in.
        /// </summary>
        void Invalidate(Rectangle rect);

        Control Parent { get; }
    }
}
