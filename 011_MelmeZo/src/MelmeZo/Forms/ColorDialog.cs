using System;
using System.Drawing;

namespace MelmeZo.Forms
{
    /// <summary>
    /// Lets the user pick a colour; Show returns the chosen one, or the given one on cancel.
    /// </summary>
    public class ColorDialog : Dialog
    {
        public static Color Show(Color value)
        {
            using (ColorDialog dlg = (ColorDialog)Create(FormType.ColorDialog, typeof(ColorDialog)))
                return dlg.ShowDialog(value);
        }

        public virtual Color ShowDialog(Color Value)
        {
            return Value;
        }
    }
}
