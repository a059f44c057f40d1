/*
 * Base for every typed setting: each subclass keeps its value in the shared mValue slot and hides
 * Value with a typed property. This class adds the key, name and editable flag, object-typed
 * fallbacks for unset values, copying between elements, and a type switch that opens the right
 * editing UI. XmlInclude lists the subclasses so XmlSerializer can read and write them through
 * this base type. Value, XMLValue and Edit compare exact runtime types with GetType, so a further
 * subclass of any listed type matches no branch.
 */
using System; 
using System.Collections.Generic; 
using System.Xml.Serialization; 
using System.ComponentModel; 
using System.Windows.Forms; 
using System.Drawing; 

namespace MelmeZo.Config
{ 	[Serializable()]
	[XmlInclude(typeof(DirConfigElement))]
	[XmlInclude(typeof(IntegerConfigElement))]
	[XmlInclude(typeof(StringConfigElement))]
	[XmlInclude(typeof(ColorConfigElement))]
	[XmlInclude(typeof(ComboBoxConfigElement))]
	[XmlInclude(typeof(FontConfigElement))]
	[XmlInclude(typeof(BooleanConfigElement))]
	[XmlInclude(typeof(ImageConfigElement))]
	[XmlInclude(typeof(StringListConfigElement))]
	[XmlInclude(typeof(StringDictionaryConfigElement))]
	public abstract class ConfigElementBase
	{ 		private string mtKey = "";
		private string mtName = "";
		private bool mfEditable = false;
		/// <summary>
		/// The one value store shared by all subclasses; each typed Value property casts or
		/// converts it.
		/// </summary>
		protected object mValue;
		public ConfigElementBase()
		{
			// Name still holds its field initializer here, so Key starts as that value
			// upper-cased, and both change only through their setters.
			mtKey = this.Name.ToUpper();
			mtName = this.Name;
		}
		
