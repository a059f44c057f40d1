using System;
using System.Collections.Generic;

namespace MelmeZo.Forms
{
    /// <summary>
    /// Lets the user edit a text; Show returns it, or the original text on cancel.
    /// </summary>
    public class KeyboardDialog : Dialog
    {
        public delegate void TextChangedHandler(object sender, List<object> actualPossibilities);

        public static string Show(string text)
        {
            return Show(text, null, null, false);
        }

        public static string Show(string text, List<object> possibilities, TextChangedHandler textChanged, bool caseSensitive)
        {
            return text;
        }
    }
}
