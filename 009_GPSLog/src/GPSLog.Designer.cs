namespace GPSLog
{
    partial class GPSLog
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            MelmeZo.Config.StringListConfigElement stringListConfigElement1 = new MelmeZo.Config.StringListConfigElement();
            MelmeZo.Config.StringDictionaryConfigElement stringDictionaryConfigElement1 = new MelmeZo.Config.StringDictionaryConfigElement();
            this.lstSelect = new MelmeZo.Controls.ListBox();
            this.lstSelect = (MelmeZo.Controls.ListBox)MelmeZo.Runtime.UpdateControl(this.lstSelect);
            this.label1 = new MelmeZo.Controls.Label();
            this.label1 = (MelmeZo.Controls.Label)MelmeZo.Runtime.UpdateControl(this.label1);
            this.lstLog = new MelmeZo.Controls.ListBox();
            this.lstLog = (MelmeZo.Controls.ListBox)MelmeZo.Runtime.UpdateControl(this.lstLog);
            this.panel1 = new MelmeZo.Controls.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.panel1)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // lstSelect
            // 
            this.lstSelect.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.SetFaktor(this.lstSelect, 0.4);
            this.lstSelect.Location = new System.Drawing.Point(0, 49);
            this.lstSelect.Name = "lstSelect";
            this.lstSelect.Rows = 2;
            this.lstSelect.SelectedIndex = -1;
            this.lstSelect.SelectedItem = null;
            this.lstSelect.Size = new System.Drawing.Size(800, 157);
            this.lstSelect.TabIndex = 1;
            this.lstSelect.Click += new System.EventHandler(this.lstSelect_Click);
            // 
            // label1
            // 
            this.panel1.SetFaktor(this.label1, 0.1);
            this.label1.Font = new System.Drawing.Font("Arial", 30F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(800, 39);
            this.label1.TabIndex = 0;
            this.label1.TabStop = false;
            this.label1.Text = "GPSLog";
            this.label1.Ticker = 0;
            // 
            // lstLog
            // 
            this.panel1.SetFaktor(this.lstLog, 1D);
            this.lstLog.Location = new System.Drawing.Point(0, 216);
            this.lstLog.Name = "lstLog";
            this.lstLog.Rows = 5;
            this.lstLog.SelectedIndex = -1;
            this.lstLog.SelectedItem = null;
            this.lstLog.Size = new System.Drawing.Size(800, 393);
            this.lstLog.TabIndex = 2;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.lstLog);
            this.panel1.Controls.Add(this.lstSelect);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(800, 600);
            this.panel1.TabIndex = 3;
            // 
            // GPSLog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            stringListConfigElement1.Key = "GPS";
            stringListConfigElement1.Name = "GPS";
            stringListConfigElement1.SearchPattern = "*.*";
            stringDictionaryConfigElement1.CanInsert = true;
            stringDictionaryConfigElement1.Key = "MARKER";
            stringDictionaryConfigElement1.Name = "MARKER";
            stringDictionaryConfigElement1.NameEditor = MelmeZo.Config.Editor.TYP.KEYBOARD;
            stringDictionaryConfigElement1.NameSearchPattern = "*.*";
            stringDictionaryConfigElement1.ValueEditor = MelmeZo.Config.Editor.TYP.KEYBOARD;
            stringDictionaryConfigElement1.ValueSearchPattern = "*.*";
            this.Config.AddRange(new MelmeZo.Config.ConfigElementBase[] {
            stringListConfigElement1,
            stringDictionaryConfigElement1});
            this.Controls.Add(this.panel1);
            this.Name = "GPSLog";
            this.Size = new System.Drawing.Size(800, 600);
            ((System.ComponentModel.ISupportInitialize)(this.panel1)).EndInit();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private MelmeZo.Controls.ListBox lstSelect;
        private MelmeZo.Controls.Label label1;
        private MelmeZo.Controls.ListBox lstLog;
        private MelmeZo.Controls.Panel panel1;
    }
}
