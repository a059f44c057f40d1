using System;
using System.Windows.Forms;

namespace MelmeZo.Forms
{
    /// <summary>
    /// Lets the user pick one of a list of values. Show returns the chosen value, or null when the
    /// user cancels.
    /// </summary>
    public class ContextMenu : Dialog
    {
        public static string Show(params string[] items)
        {
            return Show(items, null);
        }

        public static string Show(string[] items, string selected)
        {
            return (string)Show(Runtime.Form, items, selected);
        }

        public static object Show(object[] items, object selected)
        {
            return Show(Runtime.Form, items, selected);
        }

        public static object Show(IWin32Window owner, object[] items)
        {
            return Show(owner, items, null);
        }

        private static object Show(IWin32Window owner, object[] items, object selected)
        {
            using (ContextMenu dlg = (ContextMenu)Create(FormType.ContextMenu, typeof(ContextMenu)))
                return dlg.ShowDialog(owner, items, selected);
        }

        public virtual object ShowDialog(IWin32Window owner, object[] Values, object SelectedItem)
        {
            return null;
        }
    }
}
