using System;
using System.Collections.Generic;

namespace torneTec.Visualization.PropertyGrid
{
    /// <summary>
    /// The choices of a holder as display strings: the member names of an enum property, or the
    /// standard values of any other property, and the mapping between value and display string.
    /// </summary>
    internal class EnumCollector
    {
        private readonly Type m_PropertyType;
        private readonly bool m_IsEnum;
        private readonly List<string> m_DisplayStrings = new List<string>();
        private readonly List<object> m_Values = new List<object>();

        /// <summary>
        /// Initializes a new instance of the <see cref="EnumCollector"/> class.
        /// </summary>
        /// <param name="holder">The holder whose choices are collected.</param>
        public EnumCollector(BasePropertyHolder holder)
        {
            m_PropertyType = holder.PropertyType;
            m_IsEnum = holder.IsEnum;
            if (m_IsEnum)
            {
                foreach (string name in Enum.GetNames(m_PropertyType))
                {
                    m_DisplayStrings.Add(name);
                    m_Values.Add(Enum.Parse(m_PropertyType, name));
                }
            }
            else if (holder.StandartValues != null)
            {
                foreach (object value in holder.StandartValues)
                {
                    m_DisplayStrings.Add(value != null ? value.ToString() : string.Empty);
                    m_Values.Add(value);
                }
            }
        }

        /// <summary>
        /// Gets the display strings, in declaration order.
        /// </summary>
        public IEnumerable<string> DisplayStrings
        {
            get { return m_DisplayStrings; }
        }

        /// <summary>
        /// Returns the display string of <paramref name="value"/>. The value may also be given as
        /// its string, as converters produce it. Null gives null.
        /// </summary>
        public string GetDisplayStringByValue(object value)
        {
            if (value == null)
                return null;

            int index = m_Values.IndexOf(value);
            if (index >= 0)
                return m_DisplayStrings[index];

            string text = value as string;
            if (text != null)
            {
                if (m_DisplayStrings.Contains(text))
                    return text;
                object parsed = GetValueByDisplayString(text);
                return parsed != null ? GetDisplayStringByValue(parsed) : text;
            }

            return value.ToString();
        }

        /// <summary>
        /// Returns the value shown as <paramref name="displayString"/>, or null if there is none.
        /// </summary>
        public object GetValueByDisplayString(string displayString)
        {
            if (displayString == null)
                return null;

            int index = m_DisplayStrings.IndexOf(displayString);
            if (index >= 0)
                return m_Values[index];

            return null;
        }
    }
}
