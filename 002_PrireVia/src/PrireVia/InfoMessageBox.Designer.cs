using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using MelmeZo.Controls;

namespace PrireVia
{
    partial class InfoMessageBox
    {
        internal MelmeZo.Controls.ListBox lstContext;
        private System.ComponentModel.IContainer components = null;

        #region Vom Windows Form-Designer generierter Code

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
            this.lstContext = new MelmeZo.Controls.ListBox();
            this.lstContext = (MelmeZo.Controls.ListBox)MelmeZo.Runtime.UpdateControl(this.lstContext);
            this.SuspendLayout();
            // 
            // lstContext
            // 
            this.lstContext.Dock = DockStyle.Fill;
            this.lstContext.Font = new System.Drawing.Font("Arial", 40F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lstContext.Location = new System.Drawing.Point(6, 6);
            this.lstContext.Name = "lstContext";
            this.lstContext.Rows = 4;
            this.lstContext.SelectedIndex = -1;
            this.lstContext.SelectedItem = null;
            this.lstContext.Size = new System.Drawing.Size(388, 214);
            this.lstContext.TabIndex = 0;
            // 
            // InfoMessageBox
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = SystemColors.ActiveCaption;
            this.ClientSize = new System.Drawing.Size(400, 226);
            this.Controls.Add(this.lstContext);
            this.Name = "StringListDialog";
            this.Padding = new System.Windows.Forms.Padding(6);
            this.Text = "ContextMenu";
            this.ResumeLayout(false);

        }

        #endregion
    }
}
