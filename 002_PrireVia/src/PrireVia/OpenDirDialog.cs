/*
 * Lets the user pick a directory in a modal dialog covering the main form and returns its full
 * path, or an empty string when cancelled. SELECT_BUTTON asks "Cancel" or "Select" through a
 * context menu and closes with that answer.
 */
using System.Drawing;
using System.Windows.Forms;
using System.IO;

using MelmeZo;

namespace PrireVia
{
    public partial class OpenDirDialog : MelmeZo.Forms.OpenDirDialog
    {
        public OpenDirDialog()
        {
            InitializeComponent();
        }

        public override string ShowDialog(string dir)
        {
            OpenDirDialog frm = new OpenDirDialog();

            frm.Text = Language.GetString(frm.Text);

            if (Directory.Exists(dir))
            {
                // Opens the parent and selects the entry itself. For example, a directory "C:\a\b"
                // opens "C:\a" with "b" selected. The Select call runs even when the directory is
                // missing.
                frm.lstDirectories.CurrentDirectory = Path.GetDirectoryName(dir);
            }
            frm.lstDirectories.Select(Path.GetFileName(dir));

            // Shrinks the main form's bounds by 10 px on each side.
            Rectangle region = Runtime.Form.Bounds;
            region.Inflate(-10, -10);
            frm.Bounds = region;
            frm.StartPosition = FormStartPosition.CenterParent;

            DialogResult result =  frm.ShowDialog();

            if (result == DialogResult.OK)
            {
                return frm.lstDirectories.SelectedItem.GetFullName;
            }
            return "";
        }

        public override bool OnMessage(MelmeZo.Message.MSG msg)
        {
            if (msg.Msg == MelmeZo.Message.MESSAGES.SELECT_BUTTON)
            {
                // Any answer other than "Cancel" counts as OK. The message is handled here and not
                // passed on.
                if (MelmeZo.Forms.ContextMenu.Show(null, new object[] { "Cancel", "Select" }) == "Cancel")
                {
                    this.DialogResult = DialogResult.Cancel;
                }
                else
                {
                    this.DialogResult = DialogResult.OK;
                }
                this.Close();

                return true;
            }

            return base.OnMessage(msg);
        }
    }
}
