using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace MelmeZo
{
	/// <summary>
	/// The main menu's entries, loaded from and saved to menu.xml by Runtime.
	/// </summary>
	public class Menu
	{
		private static List<MenuItem> mItems = new List<MenuItem>();

		public static List<MenuItem> Items
		{
			get { return mItems; }
			set { mItems = value; }
		}

		public enum MENUITEM_TYP { BACK, MI_BACK, LINE }

		/// <summary>
		/// Links each loaded item to its parent again. An empty menu is filled with one item per
		/// main component.
		/// </summary>
		public static void InitMenu()
		{
			LinkParents(mItems, null);
			if (mItems.Count == 0)
			{
				foreach (KeyValuePair<string, Type> t in Components.MainComponents)
					mItems.Add(new MenuItem(t.Value.Name, t.Key, false));
			}
		}

		private static void LinkParents(List<MenuItem> items, MenuItem parent)
		{
			foreach (MenuItem item in items)
			{
				item.ParentItem = parent;
				LinkParents(item.Items, item);
			}
		}

		public class MenuItem
		{
			private MENUITEM_TYP? mTyp = null;
			private object mObject = null;
			private string mtText = null;

			public MenuItem() { }

			public MenuItem(string text)
			{
				mtText = text;
			}

			public MenuItem(object obj)
			{
				mObject = obj;
			}

			public MenuItem(MENUITEM_TYP typ)
			{
				mTyp = typ;
				IsSeperator = typ == MENUITEM_TYP.LINE;
			}

			public MenuItem(bool isSeperator)
			{
				IsSeperator = isSeperator;
			}

			public MenuItem(string text, string component, bool isSeperator)
			{
				mtText = text;
				Component = component;
				IsSeperator = isSeperator;
			}

			/// <summary>
			/// The untranslated text; an item made from an object shows that object's text.
			/// </summary>
			public string Text
			{
				get { return mtText == null && mObject != null ? mObject.ToString() : mtText; }
				set { mtText = value; }
			}

			public string Key;
			public string Component;
			public bool IsSeperator;
			public List<MenuItem> Items = new List<MenuItem>();

			[XmlIgnore]
			public MenuItem ParentItem;
			[XmlIgnore]
			public object Tag;
			[XmlIgnore]
			public List<object> Data = new List<object>();

			[XmlIgnore]
			public object Object
			{
				get { return mObject; }
			}

			[XmlIgnore]
			public bool IsBack
			{
				get { return mTyp == MENUITEM_TYP.BACK || mTyp == MENUITEM_TYP.MI_BACK; }
			}

			public override string ToString()
			{
				if (IsBack) return Language.GetString("Back");
				if (mTyp == MENUITEM_TYP.LINE) return "";
				return Language.GetString(Text);
			}
		}
	}
}
