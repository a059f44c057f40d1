/*
 * Provides the config element collection keyed by each element's Key, plus the designer pieces
 * that edit and serialize it. ConfigElementCollection adds straight to the inner list and finds
 * keys by scanning it. ElementCollectionEditor sets which element types the designer can create,
 * and ConfigElementConverter lets the designer write each element as a call to its parameterless
 * constructor.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Globalization;
using System.ComponentModel.Design.Serialization;
using System.Windows.Forms;
using System.Reflection;
using System.Xml.Serialization;

namespace MelmeZo.Config
{
    [Serializable]
    public class ConfigElementCollection : KeyedCollection<string, ConfigElementBase>
    {
        /// <summary>
        /// Used by the base class to key items that arrive through the base Add or Insert methods.
        /// </summary>
        protected override string GetKeyForItem(ConfigElementBase item)
        {
            return item.Key;
        }
        /// <summary>
        /// Scans the list and returns null for a missing key instead of throwing; when keys repeat,
        /// the first match wins.
        /// </summary>
        public new ConfigElementBase this[string key]
        {
            get
            {
                foreach (ConfigElementBase Item in Items)
                {
                    if (Item.Key.Equals(key)) return Item;
                }
                return null;
            }
        }
        public bool Contains(string key)
        {
            foreach (ConfigElementBase Item in Items)
            {
                if (Item.Key.Equals(key)) return true;
            }
            return false;
        }
        /// <summary>
        /// Items.Add appends to the inner list without going through InsertItem, so no
        /// duplicate-key check is made; lookups here therefore scan the list.
        /// </summary>
        public void Add(ConfigElementBase Item)
        {
            Items.Add(Item);
        }
        public void Add(StringConfigElement Item)
        {
            Items.Add(Item);
        }
        public void Add(IntegerConfigElement Item)
        {
            Items.Add(Item);
        }
        public void Add(BooleanConfigElement Item)
        {
            Items.Add(Item);
        }
        public void Add(ComboBoxConfigElement Item)
        {
            Items.Add(Item);
        }
        public void AddRange(ConfigElementBase[] Items)
        {
            foreach (ConfigElementBase Item in Items)
            {
                this.Items.Add(Item);
            }
        }
        /// <summary>
        /// Every element must be a ConfigElementBase, or the foreach cast throws
        /// InvalidCastException.
        /// </summary>
        public void AddRange(object[] Items)
        {
            foreach (ConfigElementBase Item in Items)
            {
                this.Items.Add(Item);
            }
        }
        /// <summary>
        /// The copy shares the same element instances, so editing an element through either
        /// collection changes both.
        /// </summary>
        public ConfigElementCollection Clone()
        {
            ConfigElementCollection nc = new ConfigElementCollection();
            foreach (ConfigElementBase Item in Items)
            {
                nc.Items.Add(Item);
            }
            return nc;
        }
    }
    class ElementCollectionEditor : CollectionEditor
    {
        /// <summary>
        /// These ten types are the choices the designer offers when a new item is added.
        /// </summary>
        private Type[] Types = new Type[] {
            typeof(StringConfigElement),
            typeof(IntegerConfigElement),
            typeof(BooleanConfigElement),
            typeof(ComboBoxConfigElement),
            typeof(ColorConfigElement),
            typeof(FontConfigElement),
            typeof(ImageConfigElement),
            typeof(StringListConfigElement),
            typeof(StringDictionaryConfigElement),
            typeof(DirConfigElement)
            };

        public ElementCollectionEditor(Type type)
            : base(type)
        {
        }
        protected override Type[] CreateNewItemTypes()
        {
            return Types;
        }
    }
    /// <summary>
    /// Converts config elements to an InstanceDescriptor so that designer code generation can emit
    /// their construction.
    /// </summary>
    class ConfigElementConverter : CollectionConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext Context, Type DestinationType)
        {
            if (DestinationType == typeof(InstanceDescriptor))
            {
                return true;
            }
            return base.CanConvertTo(Context, DestinationType);
        }
        public override object ConvertTo(ITypeDescriptorContext Context, CultureInfo Culture, object Value, Type DestinationType)
        {
            if (DestinationType == typeof(InstanceDescriptor))
            {
                // Each branch assigns the same object, so Data is non-null only when Value is one
                // of the ten listed element types.
                ConfigElementBase Data = null;
                if (Value is ComboBoxConfigElement)
                {
                    Data = ((ComboBoxConfigElement)Value);
                }
                else if (Value is IntegerConfigElement)
                {
                    Data = ((IntegerConfigElement)Value);
                }
                else if (Value is StringConfigElement)
                {
                    Data = ((StringConfigElement)Value);
                }
                else if (Value is BooleanConfigElement)
                {
                    Data = ((BooleanConfigElement)Value);
                }
                else if (Value is ColorConfigElement)
                {
                    Data = ((ColorConfigElement)Value);
                }
                else if (Value is FontConfigElement)
                {
                    Data = ((FontConfigElement)Value);
                }
                else if (Value is DirConfigElement)
                {
                    Data = ((DirConfigElement)Value);
                }
                else if (Value is ImageConfigElement)
                {
                    Data = ((ImageConfigElement)Value);
                }
                else if (Value is StringListConfigElement)
                {
                    Data = ((StringListConfigElement)Value);
                }
                else if (Value is StringDictionaryConfigElement)
                {
                    Data = ((StringDictionaryConfigElement)Value);
                }
                if (Data != null)
                {
                    // An empty type array finds the public parameterless constructor; isComplete
                    // is false, so the designer serializer still writes the element's properties
                    // after constructing it.
                    ConstructorInfo info = Data.GetType().GetConstructor(new Type[] { });
                    if (info != null)
                    {
                        return new InstanceDescriptor(info, new object[] { }, false);
                    }
                }
            }
            // Other values, and element types without a parameterless constructor, fall back to
            // the base converter.
            return base.ConvertTo(Context, Culture, Value, DestinationType);
        }
    }
}
