namespace Config {
	partial class BlueTooth {
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		[System.Diagnostics.DebuggerNonUserCode]
		protected override void Dispose(bool disposing) {
			// disposing is true only on an explicit Dispose call. InitializeComponent never
			// assigns components, so this branch is skipped and only the base class cleans up.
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
			this.lstBlueTooth = new MelmeZo.Controls.Menu();
			// 
			// lstWlan
			// 

			lstBlueTooth = (MelmeZo.Controls.Menu)MelmeZo.Runtime.UpdateControl(lstBlueTooth);

			this.SuspendLayout();

			this.lstBlueTooth.Location = new System.Drawing.Point(0, 42);
			this.lstBlueTooth.Name = "lstWlan";
			this.lstBlueTooth.Size = new System.Drawing.Size(584, 339);
			this.lstBlueTooth.TabIndex = 1;
			this.lstBlueTooth.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lstBlueTooth.Text = "Configuration - Wlan";
			this.BackColor = System.Drawing.Color.Transparent;
			this.Controls.Add(this.lstBlueTooth);
			this.Name = "Wlan";
			this.Size = new System.Drawing.Size(584, 378);
			this.ResumeLayout(false);

		}

		#endregion
	}
}
