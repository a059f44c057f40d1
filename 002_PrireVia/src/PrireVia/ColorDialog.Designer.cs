namespace PrireVia
{
    public partial class ColorDialog
    {

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lstContext = new MelmeZo.Controls.ListBox();
            this.lstContext = (MelmeZo.Controls.ListBox)MelmeZo.Runtime.UpdateControl(this.lstContext);
            this.SuspendLayout();
            this.lstContext.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.lstContext.Font = new System.Drawing.Font("Arial", 40F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lstContext.Location = new System.Drawing.Point(5, 5);
            this.lstContext.Margin = new System.Windows.Forms.Padding(8, 7, 8, 7);
            this.lstContext.Name = "lstContext";
            this.lstContext.Rows = 8;
            this.lstContext.SelectedIndex = -1;
            this.lstContext.SelectedItem = null;
            this.lstContext.Size = new System.Drawing.Size(390, 216);
            this.lstContext.TabIndex = 0;
            this.ClientSize = new System.Drawing.Size(400, 226);
            this.Controls.Add(this.lstContext);
            this.Name = "ColorDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "ContextMenu";
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The base dispose runs in finally so it happens even if disposing the components
            // throws.
            try
            {
                // Managed components are released only on an explicit Dispose, not from the
                // finalizer path.
                if ((disposing && (components != null)))
                {
                    components.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }
}
