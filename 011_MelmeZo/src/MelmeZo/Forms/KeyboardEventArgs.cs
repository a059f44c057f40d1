using System;
using System.Windows.Forms;

namespace MelmeZo.Forms
{
    /// <summary>
    /// Carries the text of the keyboard edit box with an event.
    /// </summary>
    public class KeyboardEventArgs : EventArgs
    {
        public string actualText;

        /// <summary>
        /// Wraps the actual text to the event arguments.
        /// </summary>
        /// <param name="actualText">The actual text of the keyboard edit box.</param>
        public KeyboardEventArgs(string actualText)
        {
            this.actualText = actualText;
        }
    }
}
