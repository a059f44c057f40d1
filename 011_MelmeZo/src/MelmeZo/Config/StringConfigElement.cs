/*
 * Holds a text setting plus the settings that steer its editing: editor type, search pattern,
 * allowed characters and maximum length. The base Edit passes Value, Editor and SearchPattern to
 * Editor.Show. Editor itself is ignored by XML and is saved by name through XMLEditor.
 */
using System; 
using System.Xml.Serialization; 
using System.ComponentModel; 

namespace MelmeZo.Config
{
	[Serializable()]
	[TypeConverter(typeof(ConfigElementConverter))]
	public class StringConfigElement : ConfigElementBase
	{
		private int miMaxLength = 250;
		private string mtAllowedChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZäöü0123456789\\/-_:";
		private Editor.TYP mEditor = MelmeZo.Config.Editor.TYP.KEYBOARD;
		/// <summary>
		/// Passed to Editor.Show, where only the FILE editor uses it.
		/// </summary>
		private string mtSearchPattern = "";
		public StringConfigElement()
		{
		}
		[XmlIgnore()]
		[DefaultValue(typeof(Editor.TYP), "KEYBOARD")]
		public Editor.TYP Editor
		{
			get
			{
				return mEditor;
			}
			set
			{
				mEditor = value;
			}
		}
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public string XMLEditor
		{
			get
			{
				return mEditor.ToString();
			}
			set
			{
				// Enum.Parse is case-sensitive here and throws on any name outside NONE, KEYBOARD,
				// DIR and FILE.
				mEditor = (Editor.TYP)Enum.Parse(typeof(Editor.TYP), value);
			}
		}
		[DefaultValue("ABCDEFGHIJKLMNOPQRSTUVWXYZäöü0123456789\\/-_:")]
		public string SearchPattern
		{
			get
			{
				return mtSearchPattern;
			}
			set
			{
				mtSearchPattern = value;
			}
		}
		[DefaultValue(250)]
		public int MaxLength
		{
			get
			{
				return miMaxLength;
			}
			set
			{
				miMaxLength = value;
			}
		}
		[DefaultValue("ABCDEFGHIJKLMNOPQRSTUVWXYZäöü0123456789\\/-_:")]
		[Description("Allowed Characters.")]
		public string AllowedChars
		{
			get
			{
				return mtAllowedChars;
			}
			set
			{
				mtAllowedChars = value;
			}
		}
		public string Value
		{
			get
			{
				// Convert.ToString makes an unset slot read as an empty string.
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
