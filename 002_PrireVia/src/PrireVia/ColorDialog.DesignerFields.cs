/*
 * Declares the dialog's component container and the list control it shows.
 */
namespace PrireVia
{
    using MelmeZo.Forms;

    public partial class ColorDialog
    {
        private System.ComponentModel.IContainer components = null;
        internal MelmeZo.Controls.ListBox lstContext;
    }
}
