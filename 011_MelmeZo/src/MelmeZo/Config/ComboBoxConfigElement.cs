/*
 * Holds a config element whose value is one string chosen from a list of options. The option list
 * only grows: setting List merges new strings into it and skips ones already present.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace MelmeZo.Config
{
    [Serializable]
    [TypeConverter(typeof(ConfigElementConverter))]
    public class ComboBoxConfigElement : ConfigElementBase
    {
        private List<string> mtList = new List<string>();
        public string[] List
        {
            // Returns a new array, so changing it does not change the stored options.
            get { return mtList.ToArray(); }
            set
            {
                if (mtList == null)
                {
                    mtList.AddRange(value);
                }
                else
                {
                    // Strings already in the list are skipped, so assigning {"a","b"} to a list
                    // holding {"b"} gives {"b","a"}.
                    foreach (string Item in value)
                    {
                        if (!mtList.Contains(Item))
                        {
                            mtList.Add(Item);
                        }
                    }
                }
            }
        }
        public string Value
        {
            get { return Convert.ToString(mValue); }
            set { mValue = value; }
        }
        public ComboBoxConfigElement()
        {
        }
        public override string ToString()
        {
            return Convert.ToString(mValue);
        }
    }
}
