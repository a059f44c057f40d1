using MelmeZo;
using System.Drawing;
using System.Windows.Forms;
using MelmeZo.Controls;

namespace Config
{
	public partial class AddComponent : MelmeZo.Forms.Dialog
	{
		private System.ComponentModel.IContainer components;

		//Form overrides dispose to clean up the component list.
		[System.Diagnostics.DebuggerNonUserCode()]
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
            this.CompName = new MelmeZo.Controls.Label();
            this.CompName = (MelmeZo.Controls.Label)Runtime.UpdateControl(this.CompName);
            this.lstFiles = new DirListBox();
            this.lstFiles = (MelmeZo.Controls.DirListBox)Runtime.UpdateControl(this.lstFiles);
            this.pgStatus = new MelmeZo.Controls.ProgressBar();
            this.pgStatus = (MelmeZo.Controls.ProgressBar)Runtime.UpdateControl(this.pgStatus);
            this.lbStatus = new MelmeZo.Controls.ListBox();
            this.lbStatus = (MelmeZo.Controls.ListBox)Runtime.UpdateControl(this.lbStatus);

            ((System.ComponentModel.ISupportInitialize)(this.lstFiles)).BeginInit();
            this.SuspendLayout();            
            // CompName
            // 
            this.CompName.Dock = System.Windows.Forms.DockStyle.Top;
            this.CompName.Location = new System.Drawing.Point(3, 3);
            this.CompName.Name = "CompName";
            this.CompName.Size = new System.Drawing.Size(569, 28);
            this.CompName.TabIndex = 0;
            this.CompName.TabStop = false;
            this.CompName.Text = "Select package...";
            this.CompName.Ticker = 0;            
            // 
            // lstFiles
            // 
            this.lstFiles.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lstFiles.ListDevices = true;
            this.lstFiles.Location = new System.Drawing.Point(3, 64);
            this.lstFiles.Name = "lstFiles";
            this.lstFiles.Rows = 7;
            this.lstFiles.SearchPattern = "*.zip";
            this.lstFiles.ShowBackButtonOnRoot = false;            
            this.lstFiles.Size = new System.Drawing.Size(569, 305);
            this.lstFiles.TabIndex = 4;
            // 
            // pgStatus
            // 
            this.pgStatus.Dock = System.Windows.Forms.DockStyle.Top;
            this.pgStatus.Font = new System.Drawing.Font("Arial", 30F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.pgStatus.Location = new System.Drawing.Point(3, 31);
            this.pgStatus.Name = "pgStatus";            
            this.pgStatus.Size = new System.Drawing.Size(569, 33);
            this.pgStatus.TabIndex = 1;
            this.pgStatus.TabStop = false;
            this.pgStatus.Visible = false;                        
            // 
            // lbStatus
            // 
            this.lbStatus.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbStatus.Location = new System.Drawing.Point(3, 64);
            this.lbStatus.Name = "lbStatus";
            this.lbStatus.Rows = 7;
            this.lbStatus.SelectedItem = null;            
            this.lbStatus.Size = new System.Drawing.Size(569, 305);
            this.lbStatus.TabIndex = 7;
            this.lbStatus.Visible = false;                        
            // 
            // AddComponent
            // 
            this.BackColor = System.Drawing.Color.RoyalBlue;
			this.ClientSize = new System.Drawing.Size(575, 372);
            this.Controls.Add(this.lbStatus);
            this.Controls.Add(this.lstFiles);            
            this.Controls.Add(this.pgStatus);
            this.Controls.Add(this.CompName);
			this.Name = "AddComponent";
			((System.ComponentModel.ISupportInitialize)(this.lstFiles)).EndInit();
			this.ResumeLayout(false);
		}
	}
}
