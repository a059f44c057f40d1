namespace PrireVia {
  public partial class FontDialog : MelmeZo.Forms.FontDialog {
    private System.ComponentModel.IContainer components = null;

    protected override void Dispose(bool disposing) {
      try {
        if (disposing && (components != null)) {
          components.Dispose();
        }
      }
      finally {
        base.Dispose(disposing);
      }
    }

    private void InitializeComponent() {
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
      this.lstContext.Rows = 4;
      this.lstContext.SelectedIndex = -1;
      this.lstContext.SelectedItem = null;
      this.lstContext.Size = new System.Drawing.Size(390, 216);
      this.lstContext.TabIndex = 0;
      // 
      // FontDialog
      // 
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
      this.BackColor = System.Drawing.SystemColors.ActiveCaption;
      this.ClientSize = new System.Drawing.Size(400, 226);
      this.Controls.Add(this.lstContext);
      this.Name = "FontDialog";
      this.Text = "ContextMenu";
      this.ResumeLayout(false);

    }

    internal MelmeZo.Controls.ListBox lstContext;
  }
}
