// Stand-in for the maker's spin button library, written from this project's calls.
using System.Drawing;
using torneTec.Visualization.Common;

namespace torneTec.Visualization.SpinButton
{
    /// <summary>
    /// Spin button drawn in a cell only for show: the cell hands presses to its edit control, so
    /// this one has no value and a step does nothing.
    /// </summary>
    public class IntegerSpinButton : SpinButtonBase
    {
        public IntegerSpinButton(Rectangle rect, IParentWindow parent)
            : base(rect, parent)
        {
        }

        protected override void Step(SpinButtonItem item, bool largeStep)
        {
        }
    }
}
