// Stand-in for the maker's spin button library, written from this project's calls.
using System;
using System.Drawing;
using System.Globalization;
using torneTec.Visualization.Common;

namespace torneTec.Visualization.SpinButton
{
    /// <summary>
    /// Spin button over a double value within LowerBound and UpperBound. RangeMin is read as the
    /// small step and RangeMax as the large step (inferred from the increment info the callers
    /// put there: Min and Max of the increment).
    /// </summary>
    public class DoubleSpinButton : SpinButtonBase
    {
        public delegate void SpinButtonValueChangedEventHandler(DoubleSpinButton sender, double newValue);

        /// <summary>
        /// Gives the value a step starts from.
        /// </summary>
        public delegate double SpinButtonProcessIncrementDecrementEventHandler(SpinButtonItem item);

        public event SpinButtonValueChangedEventHandler ValueChanged;

        public event SpinButtonProcessIncrementDecrementEventHandler ProcessingIncrementDecrement;

        private double m_RangeMin = 1;
        private double m_RangeMax = 10;
        private double m_LowerBound = double.MinValue;
        private double m_UpperBound = double.MaxValue;
        private double m_Value = 0;
        private bool m_IsInvisible = false;

        public DoubleSpinButton(Rectangle rect, IParentWindow parent)
            : base(rect, parent)
        {
        }

        /// <summary>
        /// The small step.
        /// </summary>
        public double RangeMin
        {
            get { return m_RangeMin; }
            set { m_RangeMin = value; }
        }

        /// <summary>
        /// The large step.
        /// </summary>
        public double RangeMax
        {
            get { return m_RangeMax; }
            set { m_RangeMax = value; }
        }

        public double LowerBound
        {
            get { return m_LowerBound; }
            set { m_LowerBound = value; }
        }

        public double UpperBound
        {
            get { return m_UpperBound; }
            set { m_UpperBound = value; }
        }

        /// <summary>
        /// An invisible spin button is neither drawn nor pressed.
        /// </summary>
        public bool IsInvisible
        {
            get { return m_IsInvisible; }
            set { m_IsInvisible = value; }
        }

        /// <summary>
        /// Setting a different value raises ValueChanged.
        /// </summary>
        public double Value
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

        protected override bool IsHidden
        {
            get { return m_IsInvisible; }
        }

        /// <summary>
        /// Steps from the value ProcessingIncrementDecrement gives, else from Value, rounded to 15
        /// digits so that steps such as 0.1 add up without binary noise. ValueChanged is raised
        /// even when the result equals Value, as the base value may have differed.
        /// </summary>
        protected override void Step(SpinButtonItem item, bool largeStep)
        {
            double baseValue = m_Value;
            if (ProcessingIncrementDecrement != null)
            {
                baseValue = ProcessingIncrementDecrement(item);
            }
            double step = largeStep ? m_RangeMax : m_RangeMin;
            double newValue = item.IsUp ? baseValue + step : baseValue - step;
            double rounded;
            if (double.TryParse(newValue.ToString("G15", CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out rounded))
            {
                newValue = rounded;
            }
            m_Value = Math.Min(m_UpperBound, Math.Max(m_LowerBound, newValue));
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
