using System;
using MelmeZo.Config;

namespace MelmeZo.Forms
{
    /// <summary>
    /// Lets the user edit a list of strings; Show returns the list, or the given one on cancel.
    /// </summary>
    public class StringListDialog : Dialog
    {
        public static string[] Show(string[] value, Editor.TYP editor, string searchPattern)
        {
            using (StringListDialog dlg = (StringListDialog)Create(FormType.StringListDialog, typeof(StringListDialog)))
                return dlg.ShowDialog(value, editor, searchPattern);
        }

        public virtual string[] ShowDialog(string[] value, Editor.TYP Editor, string SearchPattern)
        {
            return value;
        }
    }
}
