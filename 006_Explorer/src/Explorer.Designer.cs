namespace Explorer
{
    partial class Explorer
    {
        /// <summary> 
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Komponenten-Designer generierter Code

        /// <summary> 
        /// Erforderliche Methode für die Designerunterstützung. 
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            MelmeZo.Config.StringConfigElement stringConfigElement1 = new MelmeZo.Config.StringConfigElement();
            MelmeZo.Config.StringConfigElement stringConfigElement2 = new MelmeZo.Config.StringConfigElement();
            this.pnlMain = new MelmeZo.Controls.Panel();
            this.lblStatus = new MelmeZo.Controls.Label();
            this.lblStatus = (MelmeZo.Controls.Label)MelmeZo.Runtime.UpdateControl(this.lblStatus);
            this.pnlTab = new MelmeZo.Controls.Panel();
            this.pnlDirListBox = new MelmeZo.Controls.Panel();
            this.dlb1 = new MelmeZo.Controls.DirListBox();
            this.dlb1 = (MelmeZo.Controls.DirListBox)MelmeZo.Runtime.UpdateControl(this.dlb1);
            this.dlb2 = new MelmeZo.Controls.DirListBox();
            this.dlb2 = (MelmeZo.Controls.DirListBox)MelmeZo.Runtime.UpdateControl(this.dlb2);
            this.lblHelp = new MelmeZo.Controls.Label();
            this.lblHelp = (MelmeZo.Controls.Label)MelmeZo.Runtime.UpdateControl(this.lblHelp);
            ((System.ComponentModel.ISupportInitialize)(this.pnlMain)).BeginInit();
            this.pnlMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pnlTab)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlDirListBox)).BeginInit();
            this.pnlDirListBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dlb1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dlb2)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlMain
            // 
            this.pnlMain.Background = null;
            this.pnlMain.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.pnlMain.Controls.Add(this.lblStatus);
            this.pnlMain.Controls.Add(this.pnlTab);
            this.pnlMain.Controls.Add(this.pnlDirListBox);
            this.pnlMain.Controls.Add(this.lblHelp);
            this.pnlMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlMain.Location = new System.Drawing.Point(0, 0);
            this.pnlMain.Name = "pnlMain";
            this.pnlMain.Size = new System.Drawing.Size(800, 600);
            this.pnlMain.TabIndex = 0;
            // 
            // lblStatus
            // 
            this.pnlMain.SetFaktor(this.lblStatus, 0.08);
            this.lblStatus.Location = new System.Drawing.Point(0, 36);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(800, 41);
            this.lblStatus.TabIndex = 2;
            this.lblStatus.TabStop = false;
            this.lblStatus.Text = "label2";
            this.lblStatus.Ticker = 0;
            // 
            // pnlTab
            // 
            this.pnlTab.Background = global::Explorer.Properties.Resources.nav_left_green;
            this.pnlTab.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.pnlMain.SetDocking(this.pnlTab, MelmeZo.Controls.Panel.DOCK.PrevControl);
            this.pnlMain.SetFaktor(this.pnlTab, 0.08);
            this.pnlTab.Location = new System.Drawing.Point(771, 0);
            this.pnlTab.Name = "pnlTab";
            this.pnlTab.Size = new System.Drawing.Size(29, 26);
            this.pnlTab.TabIndex = 1;
            // 
            // pnlDirListBox
            // 
            this.pnlDirListBox.Background = null;
            this.pnlDirListBox.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.pnlDirListBox.Controls.Add(this.dlb1);
            this.pnlDirListBox.Controls.Add(this.dlb2);
            this.pnlMain.SetFaktor(this.pnlDirListBox, 1);
            this.pnlDirListBox.Location = new System.Drawing.Point(0, 87);
            this.pnlDirListBox.Name = "pnlDirListBox";
            this.pnlDirListBox.Size = new System.Drawing.Size(800, 524);
            this.pnlDirListBox.TabIndex = 4;
            // 
            // dlb1
            // 
            this.dlb1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlDirListBox.SetFaktor(this.dlb1, 1);
            this.dlb1.ListDevices = true;
            this.dlb1.Location = new System.Drawing.Point(0, 0);
            this.dlb1.Name = "dlb1";
            this.dlb1.Rows = 6;
            this.dlb1.SelectedIndex = -1;
            this.dlb1.ShowBackButtonOnRoot = false;
            this.dlb1.Size = new System.Drawing.Size(800, 524);
            this.dlb1.TabIndex = 3;
            // 
            // dlb2
            // 
            this.dlb2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlDirListBox.SetFaktor(this.dlb2, 1);
            this.dlb2.ListDevices = true;
            this.dlb2.Location = new System.Drawing.Point(0, 0);
            this.dlb2.Name = "dlb2";
            this.dlb2.Rows = 6;
            this.dlb2.SelectedIndex = -1;
            this.dlb2.ShowBackButtonOnRoot = false;
            this.dlb2.Size = new System.Drawing.Size(800, 524);
            this.dlb2.TabIndex = 1;
            this.dlb2.Visible = false;
            // 
            // lblHelp
            // 
            this.pnlMain.SetFaktor(this.lblHelp, 0.08);
            this.lblHelp.Location = new System.Drawing.Point(0, 0);
            this.lblHelp.Name = "lblHelp";
            this.lblHelp.Size = new System.Drawing.Size(761, 26);
            this.lblHelp.TabIndex = 0;
            this.lblHelp.TabStop = false;
            this.lblHelp.Text = "1: Tab-Switch | 2: Delete | 3: Rename | 4: New Folder | 5: Copy | 6: Move";
            this.lblHelp.Ticker = 0;
            // 
            // Explorer
            // 
            stringConfigElement1.Editor = MelmeZo.Config.Editor.TYP.DIR;
            stringConfigElement1.Key = "Dir1";
            stringConfigElement1.Name = "Dir1";
            stringConfigElement1.SearchPattern = "";
            stringConfigElement2.Editor = MelmeZo.Config.Editor.TYP.DIR;
            stringConfigElement2.Key = "Dir2";
            stringConfigElement2.Name = "Dir2";
            stringConfigElement2.SearchPattern = "";
            this.Config.AddRange(new MelmeZo.Config.ConfigElementBase[] {
            stringConfigElement1,
            stringConfigElement2});
            this.Controls.Add(this.pnlMain);
            this.Name = "Explorer";
            this.Size = new System.Drawing.Size(800, 600);
            this.TrayIcon = global::Explorer.Properties.Resources.disk_blue;
            ((System.ComponentModel.ISupportInitialize)(this.pnlMain)).EndInit();
            this.pnlMain.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pnlTab)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlDirListBox)).EndInit();
            this.pnlDirListBox.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dlb1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dlb2)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private MelmeZo.Controls.Panel pnlMain;
        private MelmeZo.Controls.Label lblHelp;
        private MelmeZo.Controls.Panel pnlDirListBox;
        private MelmeZo.Controls.DirListBox dlb1;
        private MelmeZo.Controls.DirListBox dlb2;
        private MelmeZo.Controls.Panel pnlTab;
        private MelmeZo.Controls.Label lblStatus;

    }
}
