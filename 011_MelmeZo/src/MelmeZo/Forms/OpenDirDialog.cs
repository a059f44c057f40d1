using System;

namespace MelmeZo.Forms
{
    /// <summary>
    /// Lets the user pick a folder; Show returns its path, or "" when the user cancels.
    /// </summary>
    public class OpenDirDialog : Dialog
    {
        public static string Show(string dir)
        {
            using (OpenDirDialog dlg = (OpenDirDialog)Create(FormType.OpenDirDialog, typeof(OpenDirDialog)))
                return dlg.ShowDialog(dir);
        }

        public virtual string ShowDialog(string dir)
        {
            return "";
        }
    }
}
