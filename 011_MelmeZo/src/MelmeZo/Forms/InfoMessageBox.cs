using System;
using System.Windows.Forms;

namespace MelmeZo.Forms
{
    /// <summary>
    /// Shows lines of progress that its caller adds while it is open.
    /// </summary>
    public class InfoMessageBox : Dialog
    {
        public virtual DialogResult ShowDialog(EventHandler LoadedFunc)
        {
            return ShowDialog();
        }

        public virtual void AddLine(string text)
        {
        }
    }
}
