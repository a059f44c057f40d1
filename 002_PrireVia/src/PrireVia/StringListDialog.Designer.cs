namespace PrireVia {
  public partial class StringListDialog : MelmeZo.Forms.StringListDialog {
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
      this.lstContext.Dock = System.Windows.Forms.DockStyle.Fill;
      this.lstContext.Font = new System.Drawing.Font("Arial", 40F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.lstContext.Location = new System.Drawing.Point(6, 6);
      this.lstContext.Name = "lstContext";
      this.lstContext.Rows = 4;
      this.lstContext.SelectedIndex = -1;
      this.lstContext.SelectedItem = null;
      this.lstContext.Size = new System.Drawing.Size(388, 214);
      this.lstContext.TabIndex = 0;
      // 
      // StringListDialog
      // 
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
      this.BackColor = System.Drawing.SystemColors.ActiveCaption;
      this.ClientSize = new System.Drawing.Size(400, 226);
      this.Controls.Add(this.lstContext);
      this.Name = "StringListDialog";
      this.Padding = new System.Windows.Forms.Padding(6);
      this.Text = "ContextMenu";
      this.ResumeLayout(false);

    }

    internal MelmeZo.Controls.ListBox lstContext;
  }
}
