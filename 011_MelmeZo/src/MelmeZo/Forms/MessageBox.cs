using System;
using System.Windows.Forms;

namespace MelmeZo.Forms
{
    /// <summary>
    /// Shows a text with the given buttons and returns the button pressed.
    /// </summary>
    public class MessageBox : Dialog
    {
        public MessageBox()
        {
            KeyPreview = true;
        }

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

        /// <summary>
        /// The key-up of a Return that opened this box is swallowed, so it cannot press a button;
        /// a Return pressed here reaches the button.
        /// </summary>
        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            if (e.KeyCode == Keys.Return && !mfReturnDown)
                e.Handled = true;
        }
    }
}
