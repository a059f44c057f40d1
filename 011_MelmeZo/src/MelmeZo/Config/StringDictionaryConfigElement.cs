/*
 * Holds a setting made of key/value string pairs, stored as a ValueItem array in the shared slot.
 * Separate editor types and search patterns for keys and values, plus CanInsert, are handed by the
 * base Edit to the dictionary dialog. The editor types are saved to XML by name through
 * XMLNameEditor and XMLValueEditor.
 */
using System; 
using System.Collections.Generic; 
using System.Xml.Serialization; 
using System.ComponentModel; 

namespace MelmeZo.Config
{ 	[Serializable()]
	[TypeConverter(typeof(ConfigElementConverter))]
	public class StringDictionaryConfigElement : ConfigElementBase
	{ 		private string mtAllowedChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZäöü0123456789\\/-_:";
		private Editor.TYP mValueEditor = Editor.TYP.KEYBOARD;
		private Editor.TYP mNameEditor = Editor.TYP.KEYBOARD;
		private bool mfCanInsert = true;
		private string mtValueSearchPattern = "*.*";
		private string mtNameSearchPattern = "*.*";
		public StringDictionaryConfigElement()
		{
		}
		public bool CanInsert
		{
			get
			{
				return mfCanInsert;
			}
			set
			{
				mfCanInsert = value;
			}
		}
		public string NameSearchPattern
		{
			get
			{
				return mtNameSearchPattern;
			}
			set
			{
				mtNameSearchPattern = value;
			}
		}
		public string ValueSearchPattern
		{
			get
			{
				return mtValueSearchPattern;
			}
			set
			{
				mtValueSearchPattern = value;
			}
		}
		[XmlIgnore()]
		public Editor.TYP ValueEditor
		{
			get
			{
				return mValueEditor;
			}
			set
			{
				mValueEditor = value;
			}
		}
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public string XMLValueEditor
		{
			get
			{
				return mValueEditor.ToString();
			}
			set
			{
				// Throws on any name that is not an Editor.TYP member.
				mValueEditor = (Editor.TYP)Enum.Parse(typeof(Editor.TYP), value);
			}
		}
		[XmlIgnore()]
		public Editor.TYP NameEditor
		{
			get
			{
				return mNameEditor;
			}
			set
			{
				mNameEditor = value;
			}
		}
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public string XMLNameEditor
		{
			get
			{
				return mNameEditor.ToString();
			}
			set
			{
				mNameEditor = (Editor.TYP)Enum.Parse(typeof(Editor.TYP), value);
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
		/// <summary>
		/// Content visibility makes the designer serializer write the array's items rather than the
		/// property itself.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ValueItem[] Value
		{
			get
			{
				// An unset slot reads as null; the cast returns the stored array itself, so
				// callers share it.
				return (ValueItem[])mValue;
			}
			set
			{
				mValue = value;
			}
		}
		public override string ToString()
		{
			return "Dictionary";
		}
		/// <summary>
		/// An empty array is treated like null, so a dictionary with no pairs is left out of
		/// serialized output.
		/// </summary>
		public override bool ShouldSerializeValue()
		{
			return ((mValue != null) && (Value.Length > 0));
		}
		/// <summary>
		/// Public fields and a parameterless constructor let XmlSerializer write and read each
		/// pair; ToString returns only the key.
		/// </summary>
		[Serializable()]
		public class ValueItem
		{
			public string Key;
			public string Value;
			public ValueItem()
			{
			}
			public ValueItem(string key, string value)
			{
				Key = key;
				Value = value;
			}
			public override string ToString()
			{
				return Key;
			}
		}
	} 
} 
