using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using MelmeZo.Controls;

namespace PrireVia
{
    public partial class ContextMenu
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
            this.lstContext.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lstContext.Font = new System.Drawing.Font("Arial", 40F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lstContext.Location = new System.Drawing.Point(5, 5);
            this.lstContext.Margin = new System.Windows.Forms.Padding(8, 7, 8, 7);
            this.lstContext.Name = "lstContext";
            this.lstContext.Rows = 8;
            this.lstContext.SelectedIndex = -1;
            this.lstContext.SelectedItem = null;
            this.lstContext.Size = new System.Drawing.Size(390, 216);
            this.lstContext.TabIndex = 0;
            // 
            // ContextMenu
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = SystemColors.ActiveCaption;
            this.ClientSize = new System.Drawing.Size(400, 226);
            this.Controls.Add(this.lstContext);
            this.Name = "ContextMenu";
            this.Text = "ContextMenu";
            this.ResumeLayout(false);

        }

        #endregion
    }
}
