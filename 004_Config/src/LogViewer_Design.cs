namespace Config {
	partial class LogViewer {
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing) {
			// disposing is true only on an explicit Dispose call. components is left null, so only
			// the base class cleans up.
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {

			this.lstLogFiles = new MelmeZo.Controls.Menu();

			lstLogFiles = (MelmeZo.Controls.Menu)MelmeZo.Runtime.UpdateControl(lstLogFiles);

			this.SuspendLayout();

			// 
			// lstLogFiles
			// 
			this.lstLogFiles.Location = new System.Drawing.Point(0, 68);
			this.lstLogFiles.Name = "lstLogFiles";
			this.lstLogFiles.Size = new System.Drawing.Size(800, 537);
			this.lstLogFiles.TabIndex = 1;
			this.lstLogFiles.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lstLogFiles.Click += new System.EventHandler(this.lstLogFiles_Click);
			this.lstLogFiles.Text = "Configuration - LogViewer";
			this.Controls.Add(this.lstLogFiles);
			this.Name = "LogViewer";
			this.Size = new System.Drawing.Size(800, 600);
			this.ResumeLayout(false);
		}

		#endregion
	}
}
