using System;
using System.ComponentModel;
using torneTec.Visualization.Common;
using torneTec.Visualization.PropertyGrid;

namespace XGridDemo
{
	/// <summary>
	/// Simple values edited in place: text, numbers, predefined and standard values, action buttons.
	/// </summary>
	public partial class Sample
	{
		[Category("Editing"), Description("A time span, typed as text and read by its converter.")]
		public TimeSpan Delay { get; set; } = TimeSpan.FromSeconds(90);

		[Category("Editing"), Description("A byte shown in hex."), DisplayFormat(DisplayFormat.Hex), Unit("h")]
		public byte Flags { get; set; } = 0x2A;

		[Category("Editing"), Description("A mask shown in binary."), DisplayFormat(DisplayFormat.Binary)]
		public ushort Mask { get; set; } = 5;

		[Category("Editing"), Description("A volume kept within 0 to 100."), RangeCheck(0, 100, true, true), StringFormat("{0} %")]
		public int Volume { get; set; } = 40;

		[Category("Editing"), Description("The largest gain; when cleared, the spin buttons of Gain go grey."), PropertyIdentifier("6f1c2d3e-0000-4000-8000-000000000001")]
		public double? MaxGain { get; set; } = 2.0;

		[Category("Editing"), Description("A gain stepped by 0.1 up to MaxGain."), SpinButtonIncrement(0.1, 0.5, 0.0, "6f1c2d3e-0000-4000-8000-000000000001")]
		public double Gain { get; set; } = 1.0;

		[Category("Editing"), Description("A rate picked from predefined values."), PredefinedValues(50, 60, 100)]
		public int Rate { get; set; } = 60;

		[Category("Editing"), Description("A speed picked from the standard values of its converter."), TypeConverter(typeof(SpeedConverter))]
		public int Speed { get; set; } = 2;

		[Category("Editing"), Description("Switched on and off."), ActionButton(ActionButtonType.Switch, "Power")]
		public bool Power { get; set; }

		[Category("Editing"), Description("Triggered by a click."), ActionButton(ActionButtonType.Trigger, "Reset")]
		public bool Reset { get; set; }
	}

	/// <summary>
	/// Offers the speeds 1, 2, 4 and 8 as standard values.
	/// </summary>
	public class SpeedConverter : Int32Converter
	{
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			return new StandardValuesCollection(new int[] { 1, 2, 4, 8 });
		}
	}
}
