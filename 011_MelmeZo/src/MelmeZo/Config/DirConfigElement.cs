/*
 * Holds a directory path as text in the shared slot; Convert.ToString makes an unset slot read and
 * display as an empty string.
 */
using System; 
using System.Xml.Serialization; 
using System.ComponentModel; 
using MelmeZo; 

namespace MelmeZo.Config
{ 	[Serializable()]
	[TypeConverter(typeof(ConfigElementConverter))]
	public class DirConfigElement : ConfigElementBase
	{ 		public DirConfigElement()
		{
		}
		public string Value
		{
			get
			{
				return Convert.ToString(mValue);
			}
			set
			{
				mValue = value;
			}
		}
		public override string ToString()
		{
			return Convert.ToString(mValue);
		}
	} 
} 
