using System;
using System.Drawing;
using System.Windows.Forms;

namespace MelmeZo.Forms
{
    /// <summary>
    /// Lets the user pick a file matching a pattern; Show returns its path, or the given value on
    /// cancel.
    /// </summary>
    public class OpenFileDialog : Dialog
    {
        private Controls.Label lblTitle;
        private Controls.DirListBox lstFiles;
        private Controls.Button btnCancel;

        public OpenFileDialog()
        {
            lblTitle = (Controls.Label)Runtime.UpdateControl(new Controls.Label());
            lstFiles = (Controls.DirListBox)Runtime.UpdateControl(new Controls.DirListBox());
            btnCancel = (Controls.Button)Runtime.UpdateControl(new Controls.Button());

            SuspendLayout();
            lblTitle.Name = "lblTitle";
            lblTitle.TabStop = false;
            lblTitle.Bounds = new Rectangle(3, 3, 388, 40);
            lblTitle.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            lstFiles.Name = "lstFiles";
            lstFiles.Rows = 6;
            lstFiles.Bounds = new Rectangle(3, 46, 388, 174);
            lstFiles.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            lstFiles.TabIndex = 0;
            btnCancel.Name = "btnCancel";
            btnCancel.Text = "Cancel";
            btnCancel.Bounds = new Rectangle(198, 223, 195, 50);
            btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnCancel.TabIndex = 1;
            Controls.Add(lblTitle);
            Controls.Add(lstFiles);
            Controls.Add(btnCancel);
            Name = "OpenFileDialog";
            ResumeLayout(false);

            // The list opens folders itself and raises Click only for a file.
            lstFiles.Click += delegate { DialogResult = DialogResult.OK; Close(); };
            btnCancel.Click += delegate { DialogResult = DialogResult.Cancel; Close(); };
        }

        public static string Show(string pattern, string value)
        {
            return Show(pattern, value, string.IsNullOrEmpty(value) ? null : System.IO.Path.GetDirectoryName(value));
        }

        /// <summary>
        /// Lists the folders and the files matching pattern, starting in dir (or the current
        /// folder), with the given value selected.
        /// </summary>
        public static string Show(string pattern, string value, string dir)
        {
            using (OpenFileDialog dlg = (OpenFileDialog)Create(FormType.OpenFileDialog, typeof(OpenFileDialog)))
            {
                dlg.lblTitle.Text = Language.GetString("Select file...") + " " + pattern;
                dlg.lstFiles.SearchPattern = string.IsNullOrEmpty(pattern) ? "*.*" : pattern;
                // A folder that does not exist starts in its nearest existing parent, else in the
                // user's home.
                string start = string.IsNullOrEmpty(dir) ? System.Environment.CurrentDirectory : dir;
                while (!string.IsNullOrEmpty(start) && !System.IO.Directory.Exists(start))
                    start = System.IO.Path.GetDirectoryName(start);
                dlg.lstFiles.CurrentDirectory = string.IsNullOrEmpty(start) ? System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile) : start;
                if (!string.IsNullOrEmpty(value))
                    dlg.lstFiles.Select(System.IO.Path.GetFileName(value));

                Rectangle r = Runtime.Form.Bounds;
                r.Inflate(-20, -20);
                dlg.Bounds = r;
                if (dlg.ShowDialog() == DialogResult.OK && dlg.lstFiles.SelectedItem != null)
                    return dlg.lstFiles.SelectedItem.GetFullName;
                return value;
            }
        }
    }
}
