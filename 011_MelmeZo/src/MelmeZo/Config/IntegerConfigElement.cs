/*
 * Holds a whole-number setting with a MinValue to MaxValue range, 0 to 999 by default, which the
 * base Edit uses to build the list of choices.
 */
using System; 
using System.Xml.Serialization; 
using System.ComponentModel; 

namespace MelmeZo.Config
{ 	[Serializable()]
	[TypeConverter(typeof(ConfigElementConverter))]
	public class IntegerConfigElement : ConfigElementBase
	{ 		private int miMaxValue = 999;
		private int miMinValue = 0;
		public IntegerConfigElement()
		{
		}
		[DefaultValue(999)]
		public int MaxValue
		{
			get
			{
				return miMaxValue;
			}
			set
			{
				miMaxValue = value;
			}
		}
		[DefaultValue(0)]
		public int MinValue
		{
			get
			{
				return miMinValue;
			}
			set
			{
				miMinValue = value;
			}
		}
		public int Value
		{
			get
			{
				// Convert.ToInt32 turns an unset slot into 0.
				return Convert.ToInt32(mValue);
			}
			set
			{
				mValue = value;
			}
		}
		public override string ToString()
		{
			return Convert.ToInt32(mValue).ToString();
		}
	} 
} 
