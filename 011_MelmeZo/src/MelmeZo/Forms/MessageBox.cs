using System;
using System.Windows.Forms;

namespace MelmeZo.Forms
{
    /// <summary>
    /// Shows a text with the given buttons and returns the button pressed.
    /// </summary>
    public class MessageBox : Dialog
    {
        public static DialogResult Show(string text)
        {
            return Show(text, MessageBoxButtons.OK);
        }

        public static DialogResult Show(string text, MessageBoxButtons buttons)
        {
            using (MessageBox dlg = (MessageBox)Create(FormType.MessageBox, typeof(MessageBox)))
                return dlg.ShowDialog(text, buttons);
        }

        public virtual DialogResult ShowDialog(string Text, MessageBoxButtons DialogButtons)
        {
            return DialogResult.Cancel;
        }
    }
}
