using System.ComponentModel;
using System.Drawing;

using MelmeZo;

namespace PrireVia
{
    public partial class OpenDirDialog
    {
        internal MelmeZo.Controls.DirListBox lstDirectories;
        internal MelmeZo.Controls.Label Label1;
        private System.ComponentModel.IContainer components = null;

        [System.Diagnostics.DebuggerNonUserCode()]
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing && components != null)
                {
                    components.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        [System.Diagnostics.DebuggerStepThrough()]
        private void InitializeComponent()
        {
            this.lstDirectories = new MelmeZo.Controls.DirListBox();
            this.lstDirectories = (MelmeZo.Controls.DirListBox)Runtime.UpdateControl(this.lstDirectories);
            this.Label1 = new MelmeZo.Controls.Label();
            this.Label1 = (MelmeZo.Controls.Label)Runtime.UpdateControl(this.Label1);
            ((System.ComponentModel.ISupportInitialize)(this.lstDirectories)).BeginInit();
            this.SuspendLayout();
            // 
            // lstDirectories
            // 
            this.lstDirectories.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right))));
            this.lstDirectories.ListDevices = true;
            this.lstDirectories.ListFiles = false;
            this.lstDirectories.Location = new System.Drawing.Point(2, 50);
            this.lstDirectories.Name = "lstDirectories";
            this.lstDirectories.Rows = 8;
            this.lstDirectories.SelectedIndex = -1;
            this.lstDirectories.ShowBackButtonOnRoot = false;
            this.lstDirectories.Size = new System.Drawing.Size(498, 288);
            this.lstDirectories.TabIndex = 0;
            // 
            // Label1
            // 
            this.Label1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.Label1.Location = new System.Drawing.Point(2, 4);
            this.Label1.Name = "Label1";
            this.Label1.Size = new System.Drawing.Size(498, 40);
            this.Label1.TabIndex = 1;
            this.Label1.TabStop = false;
            this.Label1.Text = "Select directory...";
            this.Label1.Ticker = 0;
            // 
            // OpenDirDialog
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(502, 341);
            this.Controls.Add(this.Label1);
            this.Controls.Add(this.lstDirectories);
            this.Name = "OpenDirDialog";
            this.Text = "Message";
            ((System.ComponentModel.ISupportInitialize)(this.lstDirectories)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
