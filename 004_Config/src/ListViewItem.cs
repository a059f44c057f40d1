/*
 * Wraps one component's configuration as a list entry. Its file is "<key lower-cased>.xml" in a
 * subfolder named after the lower-cased assembly name. Built from a type, it loads the settings
 * from disk; built from a live component or skin, it takes that object's Config directly. Save
 * writes the collection back to the same place.
 */
using System;
using System.Windows.Forms;
using MelmeZo.Config;
using MelmeZo.Forms;
using MelmeZo;

namespace Config
{
	public class ListViewItem : System.Windows.Forms.ListViewItem
	{
        public Object Key;
        public MelmeZo.Config.ConfigElementCollection ConfigElements;
        private String ConfigSubFolder;
        private String ConfigFileName;

		public ListViewItem(Object Key, Type Value)
		{
			this.Key = Key;
			this.ConfigFileName = Key.ToString().ToLower() + ".xml";
			this.ConfigSubFolder = Value.Assembly.GetName().Name.ToLower();
			// The key must be a String here; the text is its last dotted segment, or the whole key
			// if it has no dot.
			this.Text = ((String) Key).Substring(((String) Key).LastIndexOf('.') + 1);
			Load();
		}

		public ListViewItem(Object Key, Component c)
		{
			this.Key = Key;
			this.ConfigFileName = Key.ToString().ToLower() + ".xml";
			this.ConfigSubFolder = c.GetType().Assembly.GetName().Name.ToLower();
			this.ConfigElements = c.Config;
			this.Text = ((String) Key).Substring(((String) Key).LastIndexOf('.') + 1);
		}

		public ListViewItem(Object Key, Skin s)
		{
			this.Key = Key;
			this.ConfigFileName = Key.ToString().ToLower() + ".xml";
			this.ConfigSubFolder = s.GetType().Assembly.GetName().Name.ToLower();
			this.ConfigElements = s.Config;
			this.Text = ((String) Key).Substring(((String) Key).LastIndexOf('.') + 1);
		}			

		public void Save() 
		{
			Object _object = ConfigElements;
			Runtime.SerializeObject(ref _object, ConfigSubFolder, ConfigFileName);
		}

		public void Load() 
		{
			Object _configObject = new ConfigElementCollection();
			Runtime.DeSerializeObject(ref _configObject, ConfigSubFolder, ConfigFileName);
            ConfigElements = (ConfigElementCollection)_configObject;
		}

		/// <summary>
		/// True only if at least one element is editable; an empty collection gives false.
		/// </summary>
		public Boolean Editable
		{
			get
			{								
				if(ConfigElements.Count > 0)
				{
					foreach (ConfigElementBase configElement in ConfigElements)
						if (configElement.Editable)
							return true;
				}
				return false;
			}
		}
		
		/// <summary>
		/// Shows the localized text rather than the raw short name.
		/// </summary>
		public override String ToString()
		{
			return Language.GetString(Text);
		}		
	}
}
