/*
 * Holds a list of strings as a string array in the shared slot, with an editor type and a search
 * pattern that the base Edit passes to the list dialog. The editor type is ignored by XML and is
 * saved by name through XMLEditor.
 */
using System; 
using System.Collections.Generic; 
using System.Xml.Serialization; 
using System.ComponentModel; 

namespace MelmeZo.Config
{ 	[Serializable()]
	[TypeConverter(typeof(ConfigElementConverter))]
	public class StringListConfigElement : ConfigElementBase
	{ 		private string mtAllowedChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZäöü0123456789\\/-_:";
		private Editor.TYP mEditor = MelmeZo.Config.Editor.TYP.KEYBOARD;
		/// <summary>
		/// Unlike StringConfigElement, the pattern here starts as "*.*".
		/// </summary>
		private string mtSearchPattern = "*.*";
		public StringListConfigElement()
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
				mEditor = (Editor.TYP)Enum.Parse(typeof(Editor.TYP), value);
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
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public string[] Value
		{
			get
			{
				// Null while unset; the base Value also gives null for this type.
				return (string[])mValue;
			}
			set
			{
				mValue = value;
			}
		}
		public override bool ShouldSerializeValue()
		{
			// Skips serializing an empty array as well as null.
			return ((mValue != null) && (Value.Length > 0));
		}
		public override string ToString()
		{
			return "List";
		}
	} 
} 
