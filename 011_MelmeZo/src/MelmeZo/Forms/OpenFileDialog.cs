using System;

namespace MelmeZo.Forms
{
    /// <summary>
    /// Lets the user pick a file matching a pattern; Show returns its path, or the given value on
    /// cancel.
    /// </summary>
    public class OpenFileDialog : Dialog
    {
        public static string Show(string pattern, string value)
        {
            return Show(pattern, value, string.IsNullOrEmpty(value) ? null : System.IO.Path.GetDirectoryName(value));
        }

        public static string Show(string pattern, string value, string dir)
        {
            return value;
        }
    }
}
