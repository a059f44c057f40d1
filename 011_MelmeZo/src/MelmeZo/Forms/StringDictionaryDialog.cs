using System;
using MelmeZo.Config;

namespace MelmeZo.Forms
{
    /// <summary>
    /// Lets the user edit name/value pairs; Show returns them, or the given ones on cancel.
    /// </summary>
    public class StringDictionaryDialog : Dialog
    {
        public static StringDictionaryConfigElement.ValueItem[] Show(StringDictionaryConfigElement.ValueItem[] value, Editor.TYP nameEditor, Editor.TYP valueEditor, bool canInsert, string nameSearchPattern, string valueSearchPattern)
        {
            return value;
        }
    }
}