		/// <summary>
		/// Copies e's settings into this element: first Editable, then the fields of e's own type,
		/// then the value. Each branch casts this to e's type, so this must be the same subtype as
		/// e or the cast throws InvalidCastException. Types with no extra settings have empty
		/// branches.
		/// </summary>
		public void UpdateElement(ConfigElementBase e)
		{
			this.Editable = e.Editable;
			if (e is IntegerConfigElement)
			{
				((IntegerConfigElement)this).MaxValue = ((IntegerConfigElement)e).MaxValue;
				((IntegerConfigElement)this).MinValue = ((IntegerConfigElement)e).MinValue;
			}
			else if (e is StringConfigElement)
			{
				((StringConfigElement)this).AllowedChars = ((StringConfigElement)e).AllowedChars;
				((StringConfigElement)this).Editor = ((StringConfigElement)e).Editor;
				((StringConfigElement)this).SearchPattern = ((StringConfigElement)e).SearchPattern;
				((StringConfigElement)this).MaxLength = ((StringConfigElement)e).MaxLength;
			}
			else if (e is BooleanConfigElement)
			{
			}
			else if (e is ComboBoxConfigElement)
			{
				((ComboBoxConfigElement)this).List = ((ComboBoxConfigElement)e).List;
			}
			else if (e is FontConfigElement)
			{
			}
			else if (e is DirConfigElement)
			{
			}
			else if (e is ImageConfigElement)
			{
			}
			else if (e is StringListConfigElement)
			{
				((StringListConfigElement)this).AllowedChars = ((StringListConfigElement)e).AllowedChars;
				((StringListConfigElement)this).Editor = ((StringListConfigElement)e).Editor;
				((StringListConfigElement)this).SearchPattern = ((StringListConfigElement)e).SearchPattern;
			}
			else if (e is StringDictionaryConfigElement)
			{
				((StringDictionaryConfigElement)this).AllowedChars = ((StringDictionaryConfigElement)e).AllowedChars;
				((StringDictionaryConfigElement)this).ValueEditor = ((StringDictionaryConfigElement)e).ValueEditor;
				((StringDictionaryConfigElement)this).NameEditor = ((StringDictionaryConfigElement)e).NameEditor;
				((StringDictionaryConfigElement)this).ValueSearchPattern = ((StringDictionaryConfigElement)e).ValueSearchPattern;
				((StringDictionaryConfigElement)this).NameSearchPattern = ((StringDictionaryConfigElement)e).NameSearchPattern;
				((StringDictionaryConfigElement)this).CanInsert = ((StringDictionaryConfigElement)e).CanInsert;
			}
			else if (e is ColorConfigElement)
			{
			}
			// This uses the object-typed Value, so an unset e yields its type default; for
			// example, an unset font copies in a new Arial 20 Bold Font rather than null.
			this.Value = e.Value;
		}
		[DefaultValue("")]
		public string Key
		{
			get
			{
				return mtKey;
			}
			set
			{
				mtKey = value;
			}
		}
		[DefaultValue("")]
		public string Name
		{
			get
			{
				return mtName;
			}
			set
			{
				mtName = value;
			}
		}
		[DefaultValue(false)]
		public virtual bool Editable
		{
			get
			{
				return mfEditable;
			}
			set
			{
				mfEditable = value;
			}
		}
		/// <summary>
		/// Object form of the value for persistence: null becomes a per-type placeholder, and a set
		/// color or font becomes its subclass's XmlValue text.
		/// </summary>
		[XmlIgnore()]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object XMLValue
		{
			get
			{
				if (mValue == null)
				{
					if (this.GetType() == typeof(StringConfigElement))
					{
						return "";
					}
					if (this.GetType() == typeof(IntegerConfigElement))
					{
						return 0;
					}
					if (this.GetType() == typeof(BooleanConfigElement))
					{
						return false;
					}
					if (this.GetType() == typeof(ComboBoxConfigElement))
					{
						return "";
					}
					if (this.GetType() == typeof(ColorConfigElement))
					{
						return "";
					}
					if (this.GetType() == typeof(FontConfigElement))
					{
						return "";
					}
					if (this.GetType() == typeof(DirConfigElement))
					{
						return "";
					}
					if (this.GetType() == typeof(ImageConfigElement))
					{
						return null;
					}
					if (this.GetType() == typeof(StringListConfigElement))
					{
						return null;
					}
					if (this.GetType() == typeof(StringDictionaryConfigElement))
					{
						return null;
					}
				}
				else
				{
					// Only the color and font types need a text form here; other set values are
					// returned as stored.
					if (this.GetType() == typeof(ColorConfigElement))
					{
						return ((ColorConfigElement)this).XmlValue;
					}
					if (this.GetType() == typeof(FontConfigElement))
					{
						return ((FontConfigElement)this).XmlValue;
					}
				}
				return mValue;
			}
			set
			{
				mValue = value;
			}
		}
		/// <summary>
		/// Object-typed view used by UpdateElement; when unset it returns a per-type default, so
		/// only the slot itself tells whether a value was stored.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[XmlIgnore()]
		public object Value
		{
			get
			{
				if (mValue == null)
				{
					if (this.GetType() == typeof(StringConfigElement))
					{
						return "";
					}
					if (this.GetType() == typeof(IntegerConfigElement))
					{
						return 0;
					}
					if (this.GetType() == typeof(BooleanConfigElement))
					{
						return false;
					}
					if (this.GetType() == typeof(ComboBoxConfigElement))
					{
						return "";
					}
					if (this.GetType() == typeof(DirConfigElement))
					{
						return "";
					}
					if (this.GetType() == typeof(ColorConfigElement))
					{
						return Color.Empty;
					}
					if (this.GetType() == typeof(ImageConfigElement))
					{
						return null;
					}
					// A new Font is created on each read while the slot is unset, so two reads
					// give different instances.
					if (this.GetType() == typeof(FontConfigElement))
					{
						return new Font("Arial", 20, FontStyle.Bold);
					}
					if (this.GetType() == typeof(StringListConfigElement))
					{
						return null;
					}
					if (this.GetType() == typeof(StringDictionaryConfigElement))
					{
						return null;
					}
				}
				return mValue;
			}
			set
			{
				mValue = value;
			}
		}
		public abstract override string ToString();
		/// <summary>
		/// Serializers that follow the ShouldSerialize naming pattern skip Value while the slot is
		/// null; the list and dictionary types also skip empty arrays.
		/// </summary>
		public virtual bool ShouldSerializeValue()
		{
			return !(mValue == null);
		}
		/// <summary>
		/// Opens the UI that suits the exact runtime type and stores its result as the new value;
		/// it returns false in every case.
		/// </summary>
		public bool Edit()
		{
			if (this.GetType() == typeof(StringConfigElement))
			{
				StringConfigElement cfg = (StringConfigElement)this;
				cfg.Value = Editor.Show(cfg.Value, cfg.Editor, cfg.SearchPattern);
			}
			else if (this.GetType() == typeof(ComboBoxConfigElement))
			{
				ComboBoxConfigElement cfg = (ComboBoxConfigElement)this;
				cfg.Value = Forms.ContextMenu.Show(cfg.List, cfg.Value);
			}
			else if (this.GetType() == typeof(BooleanConfigElement))
			{
				BooleanConfigElement cfg = (BooleanConfigElement)this;
				string currentValue = "False";
				if (cfg.Value == true)
				{
					currentValue = "True";
				}
				// The menu gets the current value preselected as text; any answer other than
				// "True" stores false.
				cfg.Value = Forms.ContextMenu.Show(new string[]{"True", "False"}, currentValue) == "True";
			}
			else if (this.GetType() == typeof(IntegerConfigElement))
			{
				IntegerConfigElement cfg = (IntegerConfigElement)this;
				List<string> array = new List<string>();
				// Offers every integer from MinValue to MaxValue as a choice; with the defaults 0
				// and 999 that is 1000 entries, and a MinValue above MaxValue gives an empty list.
				for (int i = cfg.MinValue; i <= cfg.MaxValue; i++)
				{
					array.Add(i.ToString());
				}
				cfg.Value = Convert.ToInt32(Forms.ContextMenu.Show(array.ToArray(), cfg.Value.ToString()));
			}
			else if (this.GetType() == typeof(ColorConfigElement))
			{
				ColorConfigElement cfg = (ColorConfigElement)this;
				cfg.Value = Forms.ColorDialog.Show(cfg.Value);
			}
			else if (this.GetType() == typeof(ImageConfigElement))
			{
				ImageConfigElement cfg = (ImageConfigElement)this;
				// Asks for an image file, starting in the user's Pictures folder.
				string tFileName = Forms.OpenFileDialog.Show("*.bmp;*.png;*.jpg;*.jpeg;*.tif;*.gif", "", System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyPictures));
				try
				{
					// No name or a missing file clears the image; if loading throws, the catch
					// leaves the previous image in place.
					if ((tFileName != null) && (tFileName.Length > 0) && (System.IO.File.Exists(tFileName)))
					{
						cfg.Value = new Bitmap(tFileName);
					}
					else
					{
						cfg.Value = null;
					}
				}
				catch
				{
				}
			}
			else if (this.GetType() == typeof(FontConfigElement))
			{
				FontConfigElement cfg = (FontConfigElement)this;
				cfg.Value = Forms.FontDialog.Show(cfg.Value);
			}
			else if (this.GetType() == typeof(DirConfigElement))
			{
				DirConfigElement cfg = (DirConfigElement)this;
				cfg.Value = Forms.OpenDirDialog.Show(cfg.Value);
			}
			else if (this.GetType() == typeof(StringDictionaryConfigElement))
			{
				StringDictionaryConfigElement cfg = (StringDictionaryConfigElement)this;
				cfg.Value = Forms.StringDictionaryDialog.Show(cfg.Value, cfg.NameEditor, cfg.ValueEditor, cfg.CanInsert, cfg.NameSearchPattern, cfg.ValueSearchPattern);
			}
			else if (this.GetType() == typeof(StringListConfigElement))
			{
				StringListConfigElement cfg = (StringListConfigElement)this;
				cfg.Value = Forms.StringListDialog.Show(cfg.Value, cfg.Editor, cfg.SearchPattern);
			}
			return false;
		}
	} 
} 
