// Stand-in for the maker's spin button library, written from this project's calls.
using System;
using System.Drawing;
using torneTec.Visualization.Common;

namespace torneTec.Visualization.SpinButton
{
    /// <summary>
    /// Spin button over a decimal value, stepping by 1 (10 for the large step) within MinValue and
    /// MaxValue, which default to the Int32 range.
    /// </summary>
    public class DecimalSpinButton : SpinButtonBase
    {
        public delegate void SpinButtonValueChangedEventHandler(DecimalSpinButton sender, decimal newValue);

        /// <summary>
        /// Gives the value a step starts from.
        /// </summary>
        public delegate decimal SpinButtonProcessIncrementDecrementEventHandler(SpinButtonItem item);

        public event SpinButtonValueChangedEventHandler ValueChanged;

        public event SpinButtonProcessIncrementDecrementEventHandler ProcessingIncrementDecrement;

        private decimal m_MinValue = int.MinValue;
        private decimal m_MaxValue = int.MaxValue;
        private decimal m_Value = 0;

        public DecimalSpinButton(Rectangle rect, IParentWindow parent)
            : base(rect, parent)
        {
        }

        public decimal MinValue
        {
            get { return m_MinValue; }
            set { m_MinValue = value; }
        }

        public decimal MaxValue
        {
            get { return m_MaxValue; }
            set { m_MaxValue = value; }
        }

        /// <summary>
        /// Setting a different value raises ValueChanged.
        /// </summary>
        public decimal Value
        {
            get { return m_Value; }
            set
            {
                if (value != m_Value)
                {
                    m_Value = value;
                    OnValueChanged();
                }
            }
        }

        /// <summary>
        /// Steps from the value ProcessingIncrementDecrement gives, else from Value. ValueChanged
        /// is raised even when the result equals Value, as the base value may have differed.
        /// </summary>
        protected override void Step(SpinButtonItem item, bool largeStep)
        {
            decimal baseValue = m_Value;
            if (ProcessingIncrementDecrement != null)
            {
                baseValue = ProcessingIncrementDecrement(item);
            }
            decimal step = largeStep ? 10m : 1m;
            decimal newValue = item.IsUp ? baseValue + step : baseValue - step;
            m_Value = Math.Min(m_MaxValue, Math.Max(m_MinValue, newValue));
            OnValueChanged();
        }

        private void OnValueChanged()
        {
            if (ValueChanged != null)
            {
                ValueChanged(this, m_Value);
            }
        }
    }
}
