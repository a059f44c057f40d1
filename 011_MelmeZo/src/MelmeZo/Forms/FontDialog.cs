using System;
using System.Drawing;

namespace MelmeZo.Forms
{
    /// <summary>
    /// Lets the user pick a font; Show returns the chosen one, or the given one on cancel.
    /// </summary>
    public class FontDialog : Dialog
    {
        public static Font Show(Font value)
        {
            using (FontDialog dlg = (FontDialog)Create(FormType.FontDialog, typeof(FontDialog)))
                return dlg.ShowDialog(value);
        }

        public virtual Font ShowDialog(Font font)
        {
            return font;
        }
    }
}
