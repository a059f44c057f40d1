/*
 * Holds a yes/no setting in the shared value slot, starting at false, and shows it as the Language
 * text for "True" or "False".
 */
using System; 
using System.Text; 
using System.Xml.Serialization; 
using System.ComponentModel; 

namespace MelmeZo.Config
{ 	[Serializable()]
	[TypeConverter(typeof(ConfigElementConverter))]
	public class BooleanConfigElement : ConfigElementBase
	{ 		public BooleanConfigElement()
		{
			mValue = false;
		}
		[DefaultValue(false)]
		public bool Value
		{
			get
			{
				return Convert.ToBoolean(mValue);
			}
			set
			{
				mValue = value;
			}
		}
		public override string ToString()
		{
			// Convert.ToBoolean turns an unset slot into false.
			if (Convert.ToBoolean(mValue))
			{
				return Language.GetString("True");
			}
			else
			{
				return Language.GetString("False");
			}
		}
	} 
} 
