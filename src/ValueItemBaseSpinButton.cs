/*
 * Text value cell for numeric properties. It formats the value as binary, hex or default text,
 * depending on a DisplayFormatAttribute on the property, and appends the property's unit. The
 * format, unit and the value's TypeCode are captured when Property is assigned, so FormatText uses
 * the settings from the last assignment. Mouse presses are passed on to a spin-button edit control
 * in item-relative coordinates. The item itself serves as IParentWindow, forwarding capture,
 * cursor and invalidation to the grid.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using torneTec.Visualization.Common;

namespace torneTec.Visualization.PropertyGrid
{
    using System.Drawing;

    internal abstract class ValueItemBaseSpinButton : ValueItemText, IParentWindow
    {
        private DisplayFormat m_CustomDisplayFormat = DisplayFormat.Native;
        private string m_Unit = string.Empty;

        /// <summary>
        /// Used only to pick the binary conversion. It keeps its previous value when the property
        /// value is not IConvertible.
        /// </summary>
        private TypeCode m_TypeCode = TypeCode.Int32;

        public override Core Core
        {
            get
            {
                return base.Core;
            }
            set
            {
                // Core can be set only once; later assignments are ignored while a grid is
                // attached.
                if (this.Core == null)
                {
                    base.Core = value;
                }
            }
        }

        public override BasePropertyHolder Property
        {
            get
            {
                return base.Property;
            }
            set
            {
                base.Property = value;
                DisplayFormatAttribute attribute = value.Attributes[typeof(DisplayFormatAttribute)] as DisplayFormatAttribute;
                if (attribute != null)
                {
                    this.m_CustomDisplayFormat = attribute.Format;
                }
                else
                {
                    this.m_CustomDisplayFormat = DisplayFormat.Native;
                }
                this.m_Unit = value.UnitString;
                IConvertible convertible = base.Property.Value as IConvertible;
                if (convertible != null)
                {
                    this.m_TypeCode = convertible.GetTypeCode();
                }
            }
        }

        public override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (this.EditControl != null)
            {
                // Edit controls work in cell coordinates. For example, a click at (250, 60) in a
                // cell at (200, 48) becomes (50, 12).
                int X = e.Location.X - this.Bounds.X;
                int Y = e.Location.Y - this.Bounds.Y;
                // The double control is matched by exact type and the integer one with is, so
                // subclasses of the integer base also receive the press.
                if (this.EditControl.GetType() == typeof(DoubleSpinButtonEditControl))
                {
                    ((DoubleSpinButtonEditControl)EditControl).MouseIsDown(new MouseEventArgs(e.Button, e.Clicks, X, Y, e.Delta));
                }
                else
                	if (this.EditControl is IntegerSpinButtonBaseEditControl)
	                {
		                 ((IntegerSpinButtonBaseEditControl)EditControl).MouseIsDown(new MouseEventArgs(e.Button, e.Clicks, X, Y, e.Delta));
	                }
            }
            
        }

        protected override string FormatText()
        {
            string ret = string.Empty;
            if (this.Property.Value != null)
            {
                try
                {
                    switch (this.m_CustomDisplayFormat)
                    {
                        case DisplayFormat.Binary:
                            // Signed values are turned into the unsigned value with the same bit
                            // pattern by printing them in hex and parsing that back. For example,
                            // SByte -1 prints FF and becomes 255, and Int16 -1 prints FFFF and
                            // becomes 65535.
                            switch (this.m_TypeCode)
                            {
                                case TypeCode.Byte:
                                case TypeCode.UInt16:
                                case TypeCode.UInt32:
                                case TypeCode.UInt64:
                                    {
                                        ulong uInt = ulong.Parse(string.Format("{0:X}", this.Property.Value),
                                                                 NumberStyles.AllowHexSpecifier);
                                        ret = IntegerSpinButtonBaseEditControl.ConvertUIntToBinaryString(uInt);
                                    }
                                    break;
                                case TypeCode.SByte:
                                    {
                                        byte val = byte.Parse(string.Format("{0:X}", this.Property.Value),
                                                              NumberStyles.AllowHexSpecifier);
                                        ret = IntegerSpinButtonBaseEditControl.ConvertUIntToBinaryString(val);
                                    }
                                    break;
                                case TypeCode.Int16:
                                    {
                                        ushort val = ushort.Parse(string.Format("{0:X}", this.Property.Value),
                                                                 NumberStyles.AllowHexSpecifier);
                                        ret = IntegerSpinButtonBaseEditControl.ConvertUIntToBinaryString(val);
                                    }
                                    break;
                                case TypeCode.Int32:
                                    // Int32 is converted directly. For negative values
                                    // Convert.ToString gives the 32-bit two's complement form, so
                                    // -1 gives thirty-two ones.
                                    ret = Convert.ToString((int)this.Property.Value, 2);
                                    break;
                                case TypeCode.Int64:
                                    {
                                        ulong val = ulong.Parse(string.Format("{0:X}", this.Property.Value), NumberStyles.AllowHexSpecifier);
                                        ret = IntegerSpinButtonBaseEditControl.ConvertUIntToBinaryString(val);
                                    }
                                    break;
                            }
                            break;

                        case DisplayFormat.Hex:
                            // X2 pads to at least two digits: 10 gives 0x0A, and 4096 gives
                            // 0x1000.
                            ret = string.Format("0x{0:X2}", this.Property.Value);
                            break;

                        default:
                            ret = base.FormatText();
                            break;
                    }
                }
                catch
                {
                    // A format that does not fit the value, such as X on a double, throws, and the
                    // text falls back to ToString.
                    ret = this.Property.Value.ToString();
                }
            }

            // A StringFormat on the property takes precedence over every result computed above.
            if (!string.IsNullOrEmpty(Property.StringFormat))
            {
                try
                {
                    ret = string.Format(Property.StringFormat, Property.Value);
                }
                catch
                {
                    ret = this.Property.Value.ToString();
                }
            }

            if (!string.IsNullOrEmpty(m_Unit))
            {
                // For example, text 12 with unit mm gives "12 mm".
                return ret + " " + m_Unit;
            }
            return ret;
        }

        #region IParentWindow Members

        bool IParentWindow.Capture
        {
            get
            {
                return this.Core.Capture;
            }
            set
            {
                this.Core.Capture = value;
            }
        }

        Cursor IParentWindow.Cursor
        {
            get
            {
                return this.Core.Cursor;
            }
            set
            {
                this.Core.Cursor = value;
            }
        }

        void IParentWindow.Invalidate(Rectangle rect)
        {
            this.Core.Invalidate(rect);
        }

        Control IParentWindow.Parent
        {
            get { return this.Core; }
        }

        #endregion
    }
}
